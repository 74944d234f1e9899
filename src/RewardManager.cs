using System;
using System.Collections;
using System.Collections.Generic;
using TSGUI;
using TSPlayerData;
using UnityEngine;

/// <summary>
/// Grants rewards into the player data (currencies, experience, powerups, characters, rides,
/// packs, prize wheel spins, no ads) and then shows the reward screens of this scene one after
/// another. A reward is granted in full when Reward is called; the screens only show it, and
/// onRewardDone runs when its screen has closed (on the next frame when there is no screen).
/// </summary>
public class RewardManager : SingleSceneSingleton<RewardManager>
{
	/// <summary>
	/// A reward waiting for its screen, or showing on it.
	/// </summary>
	private class RewardScreenEntry
	{
		public TSViewController screen;
		public RewardSource source;
		public DataReward reward;
		public string location;
		public string itemIdentifier;
		public Action onRewardDone;
		public int priority;
		public int order;
		public bool canDouble;
		public bool doubled;
	}

	private const string DAILY_BONUS_REWARD_FORMAT = "day_{0}_bonus";
	private const int DAILY_BONUS_DAYS = 7;
	private const string WATCH_VIDEO_REWARD = "advertisement_watchvideo";

	/// <summary>
	/// The reward rows behind the watch-to-earn ad placements. A placement that is itself a reward
	/// row gives that row.
	/// </summary>
	private static readonly Dictionary<string, string> watchToEarnRewards = new Dictionary<string, string>
	{
		{ "ad_watchToEarn_MainMenu", WATCH_VIDEO_REWARD },
		{ "ad_watchToEarn_Selection", RewardIdentifiers.REWARD_AD_SELECTION_SCREEN }
	};

	/// <summary>
	/// The chest whose reward is granted next (read for the wallet reason of a daily quest chest).
	/// </summary>
	public static DailyQuestGrandPrizeChestType activeRewardChestType;

	[Header("Navigation")]
	[SerializeField] private TSNavigationController navigationController;

	[Header("Reward screens")]
	[SerializeField] private MultipleRewardsViewController multipleRewardsViewController;
	[SerializeField] private LevelUpViewController levelUpViewController;
	[SerializeField] private PackRewardViewController packRewardViewController;
	[SerializeField] private DailyChallengeRewardViewController dailyChallengeRewardViewController;
	[SerializeField] private PrizeWheelViewController prizeWheelViewController;

	private readonly List<RewardScreenEntry> pendingEntries = new List<RewardScreenEntry>();
	private readonly Queue<PrizeOption> prizewheelRewardedIndexes = new Queue<PrizeOption>();
	private RewardScreenEntry shownEntry;
	private Coroutine showScreensRoutine;
	private int entryCount;

	private PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	/// <summary>
	/// The prize wheel spins granted and not yet shown; the prize wheel screen takes one each time
	/// it appears.
	/// </summary>
	public Queue<PrizeOption> PrizewheelRewardedIndexes
	{
		get { return prizewheelRewardedIndexes; }
	}

	public string LastPrizeWheelIdentifer { get; set; }

	/// <summary>
	/// True while a reward screen shows or waits to be shown.
	/// </summary>
	public bool RewardScreenIsShowing
	{
		get { return shownEntry != null || pendingEntries.Count > 0; }
	}

	protected override void Awake()
	{
		SetInstance(this);
	}

	#region Rewarding

	/// <summary>
	/// Grants a reward whose contents follow from the source: the level reached (LevelUp), the
	/// day of the login streak (DailyBonus), or the reward row of an ad placement (RewardDoubler,
	/// Video) or of a reward identifier passed as placement.
	/// </summary>
	public void Reward(RewardSource source, string location, string placement = "", string itemIdentifier = "", Action onRewardDone = null)
	{
		DataReward reward = GetRewardForSource(source, placement);
		if (reward == null)
		{
			Debug.LogWarningFormat("RewardManager: no reward found for source {0} ('{1}').", source, placement);
			CompleteWithoutScreen(onRewardDone);
			return;
		}

		Reward(source, reward, location, itemIdentifier, onRewardDone);
	}

