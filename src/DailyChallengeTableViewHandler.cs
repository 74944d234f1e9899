/*
 * Fetches the daily challenge leaderboard and shows it in an EnhancedScroller, acting as the
 * scroller's delegate. ReloadData stores a one-shot callback, shows the loading overlay and
 * requests scores from DailyChallengeController. OnReceivedLeaderboardData turns the response into
 * cell data and fills a separate pinned player cell when the user is missing from the list. It
 * then rebuilds the scroller, hides the overlay, runs the callback, and scrolls to the user's row.
 * Cells report ghost download clicks back here, and they are forwarded to the public
 * OnClickedDownloadGhostButton action. Enabling the object closes the SDK banner and disabling it
 * reopens it.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate 
{
	[SerializeField]
	private DailyChallengeTableViewCell playerCell;
	[SerializeField]
	private Text loadingDataText;
	[SerializeField]
	private GameObject blackOverlayObject;

	[SerializeField]
	private DailyChallengeTableViewCell cellPrefab;
	[SerializeField]
	private EnhancedScroller enhancedScroller;

	/// <summary>
	/// This callback is held until a response arrives and is cleared after it runs once.
	/// </summary>
	private Action OnReceivedLeaderboardDataCallback;
	public Action<DailyChallengeCellData> OnClickedDownloadGhostButton;

	[SerializeField]
	private float cellViewSize = 100f;

	private List<DailyChallengeCellData> cellData = new List<DailyChallengeCellData>();

	private PlayerData PlayerData { get { return GameController.PlayerData; } }

	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    private void OnEnable()
    {
        enhancedScroller.Delegate = this;
        //CloseBanner pra garantir q n vao ter banner por cima ao exibir o menu de highscore diário
        UnityCallSDK.Instance.CloseBanner();
    }

    private void OnDisable()
    {   // Reabri o Banner quando sair da tela de diarios
        UnityCallSDK.Instance.ReOpenBanner();
    }

    internal void ReloadData(Action OnReceivedLeaderboardDataCallback)
    {
        this.OnReceivedLeaderboardDataCallback = OnReceivedLeaderboardDataCallback;
		cellData.Clear();

		blackOverlayObject.SetActive(true);
		loadingDataText.gameObject.SetActive(true);

		DailyChallengeController.Instance.GetScores(OnReceivedLeaderboardData);
	}

	private void OnReceivedLeaderboardData(DailyChallengeScoreRanksResponse leaderboardDataList) {
		// The list is cleared again on arrival, so rows from an earlier response are never mixed
		// in.
		cellData.Clear();

		bool findUserData = false;
		int userEntryIndex = -1;
        // On a null response the overlay is hidden, but the scroller is not reloaded and the
        // stored callback is kept without being called.
        if (leaderboardDataList == null)
		{
			if (blackOverlayObject != null)
			{
				blackOverlayObject.SetActive(false);
			}

			if (loadingDataText != null)
			{
				loadingDataText.gameObject.SetActive(false);
			}

			return;
		}
		for (int i = 0; i < leaderboardDataList.scores.Count; i++) {
			DailyChallengeScoreRankResponse rankResponse = leaderboardDataList.scores[i];
			// Null entries are skipped and produce no row.
			if (rankResponse == null) 
            {
				continue;
			}
			DailyChallengeCellData data = new DailyChallengeCellData
			{
				UserId = rankResponse.UserId,
				Rank = rankResponse.Rank,
                PreviousRank = rankResponse.PreviousRank,
				Name = rankResponse.Name,
				Score = rankResponse.Score,
				FinishTime = rankResponse.FinishTime,
				IsUser = rankResponse.IsUser,
				characterIdentifier = rankResponse.CharacterId,
				RideIdentifier = rankResponse.RideId,
				PlayerLevel = rankResponse.PlayerLevel,
                HasGhostData = rankResponse.HasGhostData,

                StatBalance = rankResponse.StatBalance,
                StatBoost = rankResponse.StatBoost,
                StatSpecial = rankResponse.StatSpecial,
                StatAcceleration = rankResponse.StatAcceleration,
                StatSpeed = rankResponse.StatSpeed,
                StatStrength = rankResponse.StatStrength,
                IsFacebookUser = rankResponse.IsFacebookUser,
                IsVIP = rankResponse.IsVIP
			};
            // If several entries are flagged IsUser, the last one sets userEntryIndex.
            if (rankResponse.IsUser)
			{
				findUserData = true;
				userEntryIndex = i;
			}

			cellData.Add(data);
		}

		// The pinned cell is shown only when ownScore exists, is flagged as the user, and no list
		// entry was the user. An example is a player ranked below the returned list.
		bool includeUniqueUserHighscore = leaderboardDataList.ownScore != null && !findUserData && leaderboardDataList.ownScore.IsUser;

		if(playerCell != null) 
        {
			playerCell.gameObject.SetActive(includeUniqueUserHighscore);
			if(playerCell.gameObject.activeSelf)
            {
				DailyChallengeScoreRankResponse rankResponse = leaderboardDataList.ownScore;
				if (rankResponse != null)
                {
					DailyChallengeCellData data = new DailyChallengeCellData
					{
						UserId = rankResponse.UserId,
						Rank = rankResponse.Rank,
                        PreviousRank = rankResponse.PreviousRank,
						Name = rankResponse.Name,
						Score = rankResponse.Score,
						FinishTime = rankResponse.FinishTime,
						IsUser = rankResponse.IsUser,
						characterIdentifier = rankResponse.CharacterId,
						RideIdentifier = rankResponse.RideId,
						PlayerLevel = rankResponse.PlayerLevel,
                        HasGhostData = rankResponse.HasGhostData,

                        StatBalance = rankResponse.StatBalance,
                        StatBoost = rankResponse.StatBoost,
                        StatSpecial = rankResponse.StatSpecial,
                        StatAcceleration = rankResponse.StatAcceleration,
                        StatSpeed = rankResponse.StatSpeed,
                        StatStrength = rankResponse.StatStrength,

                        IsFacebookUser = rankResponse.IsFacebookUser,
                        IsVIP = rankResponse.IsVIP
					};
					// An index of -1 marks this as the pinned cell. Because IsUser is set, it
					// takes the player background colour.
					playerCell.SetData(-1, data, this);
				}
			} 
		}

		if (enhancedScroller != null)
		{
			// The scroller is rebuilt from the top before any jump, so the data index used below
			// is valid.
			enhancedScroller.ReloadData(0);
		}

		if (blackOverlayObject != null)
		{
			blackOverlayObject.SetActive(false);
		}

		if (loadingDataText != null)
		{
			loadingDataText.gameObject.SetActive(false);
		}

		if (OnReceivedLeaderboardDataCallback != null)
		{
			OnReceivedLeaderboardDataCallback();
			// Clearing the callback stops a later response from firing it again without a new
			// ReloadData call.
			OnReceivedLeaderboardDataCallback = null;
		}

        if (findUserData && userEntryIndex != -1)
		{
			// Offsets of 0.5 centre the user's row in the viewport. A tween time of 0 makes the
			// jump immediate.
			enhancedScroller.JumpToDataIndex(userEntryIndex, 0.5f, 0.5f, true, EnhancedScroller.TweenType.linear, 0f, null);
		}
	}

	public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return cellData.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
		return cellViewSize;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        DailyChallengeTableViewCell cellView = scroller.GetCellView(cellPrefab) as DailyChallengeTableViewCell;
		// The handler passes itself as owner so that the cell's button click routes back here.
		cellView.SetData(dataIndex, cellData[dataIndex], this);
        return cellView;
    }

    internal void OnClickedDownloadGhostDataButton(DailyChallengeCellData cellData)
    {
        // With no subscriber, the click is ignored.
        if (OnClickedDownloadGhostButton != null)
        {
            OnClickedDownloadGhostButton(cellData);
        }
    }
}
