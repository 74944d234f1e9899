/*
 * Shows the top-five leaderboard for the selected level; when there is no login token, it shows a
 * Facebook connect prompt instead. Appearing refreshes which of the two is visible and, in normal
 * mode, requests scores from LeaderboardController. A response replaces the cached world list and
 * is copied into the ranking slots. A Facebook login reruns the same refresh.
 */
using System;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;

public sealed class RankingsDisplayViewController : TSViewController
{
	/// <summary>
	/// Both lists start with five empty entries and are replaced whole when a non-empty response
	/// arrives.
	/// </summary>
	private List<ScoreRankResponse> friendRankings = new List<ScoreRankResponse>
	{
		new ScoreRankResponse(),
		new ScoreRankResponse(),
		new ScoreRankResponse(),
		new ScoreRankResponse(),
		new ScoreRankResponse()
	};

	private List<ScoreRankResponse> worldRankings = new List<ScoreRankResponse>
	{
		new ScoreRankResponse(),
		new ScoreRankResponse(),
		new ScoreRankResponse(),
		new ScoreRankResponse(),
		new ScoreRankResponse()
	};

	[SerializeField]
	private VisualRankingGroup rankingGroup;

	[SerializeField]
	private TSRadioButtonGroup buttonGroupScoreSelection;

	[SerializeField]
	private GameObject objectRankingsContainer;

	[SerializeField]
	private GameObject objectFacebookInFrontOfRankingsContainer;

	private PlayerData PlayerData
	{
		get
		{
			return GameController.PlayerData;
		}
	}

	private ParsedDataSheet DataSheet
	{
		get
		{
			return GameController.DataSheet;
		}
	}

	private SocialNetworkWrapper SocialNetwork
	{
		get
		{
			return Singleton<SocialNetworkWrapper>.Instance;
		}
	}

	private GameController GameController
	{
		get
		{
			return Singleton<GameController>.Instance;
		}
	}

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
		// The handler is removed again in ViewWillDisappear, so there is one handler per
		// appearance; Delegate.Remove matches by target and method, so the new delegate instance
		// removes the earlier one.
		buttonGroupScoreSelection.OnOptionSelected = (Action<int>)Delegate.Combine(buttonGroupScoreSelection.OnOptionSelected, new Action<int>(OnScoreGroupSelectionChanged));
		UpdateValues();
	}

	public override void ViewWillDisappear(bool animated)
	{
		buttonGroupScoreSelection.OnOptionSelected = (Action<int>)Delegate.Remove(buttonGroupScoreSelection.OnOptionSelected, new Action<int>(OnScoreGroupSelectionChanged));
		base.ViewWillDisappear(animated);
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		UREvents.SetCurrentScreen("Normal Level Leaderboard");
	}

	private void UpdateValues()
	{
		// Rankings show with a login token or in either daily mode, and the Facebook object shows
		// in exactly the opposite case.
		bool showRankings = !string.IsNullOrEmpty(PlayerData.LoginToken);
		if (GameController.GameMode == GameMode.DailyChallenge || GameController.GameMode == GameMode.DailyScoreChallenge)
		{
			showRankings = true;
		}
		if (objectRankingsContainer != null)
		{
			objectRankingsContainer.SetActive(showRankings);
		}
		if (objectFacebookInFrontOfRankingsContainer != null)
		{
			objectFacebookInFrontOfRankingsContainer.SetActive(!showRankings);
		}
		if (GameController.GameMode == GameMode.Normal)
		{
			// Only normal mode fetches scores here, for the selected level, with
			// OnLeaderboardRetrieved as the callback.
			Singleton<LeaderboardController>.Instance.RetrieveScores((int)PlayerData.selectedLevelIndex, 0, 5, multiserverEnabled: true, OnLeaderboardRetrieved);
		}
	}

	/// <summary>
	/// success and errorMessage are not read; the outcome is judged by whether a login token now
	/// exists.
	/// </summary>
	private void FacebookLoginResponse(bool success, string errorMessage)
	{
		UpdateValues();
		if (!string.IsNullOrEmpty(PlayerData.LoginToken))
		{
			Singleton<LeaderboardController>.Instance.RetrieveScores((int)PlayerData.selectedLevelIndex, 0, 5, multiserverEnabled: true, OnLeaderboardRetrieved);
		}
	}

	public void OnConnectWithFacebookButtonClick()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupUtil.Show("error_nointernet", null);
		}
		else
		{
			SocialNetwork.LoginToNetwork(TSSocialNetwork.Facebook, FacebookLoginResponse);
		}
	}

	private void OnLeaderboardRetrieved(List<ScoreRankResponse> rankings)
	{
		bool showRankings = !string.IsNullOrEmpty(PlayerData.LoginToken);
		if (GameController.GameMode == GameMode.DailyChallenge || GameController.GameMode == GameMode.DailyScoreChallenge)
		{
			showRankings = true;
		}
		if (objectRankingsContainer != null)
		{
			objectRankingsContainer.SetActive(showRankings);
		}
		// A null or empty response leaves the previous list and slots unchanged. Because
		// scoreGroup is 0, results are always stored as world rankings and shown as selection 0.
		if (rankings != null && rankings.Count != 0)
		{
			int scoreGroup = 0;
			if (scoreGroup == 0)
			{
				worldRankings = rankings;
			}
			else
			{
				friendRankings = rankings;
			}
			OnScoreGroupSelectionChanged(scoreGroup);
		}
	}

	private void OnScoreGroupSelectionChanged(int selectedIndex)
	{
		if (selectedIndex == 0)
		{
			// Fills as many slots as both the list and the slot array allow; with five rankings
			// and three slots, three are filled.
			for (int i = 0; i < worldRankings.Count && i < rankingGroup.ranksInGroup.Length; i++)
			{
				rankingGroup.ranksInGroup[i].SetRanking(worldRankings[i]);
			}
		}
		else if (selectedIndex == 1)
		{
			for (int j = 0; j < worldRankings.Count && j < rankingGroup.ranksInGroup.Length; j++)
			{
				rankingGroup.ranksInGroup[j].SetRanking(worldRankings[j]);
			}
		}
		else
		{
			// Any other selection fills slots with placeholder values built from the slot index.
			for (int k = 0; k < worldRankings.Count && k < rankingGroup.ranksInGroup.Length; k++)
			{
				rankingGroup.ranksInGroup[k].SetRanking(k.ToString(), string.Empty, 0f, isUser: false);
			}
		}
	}

	public void OnClosebuttonClicked()
	{
		// Taps during a transition, or while another controller is on top, are ignored, so a
		// second pop does not happen.
		if (!base.NavigationController.IsInTransition && !(base.NavigationController.TopViewController != this))
		{
			Back();
		}
	}

	public override void Back()
	{
		base.NavigationController.PopNavigationController();
	}
}