	/// <summary>
	/// Grants the reward into the player data at once, then queues its screen. screenPriority
	/// orders the screens waiting (higher first); silent grants without a screen.
	/// </summary>
	public void Reward(RewardSource source, DataReward reward, string location, string itemIdentifier = "", Action onRewardDone = null, int screenPriority = 0, bool silent = false)
	{
		if (reward == null || PlayerData == null || DataSheet == null)
		{
			Debug.LogErrorFormat("RewardManager: cannot grant a reward from {0} without the reward, the player data and the data sheet.", source);
			CompleteWithoutScreen(onRewardDone);
			return;
		}

		// The screen is queued before granting, so screens the reward leads to (a level-up from its
		// experience, a prize wheel spin) show after it.
		RewardScreenEntry entry = new RewardScreenEntry();
		entry.source = source;
		entry.reward = reward;
		entry.location = location;
		entry.itemIdentifier = itemIdentifier;
		entry.onRewardDone = onRewardDone;
		entry.priority = screenPriority;
		entry.screen = silent ? null : GetScreenForReward(source, reward);
		entry.canDouble = CanBeDoubled(source, reward);
		Enqueue(entry);

		Grant(source, reward, location, itemIdentifier);
	}

	/// <summary>
	/// Grants the countable part of the reward shown on screen once more (after a rewarded ad)
	/// and returns the doubled reward for the screen; null when it cannot be doubled (again).
	/// </summary>
	public DataReward DoubleShownReward()
	{
		if (shownEntry == null || !shownEntry.canDouble || shownEntry.doubled)
		{
			return null;
		}

		shownEntry.doubled = true;
		DataReward extra = GetCountablePart(shownEntry.reward, 1);
		Grant(RewardSource.RewardDoubler, extra, shownEntry.location, shownEntry.itemIdentifier);

		DataReward doubled = GetCountablePart(shownEntry.reward, 2);
		doubled.otherPrizes = shownEntry.reward.otherPrizes;
		return doubled;
	}

	private DataReward GetRewardForSource(RewardSource source, string placement)
	{
		switch (source)
		{
			case RewardSource.LevelUp:
				return DataSheet == null || PlayerData == null ? null : DataSheet.UserLevels.GetRewardsForLevel(PlayerData.Experience.PlayerLevel);

			case RewardSource.DailyBonus:
			case RewardSource.DailyBonusFinal:
				return GetDailyBonusReward();

			case RewardSource.RewardDoubler:
			case RewardSource.Video:
				{
					DataReward placementReward = GetRewardRow(placement);
					if (placementReward != null)
					{
						return placementReward;
					}
					string rewardIdentifier;
					if (string.IsNullOrEmpty(placement) || !watchToEarnRewards.TryGetValue(placement, out rewardIdentifier))
					{
						rewardIdentifier = WATCH_VIDEO_REWARD;
					}
					return GetRewardRow(rewardIdentifier);
				}

			default:
				return GetRewardRow(placement);
		}
	}

	/// <summary>
	/// The reward of the current day of the login streak: "day_1_bonus" to "day_7_bonus", then
	/// the week starts over. A day without its own row gives the closest earlier day's.
	/// </summary>
	private DataReward GetDailyBonusReward()
	{
		if (PlayerData == null)
		{
			return null;
		}

		int loginCount = Mathf.Max(1, PlayerData.DailyLogins.DailyLoginCount);
		int day = (loginCount - 1) % DAILY_BONUS_DAYS + 1;
		for (int i = day; i >= 1; i--)
		{
			DataReward reward = GetRewardRow(string.Format(DAILY_BONUS_REWARD_FORMAT, i));
			if (reward != null)
			{
				return reward;
			}
		}
		return null;
	}

	private DataReward GetRewardRow(string identifier)
	{
		if (string.IsNullOrEmpty(identifier) || DataSheet == null)
		{
			return null;
		}

		DataRewards row = DataSheet.Rewards.GetById(identifier);
		return row == null ? null : row.rewardData;
	}

