/*
 * Drives the game's main menu screen: it waits for game data and the scene to be ready, sends the
 * player on to a pending destination or promo, and wires each menu button to a navigation push,
 * popup or online flow. Start runs once as a coroutine and brackets its work with
 * WaitForCompletion and Complete on the scene initializer. The appear/disappear callbacks share
 * the static CanShowDailyLogin and the instance flag didCheckDailyLoginOnEnter, so the daily-login
 * check runs once per visit. SetIgnoreInput and Update together form a timed input block that
 * button handlers check through ignoreButtons.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStageAntiCheatUtil;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public sealed class MainMenuViewController : TSViewController
{
	[Header("Internal elements.")]
	[SerializeField] private Text textWatchToEarnRewardValue;
	[SerializeField] private GameObject buttonWatchToEarn;
	[SerializeField] private GameObject objectToGooglePlay;
	[SerializeField] private GameObject objectToGameCenter;
	[SerializeField] private GameObject objectNewMissions;
	[SerializeField] private GameObject objectInputblockOverlay;
	[SerializeField] private GameObject objectVIPButton;
	[SerializeField] private GameObject objectLevelEditorButton;
	[SerializeField] private GameObject objectDailyChallengeButton;
	[SerializeField] private GameObject objectLeaderboardButton;
	[SerializeField] private Button buttonQuests;
	[SerializeField] private SceneInitializer sceneInitializer;

	[Header("External elements.")]
	[SerializeField] private TSViewController levelCreatorTopRatedViewController;
	[SerializeField] private TSViewController levelCreatorNewViewController;
	[SerializeField] private TSViewController levelCreatorDownloadViewController;
	[SerializeField] private TSViewController levelCreatorCreateViewController;
	[SerializeField] private SelectionViewController selectionViewController;
	[SerializeField] private LevelSelectionViewController levelSelectionViewController;
	[SerializeField] private TSViewController settingsViewController;
	[SerializeField] private DailyQuestViewController dailyquestViewController;
	[SerializeField] private StoreViewController storeViewController;
	[SerializeField] private TutorialViewController tutorialCharacterSelectViewController;
	[SerializeField] private PlayerStatsViewController playerStatsViewController;
	[SerializeField] private DailyChallengeViewController dailyChallengeViewController;
	[SerializeField] private DailyChallengePromoViewController dailyChallengePromoViewcontroller;
	[SerializeField] private PackPreviewViewController packPreviewViewController;
	[SerializeField] private PackContentDisplay packContentsDisplay;
	[SerializeField] private PromoScreenShower promoscreenShower;
    

	/// <summary>
	/// Set once the daily-login check has run during the current visit, so Start and ViewDidAppear
	/// don't both run it; ViewWillDisappear clears it so the next visit checks again.
	/// </summary>
	private bool didCheckDailyLoginOnEnter;
	/// <summary>
	/// While true, most button handlers return at once; set and cleared only through
	/// SetIgnoreInput.
	/// </summary>
	private bool ignoreButtons;
	/// <summary>
	/// Copied from the remote setting in OnEnable; UpdateAdAvailability forces the watch-ad button
	/// off while this is false.
	/// </summary>
	private bool shouldShowWatchAdButton;
	/// <summary>
	/// Set by PopToRootAndNavigateToOtherViewControllers and consumed by the next ViewDidAppear,
	/// which then skips its usual setup.
	/// </summary>
	private bool shouldNavigateToOtherViewcontrollers;


	/// <summary>
	/// Seconds left before Update lifts the input block; 5 when a block starts, 0 when released.
	/// </summary>
	private float currentCooldownIgnoreInput;
    
    /// <summary>
    /// Last diamond amount written to the label; -1 makes the first comparison differ from any
    /// non-negative amount so the text is set on the first pass.
    /// </summary>
    int cachedWatchToEarnRewardValue = -1;
	
	/// <summary>
	/// Shared gate: true after this menu has appeared, false once it starts to disappear; Start
	/// waits on it before the daily-login check.
	/// </summary>
	public static bool CanShowDailyLogin;
	public static bool ShowPromo;

	SocialNetworkWrapper SocialNetwork { get { return Singleton<SocialNetworkWrapper>.Instance; } }
	PlayerData PlayerData { get { return GameController.PlayerData; } }
	ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
	DailyChallengeController DailyChallengeController { get { return Singleton<DailyChallengeController>.Instance; } }
	URQuestManager QuestManager { get { return GameController.QuestManager; } }

    /// <summary>
    /// Runs once per scene load as a coroutine, yielding single frames while the data sheet, player
    /// data, navigation controller, menu ride setup and, outside the tutorial, world level
    /// selections become available. Every path past these waits calls sceneInitializer.Complete
    /// with the same key passed to WaitForCompletion.
    /// </summary>
    IEnumerator Start()
    {
        sceneInitializer.WaitForCompletion("MainMenuViewController");

        while (DataSheet == null || PlayerData == null)
        {
            yield return null;
        }
        yield return null;
        while (NavigationController == null)
        {
            yield return null;
        }
        while (MenuCharacterRideInitialization.IsWaitingForCompletion)
        {
            yield return null;
        }
        // World initialization is skipped while the tutorial is pending or running, since the
        // tutorial flow takes over navigation.
        if (Tutorial.ShouldPlay == false && Tutorial.IsActive == false)
        {
            while (WorldController.HasWorldLevelselectionsLoaded() == false)
            {
                yield return null;
            }
            yield return null;
            SingleSceneSingleton<WorldController>.Instance.Init();
        }
        yield return null;
        GUIUtil.SetActive(buttonQuests, URQuestManager.IsDailyQuestEnabled);
        if (selectionViewController != null)
        {
            selectionViewController.ResetPreviewSkinToMainSelectedSkin();
        }
        bool showMainMenuTransition = false;
        // Only the visible, settled menu redirects the player; otherwise the scene is marked
        // complete and the menu just refreshes itself.
        if (NavigationController.TopViewController == this && IsInTransition == false)
        {
            // A pending tutorial that hasn't started yet sends the player to character selection
            // and ends the coroutine, skipping the daily-login check and everything after it.
            if (Tutorial.ShouldPlay && Tutorial.IsActive == false)
            {
                NavigationController.PushViewController(tutorialCharacterSelectViewController, true);
                sceneInitializer.Complete("MainMenuViewController");
                yield break;
            }
            // Queueing is enabled so a promo push from ShowPromoType can follow a push made by
            // NavigateToOtherViewControllers in the same frame.
            NavigationController.allowTransitionQueueing = true;
            NavigateToOtherViewControllers(false);
            if (ShowPromo)
            {
                ShowPromoType();
            }
            NavigationController.allowTransitionQueueing = false;
            sceneInitializer.Complete("MainMenuViewController");
            
        }
        else
        {
            sceneInitializer.Complete("MainMenuViewController");
        }
       
        // Waits until ViewDidAppear has set the static flag, so the daily-login check only runs
        // once the menu is showing.
        while (CanShowDailyLogin == false)
        {
            yield return null;
        }
        if (showMainMenuTransition)
        {
            StartTransitionIn(true);
            Parallax.Active = true;
        }

        UpdateUserValues();

        // ViewDidAppear may already have run the check while this coroutine waited; the flag keeps
        // it from running twice.
        if (this.didCheckDailyLoginOnEnter == false)
        {
            this.CheckDailyLogin ();
            this.didCheckDailyLoginOnEnter = true;
        }
        UpdateTextValues();
        packContentsDisplay.isVisible.value = true;
        // The VIP button depends on purchase state, so its visibility is refreshed only after the
        // purchasing layer reports initialized.
        while (!UnityIAP.IsInitialized)
        {
            yield return null;
        }
        UpdateVIPButtonVisibility();

        // Online checks are skipped during the tutorial and when the device has no network.
        if (Tutorial.IsActive)
        {
            yield break;
        }

        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield break;
        }


        // Checks in the background whether this game version may use the daily challenge track
        // pieces; a valid version initializes the mode with no callbacks, a failed check shows the
        // generic error, and an outdated version stops score polling and offers the app store.
        DailyChallengeController.HasValidGameversionForTrackpieces((bool validVersion, bool hasError) => {

            if(validVersion)
            {
                DailyChallengeController.InitializeDailyChallengeMode(null, null);
            }
            else
            {
                if(hasError)
                {
                    ShowErrorPopup();
                }
                else
                {
                    DailyChallengeController.StopGetScoreRoutine();
                    PopupUtil.Show("PopupAppUpdate", () => { RateAppView.OpenAppStore(); }, null, true);
                }
            }
        });

        // Diamonds earned from the offerwall while away are held in player data and granted here
        // once a positive amount is cached.
        if ((int)PlayerData.cachedAmountTapjoyDiamondsToReward > 0)
        {
            Singleton<TapjoyWrapper>.Instance.AddCachedTapjoyDiamondsToUphillRush();
        }

        yield break;
    }

    /// <summary>
    /// Picks at most one promo to show on entering the menu. The VIP subscription popup takes
    /// precedence over the type returned by the promo shower; during the tutorial the type stays
    /// Unkown, so only the VIP popup can appear.
    /// </summary>
    void ShowPromoType()
    {
        PromoType promoType = PromoType.Unkown;
        if(!Tutorial.IsActive)
        {
            promoType = promoscreenShower.DeterminePromoPopup(PlayerData.PromotypeToShowIndex, 0);
        }

        if (VIPPromotionData.ShouldShowLevelSelectPopup)
        {
            PopupUtil.Show("PopupVIPSubscription", null, true);
            VIPPromotionData.MarkLevelSelectPopupShown();
        }

        else if(promoType == PromoType.DailychallengePromo)
        {
            this.NavigationController.PushViewController(dailyChallengePromoViewcontroller, true);
        }

        else if(promoType == PromoType.AnimatedPack)
        {
            // When the starter pack is available it is shown through the pack contents screen,
            // using the pack fetched by its fixed id.
            if(Singleton<GameController>.Instance.StarterPackIsAvailable())
            {
                ViewControllerReferencer.PackContentsViewController.pack.value = DataSheet.IAPPacks.GetById(5);
                this.NavigationController.PushViewController(ViewControllerReferencer.PackContentsViewController, true);
            }
            else
            {
                // Otherwise the preview pack is chosen from the comma-separated
                // packpreview_order_by_id setting, taking the entry at the player's
                // PreviewPackToShowIndex.
                int animatedPackToShowIndex = PlayerData.PreviewPackToShowIndex;
                int animatedPackId = DataSheet.Settings.GetNumberInCommaSeparatedString("packpreview_order_by_id", animatedPackToShowIndex);
                DataIAPPack data = DataSheet.IAPPacks.GetById(animatedPackId);
                packPreviewViewController.SetData(data, "Promo Popup ( Coming from gameplay )", null); 
                this.NavigationController.PushViewController(packPreviewViewController, true);
            }
        } 
    }


	/// <summary>
	/// The navigation is deferred: after popping to the root, ViewDidAppear sees the flag and runs
	/// NavigateToOtherViewControllers with queueing on.
	/// </summary>
	public void PopToRootAndNavigateToOtherViewControllers()
	{
		NavigationController.PopToRootViewController(false);
		this.shouldNavigateToOtherViewcontrollers = true;
        
	}

	/// <summary>
	/// Consumes the navigation tokens stored in player data. The first token picks a screen to
	/// push; a token with no case, such as None, instead plays this menu's own transition in. The
	/// second token, when it names a selection screen, may advance the selected level before
	/// pushing character selection. Passing true brackets the pushes with transition queueing.
	/// </summary>
	void NavigateToOtherViewControllers (bool allowTransitionQueing = false)
	{
		bool performTransitionIn = false;
		if (allowTransitionQueing)
		{
			NavigationController.allowTransitionQueueing = true;
		}
		// For example, navigateToToken Store pushes the store and leaves performTransitionIn
		// false, so the menu itself doesn't animate in behind it.
		switch (PlayerData.navigateToToken)
		{
		case NavigateToType.Worldmap:
			NavigationController.PushViewController (levelSelectionViewController, true);
			break;
		case NavigateToType.Select_Ride:
			selectionViewController.SetSelection (LevelSelectionType.Normal,SelectionType.Ride);
			NavigationController.PushViewController (selectionViewController, true);
                packContentsDisplay.isVisible.value = false;
			break;
		case NavigateToType.Select_Character:
			selectionViewController.SetSelection (LevelSelectionType.Normal,SelectionType.Character);
			NavigationController.PushViewController (selectionViewController, true);
                packContentsDisplay.isVisible.value = false;
			break;
		case NavigateToType.Store:
			NavigationController.PushViewController (storeViewController, true);
			break;
		case NavigateToType.LevelCreator_TopRated:
			NavigationController.PushViewController (levelCreatorTopRatedViewController, true);
			break;
		case NavigateToType.LevelCreator_New:
			NavigationController.PushViewController (levelCreatorNewViewController, true);
			break;
		case NavigateToType.LevelCreator_Download:
			NavigationController.PushViewController (levelCreatorDownloadViewController, true);
			break;
		case NavigateToType.LevelCreator_Create:
			NavigationController.PushViewController (levelCreatorCreateViewController, true);
			break;
		case NavigateToType.DailyChallenge:
			// Without network the daily challenge is not opened and, because this case is handled,
			// the menu's transition in is not played either.
			if (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable)
			{
                packContentsDisplay.isVisible.value = false;
				NavigationController.PushViewController (dailyChallengeViewController, true);
			}
			break;
		default:
			performTransitionIn = true;
			break;
		}
		// Clearing the token means it is acted on once; a later visit to the menu won't repeat the
		// push.
		PlayerData.navigateToToken = NavigateToType.None;
		// navigateToTokenTwo is reset only inside its handled cases; any other value stays stored.
		switch (PlayerData.navigateToTokenTwo)
		{
		case NavigateToType.Select_Ride:
			PlayerData.TryOuts.IsComingBackFromTryoutSession = false;
			// A fastest time above 0 and below float.MaxValue counts as a completed level; then
			// the selection moves to the next level, e.g. index 3 becomes 4, and the world index
			// is looked up again for the new level.
			float elevenTime = PlayerData.LevelScores.GetLevelFastestTimeById (PlayerData.selectedLevelIndex);
			bool didCompletePreLevel = (elevenTime > 0.0f && elevenTime<float.MaxValue);
			if (didCompletePreLevel)
			{
				PlayerData.selectedLevelIndex++;
				PlayerData.SelectedWorldIndex = DataSheet.Levels.GetWorldIndexForLevelIndex (PlayerData.selectedLevelIndex);
			}
                packContentsDisplay.isVisible.value = false;
			selectionViewController.SetSelection (LevelSelectionType.Normal, SelectionType.Character);
			NavigationController.PushViewController (selectionViewController, true);
			PlayerData.navigateToTokenTwo = NavigateToType.None;
			break;
		case NavigateToType.Select_Character:
			PlayerData.TryOuts.IsComingBackFromTryoutSession = false;
			float eleventwoTime = PlayerData.LevelScores.GetLevelFastestTimeById (PlayerData.selectedLevelIndex);
			bool didElevenPreLevel = (eleventwoTime > 0.0f && eleventwoTime<float.MaxValue);
			if (didElevenPreLevel)
			{
				PlayerData.selectedLevelIndex++;
				PlayerData.SelectedWorldIndex = DataSheet.Levels.GetWorldIndexForLevelIndex (PlayerData.selectedLevelIndex);
			}
                packContentsDisplay.isVisible.value = false;
			selectionViewController.SetSelection (LevelSelectionType.Normal, SelectionType.Character);
			NavigationController.PushViewController (selectionViewController, true);
			PlayerData.navigateToTokenTwo = NavigateToType.None;
			break;
		}
		
		if (allowTransitionQueing)
		{
			NavigationController.allowTransitionQueueing = false;
		}
		if (performTransitionIn)
		{
			StartTransitionIn(true);
			Parallax.Active = true;
		}
	}

	/// <summary>
	/// Runs each time the menu is about to show: subscribes to VIP updates, refreshes labels and
	/// visibility, turns parallax on and hides the stats back button, since the menu is the root.
	/// </summary>
	public override void ViewWillAppear (bool animated)
	{
		base.ViewWillAppear (animated);
		// Paired with the unsubscribe in ViewWillDisappear, so the handler is attached only while
		// the menu is shown.
		UnityIAP.OnVIPSubscriptionUpdated += UpdateVIPButtonVisibility;
		UpdateTextValues();
		Parallax.Active = true;
		if (playerStatsViewController != null)
		{
			playerStatsViewController.ShowPlayerStats ();
		}
		if (playerStatsViewController.IsShowingBackButton ())
		{
			playerStatsViewController.HideBackButton ();
		}

        UpdateUserValues();

    }

	/// <summary>
	/// Either carries out a deferred navigation and returns, or finishes the menu's arrival: opens
	/// the daily-login gate, clears the input block, runs the daily-login check once and grants
	/// cached diamonds.
	/// </summary>
	public override void ViewDidAppear (bool animated)
	{
		base.ViewDidAppear (animated);
		if(this.shouldNavigateToOtherViewcontrollers == true)
		{
			NavigateToOtherViewControllers(true);
			this.shouldNavigateToOtherViewcontrollers = false;
			return;
		}
		// Setting the static flag here also releases the wait near the end of Start.
		CanShowDailyLogin = true;
		SetIgnoreInput(false);
		if (CanShowDailyLogin && this.didCheckDailyLoginOnEnter == false)
		{
			this.CheckDailyLogin();
			this.didCheckDailyLoginOnEnter = true;
		}
        
        packContentsDisplay.isVisible.value = true;

		UpdateVIPButtonVisibility();
		if ((int)PlayerData.cachedAmountTapjoyDiamondsToReward > 0)
		{
			Singleton<TapjoyWrapper>.Instance.AddCachedTapjoyDiamondsToUphillRush();
		}
		
		UREvents.SetCurrentScreen("Main Menu");
	}

	/// <summary>
	/// Reads the rewarded-video diamond amount from the data sheet and writes the label only when
	/// it differs from the cached amount, so repeated calls don't reassign unchanged text.
	/// </summary>
	void UpdateTextValues()
	{
		if (textWatchToEarnRewardValue != null)
		{
			var dataEntry = DataSheet.Rewards.GetById("advertisement_watchvideo");
			if (dataEntry != null) 
			{
				if(cachedWatchToEarnRewardValue != (int)dataEntry.rewardData.diamondAmount)
				{
					textWatchToEarnRewardValue.text = dataEntry.rewardData.diamondAmount.ToString();
					cachedWatchToEarnRewardValue = (int)dataEntry.rewardData.diamondAmount;
				}
			}
		}
	}

	/// <summary>
	/// Undoes ViewWillAppear: unsubscribes, restores the stats back button unless the tutorial is
	/// pending, closes the daily-login gate and stops parallax before calling the base.
	/// </summary>
	public override void ViewWillDisappear (bool animated)
	{
		UnityIAP.OnVIPSubscriptionUpdated -= UpdateVIPButtonVisibility;
		if (playerStatsViewController.IsShowingBackButton () == false && Tutorial.ShouldPlay == false)
		{
			playerStatsViewController.ShowBackButton ();
		}
		CanShowDailyLogin = false;
		// Clearing this makes the next appearance run the daily-login check again.
		this.didCheckDailyLoginOnEnter = false;
		Parallax.Active = false;
		base.ViewWillDisappear (animated);
	}

	/// <summary>
	/// Refreshes the new-missions badge from the quest manager, hides the store-login and
	/// achievement shortcut objects, then refreshes the VIP, daily challenge and level editor
	/// buttons.
	/// </summary>
	void UpdateUserValues()
	{
		if (QuestManager != null)
		{
			var showQuestsIfAny = !QuestManager.HasSeenQuestsForToday;
			if (objectNewMissions != null)
			{
				objectNewMissions.SetActive (showQuestsIfAny);
			}
		}
		if (objectToGooglePlay != null && objectToGameCenter != null)
		{
			// On Android the parent of objectToGooglePlay is hidden along with objectToGameCenter;
			// on other platforms both objects themselves are hidden.
			if (Constants.OPERATING_TYPE == OperatingType.Android)
			{
				if (Constants.GAME_TYPE == GameType.USA)
				{
					objectToGooglePlay.transform.parent.gameObject.SetActive (false);
					objectToGameCenter.SetActive (false);
				}
				else
				{
					objectToGooglePlay.transform.parent.gameObject.SetActive (false);
					objectToGameCenter.SetActive (false);
				}
			}
			else
			{
				objectToGooglePlay.SetActive (false);
				objectToGameCenter.SetActive (false);
			}
		}

		UpdateVIPButtonVisibility();
        UpdateDailyChallengeButtonVisibility();
        UpdateLevelEditorButtonVisibility();
    }

	/// <summary>
	/// Shows the VIP button only for the CHN game type on iOS, and there only when player data says
	/// VIP should be shown; every other build hides it.
	/// </summary>
	void UpdateVIPButtonVisibility()
	{
		if (objectVIPButton == null)
		{
			return;
		}

		var playerIsVIP = PlayerData.ShouldShowVIP;
		
 		if ((int)Constants.GAME_TYPE == (int)GameType.CHN && Constants.OPERATING_TYPE == OperatingType.IOS)
		{
			objectVIPButton.SetActive(PlayerData.ShouldShowVIP);
		}
		else
		{
			objectVIPButton.SetActive(false);
		}
	}

    /// <summary>
    /// Hides the level editor button when remote settings disable it for the player's segment or
    /// for either of two listed languages; it never turns the button back on, then logs the values
    /// that drove the decision.
    /// </summary>
    void UpdateLevelEditorButtonVisibility()
    {
        LanguageSetting language = Singleton<TSLocalization>.Instance.localizationSetting.value;
        if(RemoteSettingsUtil.ShouldDisableLevelEditorForSegment || language.languageString == RemoteSettingsUtil.DisableLevelEditorForLanguage_01 || language.languageString == RemoteSettingsUtil.DisableLevelEditorForLanguage_02)
        {
            objectLevelEditorButton.SetActive(false);
        }

        string message = string.Empty;
        message += "currentLanguage = " + language.languageString + "\n";
        message += "RemoteSettingsUtil.ShouldDisableLevelEditorForSegment = " + RemoteSettingsUtil.ShouldDisableLevelEditorForSegment + "\n";
        message += "RemoteSettingsUtil.DisableLevelEditorForLanguage_01 = " + RemoteSettingsUtil.DisableLevelEditorForLanguage_01 + "\n";
        message += "RemoteSettingsUtil.DisableLevelEditorForLanguage_02 = " + RemoteSettingsUtil.DisableLevelEditorForLanguage_02;
        Debug.Log(message);
    }

    /// <summary>
    /// Same rule as the level editor button, but hides both the daily challenge and leaderboard
    /// buttons together.
    /// </summary>
    void UpdateDailyChallengeButtonVisibility()
    {
        LanguageSetting language = Singleton<TSLocalization>.Instance.localizationSetting.value;
        if (RemoteSettingsUtil.ShouldDisableDailyChallengeForSegment || language.languageString == RemoteSettingsUtil.DisableDailyChallengeForLanguage_01 || language.languageString == RemoteSettingsUtil.DisableDailyChallengeForLanguage_02)
        {
            objectDailyChallengeButton.SetActive(false);
            objectLeaderboardButton.SetActive(false);
        }

        string message = string.Empty;
        message += "currentLanguage = " + language.languageString + "\n";
        message += "RemoteSettingsUtil.ShouldDisableDailyChallengeForSegment = " + RemoteSettingsUtil.ShouldDisableDailyChallengeForSegment + "\n";
        message += "RemoteSettingsUtil.DisableDailyChallengeForLanguage_01 = " + RemoteSettingsUtil.DisableDailyChallengeForLanguage_01 + "\n";
        message += "RemoteSettingsUtil.DisableDailyChallengeForLanguage_02 = " + RemoteSettingsUtil.DisableDailyChallengeForLanguage_02;
        Debug.Log(message);
    }

    /// <summary>
    /// Does nothing during the tutorial, without player data or while this controller is
    /// transitioning; otherwise runs the new-day handling on the first login of a day and the
    /// social connect tease on any other.
    /// </summary>
    public void CheckDailyLogin()
	{
		if (Tutorial.IsActive || this.PlayerData == null)
		{
			return;
		}

		if (IsInTransition == false)
		{
			if (this.PlayerData.DailyLogins.IsANewLoginDay ())
			{
				this.OnNewDay ();
			}
			else
			{
				this.CheckForTeaseFacebookConnect();
			}

        }
    }

	/// <summary>
	/// Resets the once-per-day flags for the rate-app prompt and forced tryout, restarts
	/// time-limited offers and grants the daily bonus reward.
	/// </summary>
	void OnNewDay()
	{
		this.PlayerData.HasSeenUserRateAppToday = false;
		this.PlayerData.HasUsedForcedTryoutToday = false;
		DataSheet.CooldownTimes.StartTimeLimitedOffers (true, true);
		SingleSceneSingleton<RewardManager>.Instance.Reward (RewardSource.DailyBonus, "Menu", string.Empty,string.Empty,onRewardDone: null); 

	}

	/// <summary>
	/// If the launch scene is still loaded the tease waits until it unloads, so the popup doesn't
	/// appear under the splash screen.
	/// </summary>
	void CheckForTeaseFacebookConnect()
	{
		var launchSceneName = "LaunchScene";
		if (SceneManager.GetSceneByName (launchSceneName).isLoaded == true)
		{
			StartCoroutine(WaitForSplashScreenRoutine(ShowTeaseFacebookConnect));
		}
		else
		{
			ShowTeaseFacebookConnect();
		}
	}

	/// <summary>
	/// Shows the social connect reward popup only when this menu is on top, the player has no login
	/// token, the device is online and the tease cooldown has expired.
	/// </summary>
	void ShowTeaseFacebookConnect()
	{
		if (this.NavigationController.TopViewController != this)
		{
			return;
		}
		if (string.IsNullOrEmpty(this.PlayerData.LoginToken) == false)
		{
			return;
		}
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

		// The cooldown starts before the popup opens, so the tease isn't shown again before it
		// expires whichever choice the player makes.
		if (this.PlayerData.CooldownTimes.IsOnCooldown ("facebook_tease") == false)
		{
			this.PlayerData.CooldownTimes.SetCooldownUtcNow ("facebook_tease");
			PopupUtil.Show ("FacebookConnectRewardPreview", () => {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    PopupUtil.Show("error_nointernet");
                }
                else
                {
                    SocialNetwork.LoginToNetwork(TSSocialNetwork.Facebook, delegate { });
                }
			},
			delegate {
				// Do nothing!
			},true);
		}
	}

	/// <summary>
	/// Polls every 0.1 seconds until the named scene is no longer loaded, then invokes the callback
	/// if one was given.
	/// </summary>
	IEnumerator WaitForSplashScreenRoutine(System.Action callback)
	{
		var launchSceneName = "LaunchScene";
		while (SceneManager.GetSceneByName (launchSceneName).isLoaded == true)
		{
			yield return CoroutineUtil.WaitForSeconds (0.1f);
		}
		if (callback != null)
		{
			callback ();
		}
		yield break;
	}
	
	/// <summary>
	/// Toggles the blocking overlay and ignoreButtons together; a block starts a 5-second limit
	/// that Update counts down, so a callback that never returns can't lock the menu for good.
	/// </summary>
	void SetIgnoreInput(bool shouldIgnoreInput)
	{
		if (objectInputblockOverlay != null)
		{
			if (objectInputblockOverlay.activeSelf != shouldIgnoreInput)
			{
				objectInputblockOverlay.SetActive(shouldIgnoreInput);
			}
		}
		// For example, at 60 frames per second Update subtracts about 0.0167 each frame, so a
		// block set here lifts after roughly 300 frames.
		currentCooldownIgnoreInput = shouldIgnoreInput ? 5.0f : 0.0f;
		this.ignoreButtons = shouldIgnoreInput;
	}

	/// <summary>
	/// Counts down the input block with unscaled time so a zero time scale doesn't hold it; once
	/// the remaining time reaches zero or less, the block is released.
	/// </summary>
	void Update()
	{
		if (this.ignoreButtons) 
		{
			if (this.currentCooldownIgnoreInput > 0.0f) 
			{
				this.currentCooldownIgnoreInput -= Time.unscaledDeltaTime;
			} 
			else 
			{
				this.SetIgnoreInput (false);
			}
		}
	}

	/// <summary>
	/// Success path of matchmaking: inserts the endless track for the chosen race and opens ride
	/// selection in daily-challenge mode.
	/// </summary>
	void StartDailyChallengeRace()
	{
		this.SetIgnoreInput (false);
		this.DailyChallengeController.InsertEndlessTrackForSelectedDailyChallengeRace ();
        packContentsDisplay.isVisible.value = false;
		selectionViewController.SetSelection (LevelSelectionType.DailyChallenge, SelectionType.Ride);
		this.NavigationController.PushViewController (selectionViewController, true);
	}

	/// <summary>
	/// Releases the input block and closes the matchmaking loading popup, if any popup is open,
	/// before showing the generic error.
	/// </summary>
	void ShowErrorPopup()
	{
		this.SetIgnoreInput(false);

		if(PopupUtil.IsShowingAnyPopup)
		{
			PopupUtil.Close("multiplayer_loading_match_list");
		}

		PopupUtil.Show("error_generic");
	}

	/// <summary>
	/// Starts the daily challenge from its button. After the network check it blocks input and
	/// shows a loading popup, then checks the game version; every outcome closes that popup and
	/// lifts the block, either directly or through ShowErrorPopup or StartDailyChallengeRace.
	/// </summary>
	void InitializeAndStartDailyChallenge()
	{
		if(UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupUtil.Show("error_nointernet");
			return;
		}
		this.SetIgnoreInput(true);

		PopupUtil.Show("multiplayer_loading_match_list", null, true);

		DailyChallengeController.HasValidGameversionForTrackpieces((bool validVersion, bool hasError) => {

			if(validVersion)
			{
				PopupUtil.Close("multiplayer_loading_match_list");
				// Initialization success goes on to matchmaking, which either starts the race or
				// just lifts the input block; initialization failure shows the error popup.
				DailyChallengeController.InitializeDailyChallengeMode(() =>
				{
					DailyChallengeController.StartMatchmakingSearch(StartDailyChallengeRace, ()=>
					{
						SetIgnoreInput(false);
					});
					
				}, ShowErrorPopup);
			}
			else
			{
				// A failed check is reported as an error; a check that succeeded but rejected this
				// version stops score polling and offers the app store update.
				if(hasError)
				{
					ShowErrorPopup();
				}
				else
				{
					PopupUtil.Close("multiplayer_loading_match_list");
					SetIgnoreInput(false);
					DailyChallengeController.StopGetScoreRoutine();
					PopupUtil.Show("PopupAppUpdate", () => { RateAppView.OpenAppStore(); }, null, true);
				}
			}
		});
	}

	#region - PUBLIC CALLED BY BUTTONS -

	/// <summary>
	/// Unlike the other buttons, this one is gated on the tutorial and the navigation transition
	/// rather than the input block, and opens the store at its first section.
	/// </summary>
	public void OnShopButtonClick()
	{
		if (Tutorial.IsActive)
		{
			return;
		}
		if (this.NavigationController.IsInTransition)
		{
			return;
		}
        packContentsDisplay.isVisible.value = false;
        UREvents.TrackClickedMainMenuButton("Store");
		this.storeViewController.SetAutoNavigateTo(0);
		this.NavigationController.PushViewController(storeViewController, true);
	}

	public void OnRideSelectButtonClick()
	{
		if (this.ignoreButtons)
		{
			return;
		}
        packContentsDisplay.isVisible.value = false;
        UREvents.TrackClickedMainMenuButton("Ride Select");
		selectionViewController.SetSelection (LevelSelectionType.None, SelectionType.Ride);
		this.NavigationController.PushViewController(selectionViewController, true);
	}
	
	/// <summary>
	/// The pack display is hidden while the VIP popup is up; the callback given to the popup
	/// refreshes the menu and shows the display again.
	/// </summary>
	public void OnVIPButtonClick()
	{
		if (this.ignoreButtons)
		{
			return;
		}

        UREvents.TrackClickedMainMenuButton("VIP");
        PopupUtil.Show("PopupVIPSubscription", () =>
		{
			UpdateUserValues();
            packContentsDisplay.isVisible.value = true;
            
		}, true);
        packContentsDisplay.isVisible.value = false;


    }

    public void OnPlayButtonClick()
	{
		if (this.ignoreButtons)
		{
			return;
		}
        UREvents.TrackClickedMainMenuButton("Play");
        this.NavigationController.PushViewController(levelSelectionViewController, true);
	}

	public void OnOpenLevelCreatorButtonClick()
	{
		if (this.ignoreButtons)
		{
			return;
		}
        UREvents.TrackClickedMainMenuButton("Level Editor");
        this.NavigationController.PushViewController(levelCreatorCreateViewController, true);
        packContentsDisplay.isVisible.value = false;
    }
	
	public void OnDailyChallengeModeButtonClick()
	{
		if (this.ignoreButtons)
		{
			return;
		}
		if (this.dailyChallengeViewController == null)
		{
			return;
		}
        UREvents.TrackClickedMainMenuButton("Daily Challenge");

        InitializeAndStartDailyChallenge();
	}
	public void OnDailyChallengeLeaderboardButtonClick()
	{
		if (this.ignoreButtons)
		{
			return;
		}
		if (this.dailyChallengeViewController == null)
		{
			return;
		}
        UREvents.TrackClickedMainMenuButton("Daily Challenge Leaderboard");
        this.NavigationController.PushViewController(dailyChallengeViewController, true);
        packContentsDisplay.isVisible.value = false;
    }

    public void OnSettingsButtonClick()
	{
		if (this.ignoreButtons)
		{
			return;
		}
        UREvents.TrackClickedMainMenuButton("Settings");
        this.NavigationController.PushViewController(settingsViewController, true);
        packContentsDisplay.isVisible.value = false;
    }

	/// <summary>
	/// On Android USA builds the button does nothing; elsewhere input stays blocked while
	/// achievements load, and the achievements UI opens whether or not loading succeeded.
	/// </summary>
	public void OnSocialButtonClick()
	{
		if (this.ignoreButtons)
		{
			return;
		}
		if (Constants.GAME_TYPE == GameType.USA && Constants.OPERATING_TYPE == OperatingType.Android)
		{
			return;
		}
        UREvents.TrackClickedMainMenuButton("Social");
        this.SetIgnoreInput(true);
		Singleton<SocialAchievements>.Instance.LoadAchievements((bool loadSuccess) =>
		{
			Social.ShowAchievementsUI();
			this.SetIgnoreInput(false);
		});
	}

	public void OnMissionsButtonClick()
	{
		if (this.ignoreButtons || this.dailyquestViewController == null)
		{
			return;
		}
        UREvents.TrackClickedMainMenuButton("Missions");
        this.NavigationController.PushViewController (dailyquestViewController, true);
        packContentsDisplay.isVisible.value = false;


    }

	#endregion
	
	/// <summary>
	/// When the app regains focus the input block is lifted, and outside a transition the
	/// daily-login check runs again so a day change while the app was in the background is caught;
	/// VIP visibility and cached diamonds are refreshed too.
	/// </summary>
	void OnApplicationFocus(bool isFocused)
	{
		if (isFocused)
		{
			SetIgnoreInput(false);
			if (IsInTransition == false)
			{
				CheckDailyLogin ();
			}
			UpdateVIPButtonVisibility();
			if ((int)PlayerData.cachedAmountTapjoyDiamondsToReward > 0)
			{
				Singleton<TapjoyWrapper>.Instance.AddCachedTapjoyDiamondsToUphillRush();
			}
		}
	}

    /// <summary>
    /// Ignored while input is blocked or during the tutorial; on Android the back request is
    /// swallowed so the root menu stays, while other platforms defer to the base.
    /// </summary>
    public override void Back()
    {
		if (this.ignoreButtons)
		{
			return;
		}
		if (Tutorial.IsActive)
		{
			return;
		}
        if (Constants.OPERATING_TYPE == OperatingType.Android)
        {
                
        }
        else
        {
            base.Back();
        }
	}
    
	/// <summary>
	/// Rewarded-ad callbacks are registered only when the remote setting enables the watch-ad
	/// button; the ad timer starts and the banner closes while the menu is enabled.
	/// </summary>
	void OnEnable()
	{
		shouldShowWatchAdButton = RemoteSettingsUtil.ShouldEnableWatchAdForDiamonds;
		if (shouldShowWatchAdButton)
		{
			DaltavikAds.RegisterRewardedAdCallbacks (OnRewardVideoAvailable, OnRewardVideoNotAvailable);
		}
        UnityCallSDK.Instance.StartADsTimer();
        UnityCallSDK.Instance.CloseBanner();

    }

	void OnDisable()
	{
		// Unregistering runs on every disable, including when OnEnable registered nothing, and the
		// banner is reopened.
		DaltavikAds.UnregisterRewardedAdCallbacks (OnRewardVideoAvailable, OnRewardVideoNotAvailable);
        UnityCallSDK.Instance.ReOpenBanner();
    } 

	public void OnWatchVideoButtonClick()
	{
		if (this.ignoreButtons)
		{
			return;
		}
        UREvents.TrackClickedMainMenuButton("Watch Video");
        UREvents.TrackShowVideoAdEvent("Diamonds Button ( Main Menu Screen )");
        DaltavikAds.ShowRewardedAd (this.OnWatchedVideoAd);
	}

	/// <summary>
	/// Both the remote setting and GameController.ShouldShowRewardAds must allow ads; otherwise the
	/// button is hidden even when an ad is reported available.
	/// </summary>
	void UpdateAdAvailability(bool available)
	{
        Debug.Log("UpdateAdAvailability called. shouldShowWatchAdButton = " + shouldShowWatchAdButton);
        if (shouldShowWatchAdButton == false)
		{
			available = false;
		}
               
        if (GameController.ShouldShowRewardAds == false)
        {
            available = false;
        }

        if (buttonWatchToEarn != null)
		{
			buttonWatchToEarn.SetActive(available);
		}
	}

	/// <summary>
	/// Grants the watch-to-earn reward only on success, and always lifts the input block.
	/// </summary>
	void OnWatchedVideoAd(bool success)
	{
		if (success)
		{
			SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.RewardDoubler, "Menu", "ad_watchToEarn_MainMenu", string.Empty , onRewardDone: null); 

		}
		SetIgnoreInput(false);
	}

	void OnRewardVideoAvailable()
	{
		UpdateAdAvailability(true);
	}

	void OnRewardVideoNotAvailable()
	{
		UpdateAdAvailability(false);
	}
}
