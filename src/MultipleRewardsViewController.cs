using System.Collections.Generic;
using TSGUI;
using UnityEngine;

/// <summary>
/// The screen that shows a granted reward, one panel per part of it (gold, diamonds, a
/// character...). RewardManager sets the reward before pushing the screen; continuing pops it.
/// Earned rewards can be doubled once by watching an ad (DoubleRewardsView).
/// </summary>
public class MultipleRewardsViewController : TSViewController
{
	[Header("Rewards")]
	[SerializeField] private List<GiftPanel> rewardPanels = new List<GiftPanel>();
	[SerializeField] private Sprite diamondIconSprite;
	[SerializeField] private Sprite goldIconSprite;

	[Header("Double rewards")]
	[SerializeField] private DoubleRewardsView doubleRewardsView;

	private DataReward shownReward;
	private bool canDoubleRewards;

	protected PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	/// <summary>
	/// The reward the screen shows; canDouble offers to double it.
	/// </summary>
	public void SetRewards(DataReward reward, bool canDouble)
	{
		shownReward = reward;
		canDoubleRewards = canDouble;
		UpdateRewardPanels();
		UpdateDoubleRewardsView();
	}

	private void Awake()
	{
		for (int i = 0; i < rewardPanels.Count; i++)
		{
			if (rewardPanels[i] != null)
			{
				rewardPanels[i].SetSpriteValues(diamondIconSprite, goldIconSprite);
			}
		}

		if (doubleRewardsView != null)
		{
			doubleRewardsView.onRewardsDoubled += OnRewardsDoubled;
		}
	}

	private void OnDestroy()
	{
		if (doubleRewardsView != null)
		{
			doubleRewardsView.onRewardsDoubled -= OnRewardsDoubled;
		}
	}

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
		UpdateRewardPanels();
		UpdateDoubleRewardsView();
	}

	public override void Back()
	{
		if (NavigationController != null && NavigationController.IsInTransition)
		{
			return;
		}

		base.Back();
	}

	public void OnContinueClick()
	{
		Back();
	}

	private void OnRewardsDoubled()
	{
		if (!canDoubleRewards || !SingleSceneSingleton<RewardManager>.Exists)
		{
			return;
		}

		DataReward doubledReward = SingleSceneSingleton<RewardManager>.Instance.DoubleShownReward();
		canDoubleRewards = false;
		if (doubledReward != null)
		{
			shownReward = doubledReward;
		}
		UpdateRewardPanels();
		UpdateDoubleRewardsView();
	}

	/// <summary>
	/// Fills the panels in order with the parts of the reward; panels left over are hidden.
	/// </summary>
	private void UpdateRewardPanels()
	{
		List<SingleReward> parts = shownReward == null ? new List<SingleReward>() : shownReward.CreateRewardCollection();
		parts.RemoveAll(part => string.IsNullOrEmpty(part.rewardType));

		GiftPanel.SetRewards(rewardPanels, parts);
	}

	private void UpdateDoubleRewardsView()
	{
		if (doubleRewardsView != null)
		{
			doubleRewardsView.gameObject.SetActive(canDoubleRewards);
		}
	}
}