	/// <summary>
	/// Paid rewards also mark the player as paying (no banners from then on) and let bought packs
	/// hand out their consumables.
	/// </summary>
	private void Grant(RewardSource source, DataReward reward, string location, string itemIdentifier)
	{
		PlayerData playerData = PlayerData;
		string reason = DaltavikWalletUtil.GetRewardReasonString(source, location);
		bool isPaid = IsPaidSource(source);
		string item = itemIdentifier ?? string.Empty;

		if (isPaid)
		{
			playerData.ShouldAwardConsumables = true;
			MarkPayingPlayer();
		}

		int diamonds = reward.diamondAmount;
		if (diamonds != 0)
		{
			playerData.Currencies.AddDiamonds(diamonds, reason, location, item, true, false, true);
		}

		int gold = reward.goldAmount;
		if (gold != 0)
		{
			playerData.Currencies.AddGold(gold, reason, location, item, true, false, true);
		}

		AddPowerups(RewardIdentifiers.POWERUP_COINDOUBLER, reward.coinDoublerAmount, reason, location);
		AddPowerups(RewardIdentifiers.POWERUP_SHIELD, reward.shieldAmount, reason, location);
		AddPowerups(RewardIdentifiers.POWERUP_SUPERHERO, reward.superHeroAmount, reason, location);

		// The score of a reward counts for the race it was won in; it is not kept in the player
		// data.
		bool unlockedSkin = false;
		List<SingleReward> otherPrizes = DataReward.GetAllSingleRewardsFromOtherPrizeString(reward.otherPrizes);
		for (int i = 0; i < otherPrizes.Count; i++)
		{
			unlockedSkin |= GrantOtherPrize(otherPrizes[i], reason, location, source);
		}

		// Experience last: a level-up grants its own reward, with its own screen after this one.
		if (reward.xpAmount > 0)
		{
			playerData.Experience.AddExperience(reward.xpAmount);
		}

		PlayerDataChanges.Commit(reason, isPaid);

		if (unlockedSkin)
		{
			Singleton<GameController>.Instance.RaiseSkinShouldReload();
		}
	}

	private void AddPowerups(string powerupIdentifier, int amount, string reason, string location)
	{
		if (amount != 0)
		{
			PlayerData.Powerups.AddPowerupCount(powerupIdentifier, amount, reason, location, true, false);
		}
	}

	/// <summary>
	/// Returns true when a character or ride was unlocked.
	/// </summary>
	private bool GrantOtherPrize(SingleReward prize, string reason, string location, RewardSource source)
	{
		PlayerData playerData = PlayerData;
		switch (prize.rewardType)
		{
			case RewardIdentifiers.CHARACTER:
				if (prize.rewardValue == RewardIdentifiers.REWARD_ALLCHARACTERS)
				{
					playerData.CharacterUnlocks.UnlockAllCharacters(reason, location);
					return true;
				}
				if (DataSheet.Characters.GetCharacterByIdentifier(prize.rewardValue) == null)
				{
					Debug.LogWarningFormat("RewardManager: unknown character '{0}' not granted.", prize.rewardValue);
					return false;
				}
				return playerData.CharacterUnlocks.UnlockCharacter(prize.rewardValue, reason, location);

			case RewardIdentifiers.RIDE:
				if (prize.rewardValue == RewardIdentifiers.REWARD_ALLRIDES)
				{
					playerData.RideUnlocks.UnlockAllRides(reason, location);
					return true;
				}
				if (DataSheet.Rides.GetRideByIdentifier(prize.rewardValue) == null)
				{
					Debug.LogWarningFormat("RewardManager: unknown ride '{0}' not granted.", prize.rewardValue);
					return false;
				}
				return playerData.RideUnlocks.UnlockRide(prize.rewardValue, reason, location);

			case RewardIdentifiers.PACK:
				{
					int packId;
					if (!TryGetPackId(prize.rewardValue, out packId) || DataSheet.IAPPacks.GetById(packId) == null)
					{
						Debug.LogWarningFormat("RewardManager: unknown pack '{0}' not granted.", prize.rewardValue);
						return false;
					}
					playerData.Packs.PurchasePack(packId, DateTime.UtcNow, reason, location, false);
					return true;
				}

			case RewardIdentifiers.PRIZEWHEEL:
				SpinPrizeWheel(prize.rewardValue, location);
				return false;

			case RewardIdentifiers.NOADSPRODUCT:
				MarkPayingPlayer();
				UnityCallSDK.Instance.CloseBanner();
				DaltavikAds.HideBanner();
				return false;

			case RewardIdentifiers.DAILYCHALLENGELEAGUE:
				// Leagues open with the player's level; a league named in a reward only tells which
				// league it was won in.
				return false;

			default:
				Debug.LogWarningFormat("RewardManager: reward '{0}' from {1} is of no known kind and was not granted.", prize.rewardValue, source);
				return false;
		}
	}

