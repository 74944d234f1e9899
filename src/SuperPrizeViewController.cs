using System.Collections.Generic;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The super prize screen: the time still to play before the prize is ready, then the button that
/// claims it (once) through SuperPrize, which grants it through the RewardManager.
/// </summary>
public class SuperPrizeViewController : TSViewController
{
	private const string SUPERPRIZE_REWARD = "superprize_reward";
	private const float REFRESH_INTERVAL = 0.2f;

	[Header("Texts")]
	[SerializeField] private Text timeLeftText;

	[Header("States")]
	[SerializeField] private GameObject waitingContainer;
	[SerializeField] private GameObject readyContainer;
	[SerializeField] private Button claimButton;

	[Header("Reward")]
	[SerializeField] private List<GiftPanel> rewardPanels = new List<GiftPanel>();

	private string location = string.Empty;
	private bool hasClaimed;
	private float refreshCooldown;

	private SuperPrize SuperPrize
	{
		get { return Singleton<SuperPrize>.Instance; }
	}

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	/// <summary>
	/// Called before the screen is pushed, with where it was opened from (the claim's location).
	/// </summary>
	public void Prepare(string location)
	{
		this.location = location;
		hasClaimed = false;
		refreshCooldown = 0f;
	}

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
		UpdateRewardPanels();
		UpdateValues();
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		UREvents.SetCurrentScreen("Super Prize");
	}

	private void Update()
	{
		if (refreshCooldown > 0f)
		{
			refreshCooldown -= Time.unscaledDeltaTime;
			return;
		}

		refreshCooldown = REFRESH_INTERVAL;
		UpdateValues();
	}

	/// <summary>
	/// Claims the prize; nothing happens before it is ready or after it was claimed here.
	/// </summary>
	public void OnClaimButtonClick()
	{
		if (hasClaimed || !SuperPrize.IsSuperPrizeReady)
		{
			return;
		}

		if (SuperPrize.ClaimSuperPrize(location))
		{
			hasClaimed = true;
			GameController.Instance.SavePlayerData();
		}
		UpdateValues();
	}

	public void OnCloseButtonClick()
	{
		Back();
	}

	private void UpdateValues()
	{
		bool isReady = SuperPrize.IsSuperPrizeReady && !hasClaimed;

		if (waitingContainer != null)
		{
			waitingContainer.SetActive(!isReady);
		}
		if (readyContainer != null)
		{
			readyContainer.SetActive(isReady);
		}
		if (claimButton != null)
		{
			claimButton.interactable = isReady;
		}

		if (timeLeftText != null)
		{
			float secondsLeft = Mathf.Max(0f, SuperPrize.GetTimeLeftForPrize());
			timeLeftText.text = secondsLeft < 3600f ? TimeToStringUtil.SecondsToStringMMSS(secondsLeft) : TimeToStringUtil.SecondsToStringHHMMSS(secondsLeft);
		}
	}

	private void UpdateRewardPanels()
	{
		DataRewards row = DataSheet == null ? null : DataSheet.Rewards.GetById(SUPERPRIZE_REWARD);
		List<SingleReward> parts = row == null ? new List<SingleReward>() : row.rewardData.CreateRewardCollection();

		GiftPanel.SetRewards(rewardPanels, parts);
	}
}