	/// <summary>
	/// Spins the wheel now: the prize is granted at once, and the spin is queued for the prize
	/// wheel screen to play it.
	/// </summary>
	private void SpinPrizeWheel(string prizeWheelIdentifier, string location)
	{
		if (DataSheet.PrizeWheel.GetById(prizeWheelIdentifier) == null)
		{
			Debug.LogWarningFormat("RewardManager: unknown prize wheel '{0}'.", prizeWheelIdentifier);
			return;
		}

		PrizeOption option = new PrizeOption(prizeWheelIdentifier, DataSheet.PrizeWheel.GetRandomPrizeIndex(prizeWheelIdentifier));
		LastPrizeWheelIdentifer = prizeWheelIdentifier;

		if (prizeWheelViewController != null && navigationController != null)
		{
			prizewheelRewardedIndexes.Enqueue(option);
			RewardScreenEntry wheelEntry = new RewardScreenEntry();
			wheelEntry.screen = prizeWheelViewController;
			wheelEntry.source = RewardSource.PrizeWheel;
			wheelEntry.location = location;
			Enqueue(wheelEntry);
		}

		DataReward prize = DataSheet.PrizeWheel.GetReward(option);
		if (prize != null)
		{
			Grant(RewardSource.PrizeWheel, prize, location, prizeWheelIdentifier);
		}
	}

	/// <summary>
	/// A paying player sees no banners (GameController.ShouldShowBanners).
	/// </summary>
	private void MarkPayingPlayer()
	{
		PlayerData.purchasedAnyIAP.value = true;
	}

	private static bool TryGetPackId(string packReward, out int packId)
	{
		packId = 0;
		return !string.IsNullOrEmpty(packReward)
			&& packReward.StartsWith(RewardIdentifiers.REWARD_PACK_PREFIX, StringComparison.Ordinal)
			&& int.TryParse(packReward.Substring(RewardIdentifiers.REWARD_PACK_PREFIX.Length), out packId);
	}

	private static bool IsPaidSource(RewardSource source)
	{
		return source == RewardSource.IAP || source == RewardSource.IAPPack;
	}

	/// <summary>
	/// Rewards the player earned (not bought, not already from an ad) can be doubled by watching
	/// an ad, when they hold an amount to double.
	/// </summary>
	private static bool CanBeDoubled(RewardSource source, DataReward reward)
	{
		switch (source)
		{
			case RewardSource.LevelUp:
			case RewardSource.DailyBonus:
			case RewardSource.DailyBonusFinal:
			case RewardSource.DailyChallenge:
			case RewardSource.DailyQuest:
			case RewardSource.DailyQuestGrandPrizeChest:
			case RewardSource.Chest:
			case RewardSource.SuperPrize:
			case RewardSource.FreeReward:
			case RewardSource.Achievement:
				break;
			default:
				return false;
		}

		return reward.diamondAmount != 0 || reward.goldAmount != 0 || reward.xpAmount != 0
			|| reward.coinDoublerAmount != 0 || reward.shieldAmount != 0 || reward.superHeroAmount != 0;
	}

	/// <summary>
	/// The currencies, experience and powerups of the reward, times factor.
	/// </summary>
	private static DataReward GetCountablePart(DataReward reward, int factor)
	{
		return new DataReward(reward.diamondAmount * factor, reward.goldAmount * factor, reward.xpAmount * factor, 0,
			reward.coinDoublerAmount * factor, reward.shieldAmount * factor, reward.superHeroAmount * factor, string.Empty);
	}

	#endregion

	#region Reward screens

	private TSViewController GetScreenForReward(RewardSource source, DataReward reward)
	{
		if (navigationController == null)
		{
			return null;
		}

		switch (source)
		{
			case RewardSource.LevelUp:
				if (levelUpViewController != null)
				{
					return levelUpViewController;
				}
				break;

			case RewardSource.DailyChallenge:
				if (dailyChallengeRewardViewController != null)
				{
					return dailyChallengeRewardViewController;
				}
				break;
		}

		if (packRewardViewController != null && GetRewardedPack(reward) != null)
		{
			return packRewardViewController;
		}
		return multipleRewardsViewController;
	}

	private DataIAPPack GetRewardedPack(DataReward reward)
	{
		List<SingleReward> otherPrizes = DataReward.GetAllSingleRewardsFromOtherPrizeString(reward.otherPrizes);
		for (int i = 0; i < otherPrizes.Count; i++)
		{
			int packId;
			if (otherPrizes[i].rewardType == RewardIdentifiers.PACK && TryGetPackId(otherPrizes[i].rewardValue, out packId))
			{
				return DataSheet.IAPPacks.GetById(packId);
			}
		}
		return null;
	}

	private void Enqueue(RewardScreenEntry entry)
	{
		entry.order = entryCount++;
		pendingEntries.Add(entry);
		if (showScreensRoutine == null && isActiveAndEnabled)
		{
			showScreensRoutine = StartCoroutine(ShowScreensRoutine());
		}
	}

	/// <summary>
	/// Shows the waiting screens one at a time, highest priority first (in order of arrival
	/// among equals), each once the scene's initializer has completed (a screen pushed over one
	/// still starting would end its start) and the navigation is idle; an entry is done when its
	/// screen is no longer on top. Entries without a screen are done on the next frame.
	/// </summary>
	private IEnumerator ShowScreensRoutine()
	{
		yield return null;
		SceneInitializer sceneInitializer = FindObjectOfType<SceneInitializer>();

		while (pendingEntries.Count > 0)
		{
			RewardScreenEntry entry = TakeNextEntry();
			shownEntry = entry;

			if (entry.screen != null && navigationController != null)
			{
				while (navigationController.IsInTransition || (sceneInitializer != null && !sceneInitializer.IsInitialized))
				{
					yield return null;
				}

				PrepareScreen(entry);
				navigationController.PushViewController(entry.screen, true);
				yield return null;

				while (navigationController.IsInTransition || navigationController.TopViewController == entry.screen)
				{
					yield return null;
				}
			}

			shownEntry = null;
			if (entry.onRewardDone != null)
			{
				entry.onRewardDone();
			}
		}

		showScreensRoutine = null;
	}

	private RewardScreenEntry TakeNextEntry()
	{
		RewardScreenEntry next = pendingEntries[0];
		for (int i = 1; i < pendingEntries.Count; i++)
		{
			RewardScreenEntry candidate = pendingEntries[i];
			if (candidate.priority > next.priority || (candidate.priority == next.priority && candidate.order < next.order))
			{
				next = candidate;
			}
		}
		pendingEntries.Remove(next);
		return next;
	}

	private void PrepareScreen(RewardScreenEntry entry)
	{
		MultipleRewardsViewController rewardsScreen = entry.screen as MultipleRewardsViewController;
		if (rewardsScreen == null)
		{
			return;
		}

		rewardsScreen.SetRewards(entry.reward, entry.canDouble);

		if (rewardsScreen == packRewardViewController)
		{
			packRewardViewController.SetData(GetRewardedPack(entry.reward));
		}
		else if (rewardsScreen == dailyChallengeRewardViewController && Singleton<DailyChallengeController>.Exists)
		{
			dailyChallengeRewardViewController.SetRankText(Singleton<DailyChallengeController>.Instance.LastRank);
		}
	}

	/// <summary>
	/// Without a screen the reward is done on the next frame, as after a screen.
	/// </summary>
	private void CompleteWithoutScreen(Action onRewardDone)
	{
		if (onRewardDone == null)
		{
			return;
		}

		RewardScreenEntry entry = new RewardScreenEntry();
		entry.onRewardDone = onRewardDone;
		Enqueue(entry);
	}

	private void OnDisable()
	{
		// Coroutines end with the object; the waiting entries go on when it is enabled again.
		showScreensRoutine = null;
		shownEntry = null;
	}

	private void OnEnable()
	{
		if (showScreensRoutine == null && pendingEntries.Count > 0)
		{
			showScreensRoutine = StartCoroutine(ShowScreensRoutine());
		}
	}

	#endregion

	#region Icons

	/// <summary>
	/// The icon of a reward type at a size: a character's or ride's own image when value names
	/// one, else the shared icon of the type (e.g. "gold") or of value.
	/// </summary>
	public static Sprite GetSprite(SpriteSize size, string type, string value)
	{
		if (string.IsNullOrEmpty(type))
		{
			return null;
		}

		return Resources.Load<Sprite>(DataReward.GetRewardIconPathByType(size, type, string.IsNullOrEmpty(value) ? type : value));
	}

	#endregion
}
