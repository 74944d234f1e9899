/*
 * Runs the character, ride and pack selection screen. The tab bar sets SelectionType, and the
 * table view reports each picked cell to DidSelect. DidSelect stores the shown item and the
 * player's unlock record for it, loads a preview skin through ResourceLoader, saves the choice
 * when the item is owned, and redraws both panels through UpdateUserValues. The left and right
 * panels slide in and out through lists of effect groups, and the isShowingPanel flags stop a
 * transition from playing twice. Purchases by gold or diamonds, video ad, IAP or tryout all end
 * the same way: re-read the data and unlock record, save the selection, then refresh. OnEnable
 * subscribes to tab, skin-reload, ad and offerwall events, and OnDisable removes every one of
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TSGUI;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using Random = UnityEngine.Random;
using I2.Loc;

/// <summary>
/// Overrides the TSViewController lifecycle hooks and Back. Unity calls Awake, OnEnable, OnDisable
/// and Update on it as a MonoBehaviour.
/// </summary>
public sealed class SelectionViewController : TSViewController
{
    /// <summary>
    /// "In" groups play when a panel enters the screen and "out" groups when it leaves. Every loop
    /// walks a whole list, so an empty list makes that transition a no-op while the isShowing flags
    /// still change.
    /// </summary>
    [Header("Panel Effects")]
    [SerializeField] private List<TSEffectsGroup> panelLeftInEffectGroups = new List<TSEffectsGroup>();
    [SerializeField] private List<TSEffectsGroup> panelLeftOutEffectGroups = new List<TSEffectsGroup>();
    [SerializeField] private List<TSEffectsGroup> panelRightInEffectGroups = new List<TSEffectsGroup>();
    [SerializeField] private List<TSEffectsGroup> panelRightOutEffectGroups = new List<TSEffectsGroup>();

    /// <summary>
    /// Each access reads GameController again, so the screen always works on the current player
    /// data and data sheet.
    /// </summary>
    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    private DailyChallengeController DailyChallengeController
    {
        get { return Singleton<DailyChallengeController>.Instance; }
    }

    [Header("External elements")]
    [SerializeField]
    public SelectableTableViewHandler tableView;
    [SerializeField] private StoreViewController storeViewController;
    [SerializeField] private TabBarMenuHandler tabBarMenuHandler;
    [SerializeField] private IAPPackView iapPackView;
    [SerializeField] private SelectionBoostView selectionBoostView;
    [SerializeField] private IAPInstantBuyCurrencyPopupView instantBuyCurrencyPopupView;
    [SerializeField] public TryOutOfferPopup tryOutOfferPopup;
    [SerializeField] private PackPreviewViewController packPreviewView;
    [SerializeField] private IAPStoreView storeIAPPopupView;
    [SerializeField] private PlayerStatsViewController playerStatsViewController;
    [SerializeField] private TapjoyOfferwallHandler tapjoyOfferwallHandler;

    [Header("Left Panel")]
    [SerializeField] private Text textSelectedName;
    [SerializeField] private RecommendedStatBlocksController recommendedStatBlocksController;
    [Header("Misc")]
    [SerializeField] private List<GameObject> controllerTableIcons = new List<GameObject>();

    [Header("Right Panel")]
    [SerializeField] private GameObject objectStartView;
    [SerializeField] private GameObject objectButtonsView;
    [SerializeField] private GameObject objectWatchAdsForRideUnlockView;
    [SerializeField] private Text textSelectedLevelName;
    [SerializeField] private SelectionRecommendedDisplay selectionCharacterDisplay;
    [SerializeField] private SelectionRecommendedDisplay selectionRideDisplay;
    [SerializeField] private SelectionStartController selectionStartController;

    [Space]
    [SerializeField] private ButtonContainer buttonContainerGoldDiamondBuySkin;
    [SerializeField] private ButtonContainer buttonContainerOnlyDiamondBuySkin;
    [SerializeField] private Text diamondButtonUnlockText;
    [SerializeField] private Text diamondButtonUnlockLevelText;
    [SerializeField] private Text textIAPBuySkin;
    [SerializeField] private Text textWatchVideoForReward;

    [SerializeField] private GameObject objectTryOutVideoSkin;
    [SerializeField] private GameObject buttonContainerVIP;
    [SerializeField] private GameObject buttonContainerIAPBuySkin;
    [SerializeField] private GameObject objectWatchVideoForReward;
    [SerializeField] private GameObject objectOfferWallForReward;

    [Space]
    [SerializeField] private GameObject buttonContainerPackContent;
    [SerializeField] private Text textPackTitle;
    [SerializeField] private Text textPackPromotionalText;
    [SerializeField] private Image imageLinkedPack;
    [SerializeField] private Text textAmountBannerValue;

    [SerializeField] private Text dailyChallengeAnteText;

    [Header("Watch Ad on Panel Free")]
    [SerializeField] private Image rideImageWatchAd;
    [SerializeField] private Image progressBarImageWatchAd;
    [SerializeField] private Text amountTextWatchAd;
    [SerializeField] private TryOutRecommandedRideOrCharacterPopup tryOutRecommandedRideOrCharacterPopup;

    /// <summary>
    /// Guards the one-time tween reset in ViewWillAppear and the out effects in ViewWillDisappear,
    /// so each runs once per show cycle.
    /// </summary>
    private bool isShowing;
    /// <summary>
    /// A tab change sets this and SwitchSelectionView clears it again. OnDisable leaves the tab bar
    /// active while it is true.
    /// </summary>
    private bool isTransitioningToOtherTab;
    /// <summary>
    /// Records whether each panel is on screen, so the coroutines play an in or out effect only
    /// when the state actually changes.
    /// </summary>
    private bool isShowingPanelLeft;
    private bool isShowingPanelRight;
    /// <summary>
    /// False only on the pack tab. It is set by SetSelection and again in UpdateUserValues.
    /// </summary>
    private bool shouldShowPanelLeft;
    private bool shouldShowTryOutButton;
    /// <summary>
    /// One-shot flag set before pushing the pack preview. OnDisable consumes it and skips resetting
    /// the preview skin for that one disable.
    /// </summary>
    private bool shouldIgnoreResettingOfSkinOnDisable;
    private bool shouldShowWatchAdButton;
    /// <summary>
    /// Last value reported by the rewarded-ad callbacks. UpdateUserValues and UpdateStatsView reuse
    /// it, so availability is not queried on every refresh.
    /// </summary>
    private bool cachedAdAvailable;
    /// <summary>
    /// Identifier of whichever skin was previewed last, character or ride. UpdatePreviewSkin uses
    /// it as the path to unload, and the purchase, tryout and save methods use it as their target.
    /// </summary>
    private string currentViewingSkinIdentifier;
    /// <summary>
    /// Per-type preview identifiers, so each tab can report its own previewed skin even after the
    /// other type was loaded more recently.
    /// </summary>
    private string currentViewingCharacterSkinIdentifier;
    private string currentViewingRideSkinIdentifier;

    public string currentViewingPackIdentifier;
    /// <summary>
    /// Name of the last locked item sent to analytics. Repeated taps on the same locked item are
    /// logged once, and ViewWillAppear clears it.
    /// </summary>
    private string lastSelectedLockedName;
    /// <summary>
    /// The selectable shown in the panels. While it is null, UpdateUserValues returns early and the
    /// stat getters cannot be used.
    /// </summary>
    private DataSelectable currentVisualData;
    /// <summary>
    /// The player's unlock record for the shown selectable. Null means not owned, which drives
    /// PlayerOwnsSelectable and the buy buttons.
    /// </summary>
    private PlayerSelectableUnlock currentPlayerSelectableUnlock;
    /// <summary>
    /// Stored once so OnDisable compares the same delegate instance it assigned to
    /// PlayerStatsViewController.CurrentBackAction.
    /// </summary>
    private Action externalBackButtonAction;
    /// <summary>
    /// Handle to the running panel sequence, so PlayPanelEffects can stop it before starting
    /// another.
    /// </summary>
    private Coroutine playPanelsOutAndInRoutine;

    /// <summary>
    /// Looks up the scene reference only until a camera is found. A missing reference returns null
    /// without caching, so later calls try the lookup again.
    /// </summary>
    private MainMenuBackgroundCamera MainMenuBackgroundCamera
    {
        get
        {
            if (mainmenuBackgroundCameraCache != null)
            {
                return mainmenuBackgroundCameraCache;
            }

            GameObject backgroundCameraObject = SceneContainerObject.GetReference("CharacterRideInMenu");
            if (backgroundCameraObject == null)
            {
                return null;
            }

            mainmenuBackgroundCameraCache = backgroundCameraObject.GetComponent<MainMenuBackgroundCamera>();
            return mainmenuBackgroundCameraCache;
        }
    }
    private MainMenuBackgroundCamera mainmenuBackgroundCameraCache;

    public SelectionType SelectionType { get; private set; }
    public LevelSelectionType SelectedLevelType { get; private set; }

    private bool ShouldShowPanelRight
    {
        get
        {
            // The right panel shows for anything not owned, and for an owned item once a level
            // type is chosen (None is browsing, with nothing to start), but never on the pack tab.
            // For example, an owned ride with no level type gives false, and an owned ride with a
            // Normal level gives true.
            return (!PlayerOwnsSelectable || SelectedLevelType != LevelSelectionType.None) && SelectionType != SelectionType.IAPPack;
        }
    }

    /// <summary>
    /// Counts as owned when an unlock record exists or when the active tryout is the previewed
    /// skin. For example, a locked ride being tried out is treated as owned and shows the start
    /// view.
    /// </summary>
    private bool PlayerOwnsSelectable
    {
        get
        {
            return currentPlayerSelectableUnlock != null || PlayerData.TryOuts.CurrentTryingOutIdentifier == (ObscuredString)currentViewingSkinIdentifier;
        }
    }

    [SerializeField]
    private GameObject objectPurchasingOverlay;
    /// <summary>
    /// Mirrors whether tryOutOfferPopup is showing. Update keeps it in sync each frame, and Back
    /// does nothing while it is set.
    /// </summary>
    private bool ignoreButtonsTryOut;


    /// <summary>
    /// Serializable so its fields can be assigned in the inspector. UpdateCosts writes only the
    /// labels that exist, so a container can carry just one currency.
    /// </summary>
    [Serializable]
    private class ButtonContainer
    {
        public GameObject objectContainer;
        public Text textButtonDiamonds;
        public Text textButtonGold;

        public void UpdateCosts(int diamondCost, int goldCost)
        {
            if (textButtonDiamonds != null)
            {
                textButtonDiamonds.text = diamondCost.ToString();
            }
            if (textButtonGold != null)
            {
                textButtonGold.text = goldCost.ToString();
            }
        }
    }

    /// <summary>
    /// Runs before the first OnEnable, so the start controller has its back reference before
    /// SwitchSelectionView first refreshes the screen.
    /// </summary>
    private void Awake()
    {
        if (selectionStartController != null)
        {
            selectionStartController.Init(this);
        }
    }

    /// <summary>
    /// On the first appearance after a hide, the panel flags are cleared and the in tweens reset,
    /// so the next panel sequence plays them from the start. The back button is shown only when it
    /// is not already visible.
    /// </summary>
    public override void ViewWillAppear(bool animated)
    {
        lastSelectedLockedName = string.Empty;

        if (!isShowing)
        {
            isShowingPanelLeft = false;
            isShowingPanelRight = false;

            for (int i = 0; i < panelLeftInEffectGroups.Count; ++i)
            {
                panelLeftInEffectGroups[i].ResetTweensManual();
            }

            for (int i = 0; i < panelRightInEffectGroups.Count; ++i)
            {
                panelRightInEffectGroups[i].ResetTweensManual();
            }

            isShowing = true;
        }

        UpdateInitialValues();
        playerStatsViewController.ShowPlayerStats();

        if (!playerStatsViewController.IsShowingBackButton())
        {
            playerStatsViewController.ShowBackButton();
        }

        base.ViewWillAppear(animated);
    }

    /// <summary>
    /// Plays out effects only for panels currently on screen. The panel flags stay as they are
    /// until ViewWillAppear resets them. Clearing currentVisualData makes UpdateUserValues a no-op
    /// until something is selected again.
    /// </summary>
    public override void ViewWillDisappear(bool animated)
    {
        if (isShowing)
        {
            isShowing = false;
            if (isShowingPanelLeft)
            {
                for (int i = 0; i < panelLeftOutEffectGroups.Count; ++i)
                {
                    panelLeftOutEffectGroups[i].Play(true);
                }
            }

            if (isShowingPanelRight)
            {
                for (int i = 0; i < panelRightOutEffectGroups.Count; ++i)
                {
                    panelRightOutEffectGroups[i].Play(true);
                }
            }

            tableView.PlayOutEffect();
        }

        currentVisualData = null;
        base.ViewWillDisappear(animated);
    }

    /// <summary>
    /// After the view is gone, preview resources cached by ResourceLoader are released and Unity
    /// unloads any assets that no longer have references.
    /// </summary>
    public override void ViewDidDisappear(bool animated)
    {
        base.ViewDidDisappear(animated);

        Singleton<ResourceLoader>.Instance.ClearCache();
        Resources.UnloadUnusedAssets();

    }

    /// <summary>
    /// Reports the screen name for the current tab, credits pending offerwall diamonds when more
    /// than zero are cached, and then checks for an unfinished tryout.
    /// </summary>
    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);
        if (SelectionType == SelectionType.Ride)
        {
            UREvents.SetCurrentScreen("Ride Selection");
        }
        else if (SelectionType == SelectionType.Character)
        {
            UREvents.SetCurrentScreen("Character Selection");
        }
        else if (SelectionType == SelectionType.IAPPack)
        {
            UREvents.SetCurrentScreen("Pack Selection");
        }
        else
        {
            UREvents.SetCurrentScreen("Selection");
        }

        if (PlayerData.cachedAmountTapjoyDiamondsToReward > 0)
        {
            Singleton<TapjoyWrapper>.Instance.AddCachedTapjoyDiamondsToUphillRush();
        }
        TryShowTryoutPurchaseView();
    }

    /// <summary>
    /// Requires currentVisualData. The Character tab reads character upgrade records, and every
    /// other tab falls back to ride records. The two getters below work the same way for stats two
    /// and three.
    /// </summary>
    public int GetStatOneLevel()
    {
        if (SelectionType == SelectionType.Character)
        {
            var upgradeRecord = UpgradeModel.GetUpgradeRecord(currentVisualData.identifier, DataSelectableType.Character, StatIndex.One);
            return upgradeRecord.upgradeLevel;
        }

        var rideUpgradeRecord = UpgradeModel.GetUpgradeRecord(currentVisualData.identifier, DataSelectableType.Ride, StatIndex.One);
        return rideUpgradeRecord.upgradeLevel;
    }

    public int GetStatTwoLevel()
    {
        if (SelectionType == SelectionType.Character)
        {
            var upgradeRecord = UpgradeModel.GetUpgradeRecord(currentVisualData.identifier, DataSelectableType.Character, StatIndex.Two);
            return upgradeRecord.upgradeLevel;
        }

        var rideUpgradeRecord = UpgradeModel.GetUpgradeRecord(currentVisualData.identifier, DataSelectableType.Ride, StatIndex.Two);
        return rideUpgradeRecord.upgradeLevel;
    }

    public int GetStatThreeLevel()
    {
        if (SelectionType == SelectionType.Character)
        {
            var upgradeRecord = UpgradeModel.GetUpgradeRecord(currentVisualData.identifier, DataSelectableType.Character, StatIndex.Three);
            return upgradeRecord.upgradeLevel;
        }

        var rideUpgradeRecord = UpgradeModel.GetUpgradeRecord(currentVisualData.identifier, DataSelectableType.Ride, StatIndex.Three);
        return rideUpgradeRecord.upgradeLevel;
    }

    /// <summary>
    /// The level type is always stored. The preview is reset to the saved skins only when the tab
    /// type actually changes, and this happens before the new type is set.
    /// </summary>
    public void SetSelection(LevelSelectionType selectedLevelType, SelectionType type)
    {
        SelectedLevelType = selectedLevelType;
        if (SelectionType != type)
        {
            ResetPreviewSkinToMainSelectedSkin();
            SelectionType = type;
        }

        shouldShowPanelLeft = !(type == SelectionType.IAPPack);
    }

    /// <summary>
    /// The tab handler maps indexes 0, 1 and 2 to Character, Ride and IAPPack, so this subtraction
    /// picks the matching tab when those enum values are 1, 2 and 3.
    /// </summary>
    public void SwitchSelectionView()
    {
        isTransitioningToOtherTab = false;
        tabBarMenuHandler.Select((int)SelectionType - 1);

        // During the ride-choosing tutorial step, this advances to the next step and locks
        // scrolling. Back unlocks it at ChooseLevel2.
        if (SelectionType == SelectionType.Ride && Tutorial.Step == TutorialSteps.ChooseRide)
        {
            Singleton<Tutorial>.Instance.ShowStep(StepDialogSetupStepId.RideSelection, TutorialSteps.ChooseRide + 1);
            tableView.SetScrolling(false);
        }

        // The tryout button stays hidden until UpdateUserValues or UpdateAdAvailability decides on
        // it for the new selection.
        if (objectTryOutVideoSkin != null)
        {
            objectTryOutVideoSkin.SetActive(false);
        }

        PlayPanelEffects();
        tableView.ReloadTable();
    }

    /// <summary>
    /// Stops an earlier sequence first, so two runs never change the panel flags at the same time.
    /// </summary>
    private void PlayPanelEffects()
    {
        if (playPanelsOutAndInRoutine != null)
        {
            StopCoroutine(playPanelsOutAndInRoutine);
        }

        playPanelsOutAndInRoutine = StartCoroutine(PlayPanelsOutAndInCoroutine());
    }

    /// <summary>
    /// Runs in three phases: out effects for panels that should leave, then a reset of the in
    /// tweens for hidden panels, then in effects for panels that should show. For example, going
    /// from Character to IAPPack with both panels shown plays both outs, waits 0.5 seconds, and
    /// then plays no in effect.
    /// </summary>
    private IEnumerator PlayPanelsOutAndInCoroutine()
    {
        const float transitionWaitTime = 0.5f;

        bool isTransitioningPanels = false;

        if (!shouldShowPanelLeft && isShowingPanelLeft)
        {
            for (int i = 0; i < panelLeftOutEffectGroups.Count; ++i)
            {
                panelLeftOutEffectGroups[i].Play(true);
            }

            isShowingPanelLeft = false;
            isTransitioningPanels = true;
        }

        if (!ShouldShowPanelRight && isShowingPanelRight)
        {
            for (int i = 0; i < panelRightOutEffectGroups.Count; ++i)
            {
                panelRightOutEffectGroups[i].Play(true);
            }

            isShowingPanelRight = false;
            isTransitioningPanels = true;
        }

        // The wait happens only when an out effect actually started, so switching between two tabs
        // that keep both panels skips it.
        if (isTransitioningPanels)
        {
            yield return CoroutineUtil.WaitForSecondsRealtime(transitionWaitTime);
        }

        // A frame passes between resetting the tweens and playing them again.
        yield return null;

        if (!isShowingPanelLeft)
        {
            for (int i = 0; i < panelLeftInEffectGroups.Count; ++i)
            {
                panelLeftInEffectGroups[i].ResetTweensManual();
            }
        }

        if (!isShowingPanelRight)
        {
            for (int i = 0; i < panelRightInEffectGroups.Count; ++i)
            {
                panelRightInEffectGroups[i].ResetTweensManual();
            }
        }

        yield return null;

        if (shouldShowPanelLeft && !isShowingPanelLeft)
        {
            for (int i = 0; i < panelLeftInEffectGroups.Count; ++i)
            {
                panelLeftInEffectGroups[i].Play(true);
            }

            isShowingPanelLeft = true;
        }

        if (ShouldShowPanelRight && !isShowingPanelRight)
        {
            for (int i = 0; i < panelRightInEffectGroups.Count; ++i)
            {
                panelRightInEffectGroups[i].Play(true);
            }

            isShowingPanelRight = true;
        }
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable, so repeated enable and disable
    /// cycles never double a handler. Enabling the object also runs SwitchSelectionView, which
    /// refreshes the whole screen.
    /// </summary>
    private void OnEnable()
    {
        if (externalBackButtonAction == null)
        {
            externalBackButtonAction = OnExternalBackButtonClick;
        }

        tabBarMenuHandler.gameObject.SetActive(true);
        tabBarMenuHandler.onTabBarSelectionChanged += TabBarMenuHandler_onTabBarSelectionChanged;

        Parallax.Active = true;
        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;

        Singleton<GameController>.Instance.onSkinShouldReload += OnSkinShouldReload;
        SwitchSelectionView();

        // The diamond watch-ad button is allowed only when the offerwall is not shown and the
        // remote setting enables it.
        shouldShowWatchAdButton = !TapjoyWrapper.ShouldShowOfferwall && RemoteSettingsUtil.ShouldEnableWatchAdForDiamonds;
        Debug.Log("TJ - shouldShowOfferwallButton = " + TapjoyWrapper.ShouldShowOfferwall);

        DaltavikAds.RegisterRewardedAdCallbacks(OnRewardVideoAvailable, OnRewardVideoNotAvailable);
        Singleton<TapjoyWrapper>.Instance.offerWallAvailable.onValueChangeImmediate += OnOfferWallAvailable;
        // Called once with the current value so the offerwall button is right at once, without
        // waiting for a value change.
        OnOfferWallAvailable(Singleton<TapjoyWrapper>.Instance.offerWallAvailable.value, Singleton<TapjoyWrapper>.Instance.offerWallAvailable.value);
        UnityCallSDK.Instance.CloseBanner();
    }

    /// <summary>
    /// Undoes the OnEnable subscriptions, closes the pack and boost views, and restores the banner
    /// that OnEnable closed.
    /// </summary>
    private void OnDisable()
    {
        if (!isTransitioningToOtherTab)
        {
            tabBarMenuHandler.gameObject.SetActive(false);
        }

        tabBarMenuHandler.onTabBarSelectionChanged -= TabBarMenuHandler_onTabBarSelectionChanged;

        // Clears the back action only if it is still this screen's, so an action set later by
        // another screen stays in place.
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }

        Parallax.Active = false;

        // GameController can already be gone when this runs during teardown, so the removal is
        // guarded.
        if (Singleton<GameController>.Instance != null)
        {
            Singleton<GameController>.Instance.onSkinShouldReload -= OnSkinShouldReload;
        }

        if (iapPackView != null)
        {
            iapPackView.DisableGameObject();
        }

        if (selectionBoostView != null)
        {
            selectionBoostView.DisableGameObject();
        }

        // Normally the preview goes back to the saved skins. A pack preview push sets the flag so
        // the preview survives this one disable.
        if (shouldIgnoreResettingOfSkinOnDisable)
        {
            shouldIgnoreResettingOfSkinOnDisable = false;
        }
        else
        {
            ResetPreviewSkinToMainSelectedSkin();
        }

        DaltavikAds.UnregisterRewardedAdCallbacks(OnRewardVideoAvailable, OnRewardVideoNotAvailable);
        Singleton<TapjoyWrapper>.Instance.offerWallAvailable.onValueChangeImmediate -= OnOfferWallAvailable;
        UnityCallSDK.Instance.ReOpenBanner();
    }

    /// <summary>
    /// Returns the previewed identifier for the current tab. Every other type, including IAPPack
    /// and None, returns currentViewingPackIdentifier.
    /// </summary>
    public string GetCurrentSelectedSkinIdentifier()
    {
        switch (SelectionType)
        {
            case SelectionType.Character:
                return currentViewingCharacterSkinIdentifier;

            case SelectionType.Ride:
                return currentViewingRideSkinIdentifier;

            default:
                return currentViewingPackIdentifier;
        }
    }

    /// <summary>
    /// Returns the saved selection, not the preview. Tabs other than Character and Ride return
    /// null.
    /// </summary>
    public string GetMainSelectedSkinIdentifier()
    {
        switch (SelectionType)
        {
            case SelectionType.Character:
                return PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;

            case SelectionType.Ride:
                return PlayerData.RideSkinSelections.mainSelectedSkin.identifier;

            default:
                return null;
        }
    }

    /// <summary>
    /// Looks up the data sheet entry for the current tab type. Other tabs return null, so callers
    /// must handle null.
    /// </summary>
    public DataSelectable GetDataSelectable(string identifier)
    {
        switch (SelectionType)
        {
            case SelectionType.Character:
                return DataSheet.Characters.GetCharacterByIdentifier(identifier);

            case SelectionType.Ride:
                return DataSheet.Rides.GetRideByIdentifier(identifier);

            default:
                return null;
        }
    }

    /// <summary>
    /// Null means the player has not unlocked the item. DidSelect treats that as locked.
    /// </summary>
    public PlayerSelectableUnlock GetUnlockSelectable(string identifier)
    {
        switch (SelectionType)
        {
            case SelectionType.Character:
                return PlayerData.CharacterUnlocks.GetCharacterById(identifier);

            case SelectionType.Ride:
                return PlayerData.RideUnlocks.GetRideById(identifier);

            default:
                return null;
        }
    }

    /// <summary>
    /// Re-clicks the current cell so the table and panels rebuild, then reloads the preview.
    /// UpdatePreviewSkin is called even when the identifier is empty.
    /// </summary>
    private void OnSkinShouldReload()
    {
        string currentSelectedSkinIdentifier = GetCurrentSelectedSkinIdentifier();

        if (!string.IsNullOrEmpty(currentSelectedSkinIdentifier))
        {
            var selectable = GetDataSelectable(currentSelectedSkinIdentifier);

            if (selectable != null)
            {
                tableView.OnCellClicked(selectable);
            }
        }

        UpdatePreviewSkin(currentSelectedSkinIdentifier);
    }

    /// <summary>
    /// Ignored while the view is not in a navigation stack. Choosing the tab that is already active
    /// changes nothing.
    /// </summary>
    private void TabBarMenuHandler_onTabBarSelectionChanged(int index)
    {
        if (NavigationController == null)
        {
            return;
        }

        switch (index)
        {
            case 0:
                if (SelectionType != SelectionType.Character)
                {
                    isTransitioningToOtherTab = true;
                    SetSelection(SelectedLevelType, SelectionType.Character);
                }
                break;

            case 1:
                if (SelectionType != SelectionType.Ride)
                {
                    isTransitioningToOtherTab = true;
                    SetSelection(SelectedLevelType, SelectionType.Ride);
                }
                break;

            case 2:
                if (SelectionType != SelectionType.IAPPack)
                {
                    isTransitioningToOtherTab = true;
                    SetSelection(SelectedLevelType, SelectionType.IAPPack);
                }
                break;
        }

        if (isTransitioningToOtherTab)
        {
            SwitchSelectionView();
        }
    }

    /// <summary>
    /// Hides every controller icon and fills the watch-video label with the diamond amount of the
    /// selection screen's ad reward. If that reward is missing, the label keeps its old text.
    /// </summary>
    private void UpdateInitialValues()
    {
        for (int i = 0; i < controllerTableIcons.Count; i++)
        {
            controllerTableIcons[i].SetActive(false);
        }

        if (textWatchVideoForReward != null)
        {
            var reward = DataSheet.Rewards.GetById("advertisement_watchvideo_selection");
            if (reward != null)
            {
                textWatchVideoForReward.text = reward.rewardData.diamondAmount.ToString();
            }
        }
    }

    /// <summary>
    /// Returns early with no tab type, no shown item or no navigation controller. The forced flag
    /// is passed through to the recommended displays and the start controller.
    /// </summary>
    private void UpdateUserValues(bool forced = false)
    {
        if (this.gameObject == null) { return; }
        if (SelectionType == SelectionType.None) { return; }
        if (currentVisualData == null) { return; }
        if (NavigationController == null) { return; }

        SetSelectedName();
        UpdateStatsView();

        shouldShowPanelLeft = !(SelectionType == SelectionType.IAPPack);

        // An owned item hides the right panel when it is no longer wanted. The in tweens are reset
        // first so the panel can enter cleanly later. When it stays, it shows the start view and
        // hides every purchase control.
        if (PlayerOwnsSelectable)
        {
            if (!ShouldShowPanelRight && isShowingPanelRight)
            {
                for (int i = 0; i < panelRightInEffectGroups.Count; ++i)
                {
                    panelRightInEffectGroups[i].ResetTweensManual();
                }

                for (int i = 0; i < panelRightOutEffectGroups.Count; ++i)
                {
                    panelRightOutEffectGroups[i].Play(true);
                }

                isShowingPanelRight = false;
            }

            if (ShouldShowPanelRight || isShowingPanelRight)
            {
                if (objectStartView != null)
                {
                    objectStartView.SetActive(true);
                }

                if (objectButtonsView != null)
                {
                    objectButtonsView.SetActive(false);
                }

                if (objectWatchAdsForRideUnlockView != null)
                {
                    objectWatchAdsForRideUnlockView.SetActive(false);
                }

                if (buttonContainerGoldDiamondBuySkin != null)
                {
                    buttonContainerGoldDiamondBuySkin.objectContainer.SetActive(false);
                }

                if (buttonContainerOnlyDiamondBuySkin != null)
                {
                    buttonContainerOnlyDiamondBuySkin.objectContainer.SetActive(false);
                }

                if (objectTryOutVideoSkin != null)
                {
                    objectTryOutVideoSkin.SetActive(false);
                }

                if (buttonContainerIAPBuySkin != null)
                {
                    buttonContainerIAPBuySkin.SetActive(false);
                }

                if (textIAPBuySkin != null)
                {
                    textIAPBuySkin.text = "免费领取";
                }

                if (buttonContainerPackContent != null)
                {
                    buttonContainerPackContent.SetActive(false);
                }
            }
        }
        else
        {
            // An unowned item always brings the right panel in, because the buy options live
            // there.
            if (!isShowingPanelRight)
            {
                for (int i = 0; i < panelRightInEffectGroups.Count; ++i)
                {
                    panelRightInEffectGroups[i].Play(true);
                }

                isShowingPanelRight = true;
            }

            if (isShowingPanelRight)
            {
                if (objectStartView != null)
                {
                    objectStartView.SetActive(false);
                }

                if (objectButtonsView != null)
                {
                    objectButtonsView.SetActive(true);
                }

                if (objectWatchAdsForRideUnlockView != null)
                {
                    objectWatchAdsForRideUnlockView.SetActive(false);
                }

                if (objectTryOutVideoSkin != null)
                {
                    // The tryout button needs a cached available ad and an allowed pack tryout.
                    objectTryOutVideoSkin.SetActive(cachedAdAvailable && ShouldShowPackTryoutButton());
                }

                // Gold is offered only once the player has reached goldUnlockLevel, and -1 means
                // never. For example, a level 5 player with unlock level 3 sees gold and diamond,
                // unlock level 8 shows diamond only, and -1 always shows diamond only.
                bool useGoldAndDiamond = currentVisualData.goldUnlockLevel <= PlayerData.Experience.PlayerLevel
                                        && currentVisualData.goldUnlockLevel != -1;
                // A non-empty IAP id means a store purchase. A pack unlock also needs a pack
                // containing the item whose reward key includes it. The gold-and-diamond,
                // diamond-only, IAP and pack options below end up mutually exclusive.
                bool skinBuyableWithIAP = !string.IsNullOrEmpty(currentVisualData.iap);
                bool skinCanBeUnlockedFromPack = !skinBuyableWithIAP;

                var dataIapPack = new DataIAPPack();
                if (DataSheet.IAPPacks.TryGetPackWithContent(currentVisualData.identifier, out dataIapPack) == false)
                {
                    skinCanBeUnlockedFromPack = false;
                }

                if (dataIapPack != null)
                {
                    var rewardKey = dataIapPack.packRewardKey;
                    skinCanBeUnlockedFromPack = DataSheet.Rewards.RewardIsInRewardKey(rewardKey, currentVisualData.identifier) && !skinBuyableWithIAP;
                }

                if (buttonContainerGoldDiamondBuySkin != null)
                {
                    // For example, an item with no IAP id, no pack and unlock level 3 for a level
                    // 5 player shows only the gold-and-diamond container.
                    buttonContainerGoldDiamondBuySkin.objectContainer.SetActive(skinBuyableWithIAP == false && useGoldAndDiamond && skinCanBeUnlockedFromPack == false);
                }

                if (buttonContainerOnlyDiamondBuySkin != null)
                {
                    buttonContainerOnlyDiamondBuySkin.objectContainer.SetActive(skinBuyableWithIAP == false && useGoldAndDiamond == false && skinCanBeUnlockedFromPack == false);
                }

                // Costs are cast to int, and both containers get both values even though only one
                // is active.
                int diamonds = (int)currentVisualData.diamondCost;
                int gold = (int)currentVisualData.goldCost;

                if (buttonContainerGoldDiamondBuySkin != null)
                {
                    buttonContainerGoldDiamondBuySkin.UpdateCosts(diamonds, gold);
                }

                if (buttonContainerOnlyDiamondBuySkin != null)
                {
                    buttonContainerOnlyDiamondBuySkin.UpdateCosts(diamonds, gold);
                }

                bool showVipBuySkin = PlayerData.ShouldShowVIP;
                if (buttonContainerVIP != null)
                {
                    buttonContainerVIP.SetActive(showVipBuySkin);
                }
                if (buttonContainerIAPBuySkin != null)
                {
                    buttonContainerIAPBuySkin.SetActive(skinBuyableWithIAP);
                }

                if (textIAPBuySkin != null)
                {
                    textIAPBuySkin.text = "免费领取";
                }

                if (buttonContainerPackContent != null)
                {
                    buttonContainerPackContent.SetActive(skinCanBeUnlockedFromPack);
                }

                if (skinBuyableWithIAP)
                {
                }
                else if (skinCanBeUnlockedFromPack)
                {
                    // The pack is looked up again for the banner texts and image. The count label
                    // still uses dataIapPack from the earlier lookup.
                    DataIAPPack pack;
                    DataSheet.IAPPacks.TryGetPackWithContent(currentVisualData.identifier, out pack);
                    if (textPackTitle != null)
                    {
                        textPackTitle.text = TSLocalization.GetTranslation(pack.titleKey);
                    }

                    if (textPackPromotionalText != null)
                    {
                        // The promotional label is hidden when the pack has no promotional key, so
                        // an empty translation is never shown.
                        bool hasPromotionalText = !string.IsNullOrEmpty(pack.promotionalTextKey);
                        textPackPromotionalText.gameObject.SetActive(hasPromotionalText);
                        if (hasPromotionalText)
                        {
                            textPackPromotionalText.text = TSLocalization.GetTranslation(pack.promotionalTextKey);
                        }
                    }

                    if (imageLinkedPack != null)
                    {
                        imageLinkedPack.sprite = PackIcons.GetInstance().GetSpriteBannerByPackId(pack);
                        imageLinkedPack = PackIcons.GetInstance().UpdateMaterialOfImageWithPack(imageLinkedPack, pack);
                    }

                    if (textAmountBannerValue != null)
                    {
                        textAmountBannerValue.text = DataSheet.IAPPacks.GetPackContentCount(dataIapPack.id) + "×";
                    }
                }

                // The unlock description gets the gold unlock level as its format argument and is
                // hidden when that level is -1.
                if (skinCanBeUnlockedFromPack == false && diamondButtonUnlockText != null)
                {
                    const string termTranslation = "menu_charselect_diamondbtn_description_txt";
                    string translation = TSLocalization.GetTranslation(termTranslation);
                    diamondButtonUnlockText.text = string.Format(translation, currentVisualData.goldUnlockLevel.ToString());
                    diamondButtonUnlockText.gameObject.SetActive(currentVisualData.goldUnlockLevel != -1);

                    if (diamondButtonUnlockLevelText != null)
                    {
                        diamondButtonUnlockLevelText.text = currentVisualData.goldUnlockLevel.ToString();
                    }
                }
            }
        }

        // The level label follows the selected level type. Normal shows the selected level's name
        // in capitals, and None and any other unlisted type clear it.
        if (textSelectedLevelName != null)
        {
            switch (SelectedLevelType)
            {
                default:
                    textSelectedLevelName.text = string.Empty;
                    break;

                case LevelSelectionType.Normal:
                    textSelectedLevelName.text = DataSheet.Levels.GetLevelName(PlayerData.selectedLevelIndex);
                    textSelectedLevelName.text = textSelectedLevelName.text.ToUpper();
                    break;

                case LevelSelectionType.Endless:
                    textSelectedLevelName.text = TSLocalization.GetTranslation("menu_multiplayermode_btn");
                    break;

                case LevelSelectionType.DailyChallenge:
                    textSelectedLevelName.text = TSLocalization.GetTranslation("daily_challenge_title");
                    break;

                case LevelSelectionType.UserCreated:
                case LevelSelectionType.UserCreatedNoAd:
                    textSelectedLevelName.text = TSLocalization.GetTranslation("levelselect_levelcreator_btn");
                    break;
                case LevelSelectionType.LevelEditorCreate:
                    textSelectedLevelName.text = TSLocalization.GetTranslation("levelselect_levelcreator_btn");
                    break;
                case LevelSelectionType.LevelEditorEdit:
                    textSelectedLevelName.text = TSLocalization.GetTranslation("levelselect_levelcreator_btn");
                    break;
            }
        }

        // The recommended character and ride displays use the saved main selections, not the
        // previewed skin. The ride display is hidden when the main ride overrides the character
        // icon.
        if (isShowingPanelRight)
        {
            string rideMainSelectedSkinIdentifier = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
            DataRide currentMainRide = DataSheet.Rides.GetRideByIdentifier(rideMainSelectedSkinIdentifier);

            if (selectionCharacterDisplay != null)
            {
                selectionCharacterDisplay.UpdateDisplay(SelectionType.Character, SelectedLevelType, PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier, forced);
            }

            if (selectionRideDisplay != null && currentMainRide != null)
            {
                bool shouldShowRide = string.IsNullOrEmpty(currentMainRide.characterIconOverride);

                if (shouldShowRide)
                {
                    selectionRideDisplay.UpdateDisplay(SelectionType.Ride, SelectedLevelType, PlayerData.RideSkinSelections.mainSelectedSkin.identifier, forced);
                }

                selectionRideDisplay.gameObject.SetActive(shouldShowRide);
            }

            if (selectionStartController != null)
            {
                selectionStartController.UpdateDisplay(SelectedLevelType, forced);
            }
        }
    }

    /// <summary>
    /// Passes whether a Normal level is selected and the cached ad availability along with the
    /// shown item.
    /// </summary>
    private void UpdateStatsView()
    {
        if (recommendedStatBlocksController == null)
        {
            return;
        }

        recommendedStatBlocksController.UpdateValues(currentVisualData, SelectedLevelType == LevelSelectionType.Normal, cachedAdAvailable);
    }

    /// <summary>
    /// With no shown item, a null key is passed to GetTranslation.
    /// </summary>
    private void SetSelectedName()
    {
        if (textSelectedName == null)
        {
            return;
        }

        string translationKey = null;
        if (currentVisualData != null)
        {
            translationKey = currentVisualData.GetTranslationKey();
        }

        textSelectedName.text = TSLocalization.GetTranslation(translationKey);
    }

    /// <summary>
    /// Consecutive selections of the same locked item send one event. Switching to another item and
    /// back sends it again.
    /// </summary>
    private void LogEventSelectedCharacterOrRide(string nameOfCharacterOrRide, bool isCharacter)
    {
        if (lastSelectedLockedName == nameOfCharacterOrRide)
        {
            return;
        }

        if (isCharacter)
        {
            UREvents.TrackSelectedLockedCharacter(nameOfCharacterOrRide);
        }
        else
        {
            UREvents.TrackSelectedLockedRide(nameOfCharacterOrRide);
        }

        lastSelectedLockedName = nameOfCharacterOrRide;
    }

    /// <summary>
    /// Keeps fixed character-and-ride pairs consistent in the preview. A character with a fixed
    /// ride previews that ride, and saves it only if the character is owned. If the previewed ride
    /// requires a fixed character instead, the preview and the saved ride both move to the data
    /// sheet's first ride, whether or not the character is locked. The ride branch mirrors this.
    /// </summary>
    private void HandleFixedRidesOrCharactersForSelectable(DataSelectable selectable, bool isLocked)
    {
        bool selectableIsCharacter = selectable is DataCharacter;
        bool selectableIsRide = selectable is DataRide;
        bool hasFixedRide = false;
        bool hasFixedCharacter = false;

        if (selectableIsCharacter)
        {
            var character = DataSheet.Characters.GetCharacterByIdentifier(selectable.identifier);
            if (character != null)
            {
                string characterFixedRideIdentifier = character.fixedRide;
                bool characterHasFixedRide = !string.IsNullOrEmpty(characterFixedRideIdentifier);
                // Checked against the previewed ride, not the saved one, so the pairing follows
                // what the player is looking at.
                var currentViewingRide = DataSheet.Rides.GetRideByIdentifier(currentViewingRideSkinIdentifier);

                if (currentViewingRide != null)
                {
                    hasFixedCharacter = !string.IsNullOrEmpty(currentViewingRide.fixedCharacter);
                }

                if (characterHasFixedRide)
                {
                    UpdatePreviewSkin(characterFixedRideIdentifier, SelectionType.Ride);

                    if (!isLocked)
                    {
                        PlayerData.RideSkinSelections.SelectSkin(characterFixedRideIdentifier);
                    }
                }
                else if (hasFixedCharacter)
                {
                    var firstRide = DataSheet.Rides.First;
                    string firstRideIdentifier = firstRide.identifier;
                    UpdatePreviewSkin(firstRideIdentifier, SelectionType.Ride);
                    PlayerData.RideSkinSelections.SelectSkin(firstRideIdentifier);
                }
            }
        }
        else if (selectableIsRide)
        {
            var ride = DataSheet.Rides.GetRideByIdentifier(selectable.identifier);
            if (ride != null)
            {
                string rideFixedCharacterIdentifier = ride.fixedCharacter;
                bool rideHasFixedCharacter = !string.IsNullOrEmpty(rideFixedCharacterIdentifier);
                var currentViewingCharacter = DataSheet.Characters.GetCharacterByIdentifier(currentViewingCharacterSkinIdentifier);

                if (currentViewingCharacter != null)
                {
                    hasFixedRide = !string.IsNullOrEmpty(currentViewingCharacter.fixedRide);
                }

                if (rideHasFixedCharacter)
                {
                    UpdatePreviewSkin(rideFixedCharacterIdentifier, SelectionType.Character);

                    if (!isLocked)
                    {
                        PlayerData.CharacterSkinSelections.SelectSkin(rideFixedCharacterIdentifier);
                    }
                }
                else if (hasFixedRide)
                {
                    var currentCharacter = DataSheet.Characters.First;
                    string currentCharacterIdentifier = currentCharacter.identifier;
                    UpdatePreviewSkin(currentCharacterIdentifier, SelectionType.Character);
                    PlayerData.CharacterSkinSelections.SelectSkin(currentCharacterIdentifier);
                }
            }
        }
    }

    /// <summary>
    /// Handles a table cell choice. Locked means no unlock record. A locked pack cell opens the
    /// starter pack contents or the pack view and stops there. A VIP cell only opens the
    /// subscription popup. Any other item becomes the shown item.
    /// </summary>
    public void DidSelect(DataSelectable selectable, bool hasClickedCell = false)
    {
        if (selectable == null)
        {
            return;
        }

        bool selectableIsCharacter = selectable is DataCharacter;
        bool selectableIsRide = selectable is DataRide;
        bool selectableIsPack = selectable is DataSelectablePack;
        bool selectableIsVIP = selectable is DataSelectableVIP;
        bool selectableIsPartOfPack = DataSheet.IAPPacks.IsPartOfPack(selectable.identifier);
        var unlockSelectable = GetUnlockSelectable(selectable.identifier);
        bool selectableIsLocked = unlockSelectable == null;
        // True only for locked items that are a pack or part of one. Only the pack branch below
        // reads it.
        bool shouldTryOutSkinFromUnlockableInPack = (selectableIsPartOfPack || selectableIsPack) && selectableIsLocked;

        if (selectableIsLocked && !selectableIsPack)
        {
            LogEventSelectedCharacterOrRide(selectable.name, selectableIsCharacter);
        }

        if (selectableIsPack)
        {
            if (shouldTryOutSkinFromUnlockableInPack)
            {
                var pack = (DataSelectablePack)selectable;

                if (pack.cellPackIndex == PlayerData.Packs.StarterPackIndex())
                {
                    NavigationController.PushViewController(ViewControllerReferencer.PackContentsViewController, true);
                    return;
                }

                ShowPackView(pack.cellPackIndex, selectable.identifier);
                return;
            }
        }

        if (selectableIsVIP)
        {
            bool showVIP = PlayerData.ShouldShowVIP;
            if (showVIP)
            {
                PopupUtil.Show("PopupVIPSubscription");
            }
            return;
        }

        // In the tutorial step after choosing a ride, picking this specific ride moves on to the
        // first level-choosing step.
        if (Tutorial.Step == TutorialSteps.ChooseRide + 1 && selectable.identifier == "RI_SwimmingTube_Skin02")
        {
            Singleton<Tutorial>.Instance.HideStep(StepDialogSetupStepId.RideSelection);
            Singleton<Tutorial>.Instance.ShowStep(StepDialogSetupStepId.ChooseLevel1, TutorialSteps.ChooseRide + 2);
        }

        // These are set before the pairing and preview steps, because UpdateUserValues reads them
        // at the end.
        currentVisualData = selectable;
        currentPlayerSelectableUnlock = unlockSelectable;
        HandleFixedRidesOrCharactersForSelectable(selectable, selectableIsLocked);
        // The pairing above may load the other type's preview. Loading this item last leaves
        // currentViewingSkinIdentifier on it, which SaveSkinSelection compares against.
        UpdatePreviewSkin(selectable.identifier);

        if (!selectableIsLocked)
        {
            SaveSkinSelection();
        }

        UpdateUserValues(false);
    }

    /// <summary>
    /// NEON and Christmas ride shading switch the menu background to the world-two look, and every
    /// other shading uses the normal one. Nothing happens without the camera.
    /// </summary>
    private void UpdateBackgroundBasedOnShadingType(ShadingType shadingType)
    {
        if (MainMenuBackgroundCamera != null)
        {
            if (shadingType == ShadingType.NEON || shadingType == ShadingType.Christmas)
            {
                MainMenuBackgroundCamera.FadeToWorld2Background();
            }
            else
            {
                MainMenuBackgroundCamera.FadeToNormalBackground();
            }
        }
    }

    /// <summary>
    /// Writes the selection and saves player data only when the previewed skin differs from the
    /// saved one. For example, re-selecting the current main ride just refreshes the table icon.
    /// Tabs other than Character and Ride save nothing.
    /// </summary>
    private void SaveSkinSelection(bool updateSelectedIcon = true)
    {
        bool shouldSaveToPlayerPrefs = false;

        switch (SelectionType)
        {
            case SelectionType.Character:
                shouldSaveToPlayerPrefs = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier != (ObscuredString)currentViewingSkinIdentifier;
                if (shouldSaveToPlayerPrefs)
                {
                    PlayerData.CharacterSkinSelections.SelectSkin(currentViewingSkinIdentifier);
                }
                break;

            case SelectionType.Ride:
                shouldSaveToPlayerPrefs = PlayerData.RideSkinSelections.mainSelectedSkin.identifier != (ObscuredString)currentViewingSkinIdentifier;
                if (shouldSaveToPlayerPrefs)
                {
                    PlayerData.RideSkinSelections.SelectSkin(currentViewingSkinIdentifier);
                }
                break;
        }

        tableView.UpdateSelectedIcon();

        if (shouldSaveToPlayerPrefs)
        {
            Singleton<GameController>.Instance.SavePlayerData();
        }
    }

    /// <summary>
    /// Re-applies the saved character and ride and reloads their previews. When either has a fixed
    /// partner, the pairing rules run first so the partner is previewed too. Both saved identifiers
    /// must resolve in the data sheet, because their fixed fields are read directly.
    /// </summary>
    public void ResetPreviewSkinToMainSelectedSkin()
    {
        string cachedCharacterSkin = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        string cachedRideSkin = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;

        PlayerData.CharacterSkinSelections.SelectSkin(cachedCharacterSkin);
        PlayerData.RideSkinSelections.SelectSkin(cachedRideSkin);

        var characterMainSkin = DataSheet.Characters.GetCharacterByIdentifier(cachedCharacterSkin);
        var rideMainSkin = DataSheet.Rides.GetRideByIdentifier(cachedRideSkin);

        bool shouldShowPreview = !string.IsNullOrEmpty(characterMainSkin.fixedRide) || !string.IsNullOrEmpty(rideMainSkin.fixedCharacter);

        if (shouldShowPreview)
        {
            if (!string.IsNullOrEmpty(characterMainSkin.fixedRide))
            {
                HandleFixedRidesOrCharactersForSelectable(characterMainSkin, false);
                UpdatePreviewSkin(cachedCharacterSkin, SelectionType.Character);
            }

            if (!string.IsNullOrEmpty(rideMainSkin.fixedCharacter))
            {
                HandleFixedRidesOrCharactersForSelectable(rideMainSkin, false);
                UpdatePreviewSkin(cachedRideSkin, SelectionType.Ride);
            }
        }
        else
        {
            UpdatePreviewSkin(cachedCharacterSkin, SelectionType.Character);
            UpdatePreviewSkin(cachedRideSkin, SelectionType.Ride);
        }
    }

    /// <summary>
    /// With no type given, it loads for the current tab. The first load uses Load, and later ones
    /// unload the previous path before loading. For example, previewing X and then Y on the
    /// Character tab unloads Player/Characters/X and loads Player/Characters/Y.
    /// </summary>
    private void UpdatePreviewSkin(string identifier, SelectionType type = SelectionType.None)
    {
        if (Singleton<ResourceLoader>.Instance == null)
        {
            return;
        }

        SelectionType selectionType = type;
        if (type == SelectionType.None)
        {
            selectionType = SelectionType;
        }

        switch (selectionType)
        {
            case SelectionType.Character:
                if (string.IsNullOrEmpty(currentViewingSkinIdentifier))
                {
                    Singleton<ResourceLoader>.Instance.Load("Player/Characters/" + identifier, OnCharacterLoaded);
                }
                else
                {
                    Singleton<ResourceLoader>.Instance.UnloadAndLoad("Player/Characters/" + currentViewingSkinIdentifier, "Player/Characters/" + identifier, OnCharacterLoaded);
                }

                currentViewingCharacterSkinIdentifier = identifier;
                break;
            case SelectionType.Ride:
                if (string.IsNullOrEmpty(currentViewingSkinIdentifier))
                {
                    // The lambda captures the requested identifier, so the ride callback gets the
                    // id that was asked for even if another preview starts before the load
                    // finishes.
                    Singleton<ResourceLoader>.Instance.Load("Player/Rides/" + identifier, (UnityEngine.Object loadedObj) => OnRideLoaded(loadedObj, identifier));
                }
                else
                {
                    Singleton<ResourceLoader>.Instance.UnloadAndLoad("Player/Rides/" + currentViewingSkinIdentifier, "Player/Rides/" + identifier, (UnityEngine.Object loadedObj) => OnRideLoaded(loadedObj, identifier));
                }

                currentViewingRideSkinIdentifier = identifier;

                var shadingType = DataSheet.Rides.GetOverrideMaterialForIdentfier(identifier);
                UpdateBackgroundBasedOnShadingType(shadingType);
                break;
        }

        // Also set for types with no case here, so later unloads use this identifier as the
        // previous path.
        currentViewingSkinIdentifier = identifier;
    }

    /// <summary>
    /// Does nothing when no player object exists to receive the loaded character.
    /// </summary>
    private void OnCharacterLoaded(UnityEngine.Object charData)
    {
        var player = Player.PlayerReference;

        if (player != null)
        {
            player.InitializeCharacter(charData as CharacterScriptable);
        }
    }

    private void OnRideLoaded(UnityEngine.Object ridePrefab, string rideIdentifier = null)
    {
        var player = Player.PlayerReference;

        if (player != null)
        {
            player.Init(ridePrefab as GameObject, rideIdentifier);
        }
    }

    /// <summary>
    /// Does nothing without the popup or while the tutorial runs. An empty ride id starts the level
    /// directly. Accepting marks a forced offer as used for today and starts the tryout, and
    /// declining hides the popup and starts the level.
    /// </summary>
    public void ShowTryOutRecommendedRide(string rideIdentifier, bool showForcedRecommendedRide)
    {
        if (tryOutRecommandedRideOrCharacterPopup == null)
        {
            return;
        }

        if (Tutorial.IsActive)
        {
            return;
        }

        if (!string.IsNullOrEmpty(rideIdentifier))
        {
            tryOutRecommandedRideOrCharacterPopup.ShowRide(rideIdentifier, showForcedRecommendedRide, () =>
            {
                if (showForcedRecommendedRide)
                {
                    PlayerData.HasUsedForcedTryoutToday = true;
                }

                OnStartTryoutRecommendedRide();
            }, () =>
            {
                tryOutRecommandedRideOrCharacterPopup.Hide();
                selectionStartController.OnStartLevelButtonClicked(true);
            });
        }
        else
        {
            selectionStartController.OnStartLevelButtonClicked(true);
        }
    }

    /// <summary>
    /// The ride comes from the selected level's recommended ride, not from the identifier shown in
    /// the popup.
    /// </summary>
    private void OnStartTryoutRecommendedRide()
    {
        var levelIdentifier = DataSheet.Levels.GetRecommendedRideById(PlayerData.selectedLevelIndex);
        Debug.LogFormat("SeletionViewController::OnStartTryoutRecommendedRide: Starting race with recommendedRide: {0}", levelIdentifier);
        StartTryoutWithRecommendedRide(levelIdentifier);
    }

    /// <summary>
    /// Registers the tryout against the saved main ride. If TryOutIdentifier refuses, nothing is
    /// selected and no level starts.
    /// </summary>
    private void StartTryoutWithRecommendedRide(string rideIdentifier)
    {
        string selectedCharacterSkinIdentifier = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        bool wasAbleToTryOut = PlayerData.TryOuts.TryOutIdentifier(selectedCharacterSkinIdentifier, rideIdentifier);

        if (wasAbleToTryOut == false)
        {
            return;
        }

        var ride = DataSheet.Rides.GetRideByIdentifier(rideIdentifier);
        PlayerData.RideSkinSelections.SelectSkin(ride.identifier);
        UREvents.TrackTryoutRide(ride.name, "Recommended Popup");
        Singleton<GameController>.Instance.SavePlayerData();
        selectionStartController.OnStartLevelButtonClicked(true);
    }

    /// <summary>
    /// Mirrors the ride version. The caller supplies the currently selected character that the
    /// tryout replaces.
    /// </summary>
    public void ShowTryOutRecommendedCharacter(string characterIdentifier, string currentlySelectedCharacterIdentifier, bool showForcedRecommendedCharacter)
    {
        if (tryOutRecommandedRideOrCharacterPopup == null)
        {
            return;
        }

        if (Tutorial.IsActive)
        {
            return;
        }

        if (!string.IsNullOrEmpty(characterIdentifier))
        {
            tryOutRecommandedRideOrCharacterPopup.ShowCharacter(characterIdentifier, showForcedRecommendedCharacter, () =>
            {
                if (showForcedRecommendedCharacter)
                {
                    PlayerData.HasUsedForcedTryoutToday = true;
                }

                OnStartTryoutRecommendedCharacter(currentlySelectedCharacterIdentifier, characterIdentifier);
            }, () =>
            {
                tryOutRecommandedRideOrCharacterPopup.Hide();
                selectionStartController.OnStartLevelButtonClicked(true);
            });
        }
        else
        {
            selectionStartController.OnStartLevelButtonClicked(true);
        }
    }

    /// <summary>
    /// On success it selects the recommended character, tracks the tryout, saves player data and
    /// starts the level.
    /// </summary>
    private void OnStartTryoutRecommendedCharacter(string selectedCharacterIdentifier, string recommendedCharacterIdentifier)
    {
        bool wasAbleToTryOut = PlayerData.TryOuts.TryOutIdentifier(selectedCharacterIdentifier, recommendedCharacterIdentifier);

        if (wasAbleToTryOut == false)
        {
            return;
        }

        var character = DataSheet.Characters.GetCharacterByIdentifier(recommendedCharacterIdentifier);
        PlayerData.CharacterSkinSelections.SelectSkin(character.identifier);
        UREvents.TrackTryoutCharacter(character.name, "Recommended Popup");
        Singleton<GameController>.Instance.SavePlayerData();
        selectionStartController.OnStartLevelButtonClicked(true);
    }

    /// <summary>
    /// A pack with animated preview pushes the preview screen and keeps the current preview skin
    /// through this view's disable. Otherwise only the starter pack opens its contents screen. An
    /// unknown id logs an error and does nothing.
    /// </summary>
    private void OnClickedPackPreviewButton(int packId, string selectedIdentifier, string location)
    {
        var pack = DataSheet.IAPPacks.GetById(packId);
        Debug.Log("my专属log----packId:" + packId + "---" + selectedIdentifier + "---" + location);
        if (pack == null)
        {
            Debug.LogError("No pack was found with the pack id " + packId);
            return;
        }

        if (pack.showAnimatedPreview)
        {
            tableView.PlayOutEffect();

            if (packPreviewView != null)
            {
                shouldIgnoreResettingOfSkinOnDisable = true;
                packPreviewView.SetData(pack, location, selectedIdentifier);
                NavigationController.PushViewController(packPreviewView, true);
            }
        }
        else if (pack.id == PlayerData.Packs.StarterPackIndex())
        {
            NavigationController.PushViewController(ViewControllerReferencer.PackContentsViewController, true);
        }
    }

    /// <summary>
    /// Blocked during two tutorial steps. When the pack view is not already open, both visible
    /// panels play their out effects so the pack view has the screen.
    /// </summary>
    public void ShowPackView(int cellPackIndex, string selectedIdentifier)
    {
        if (Tutorial.Step == TutorialSteps.ChooseRide1 || Tutorial.Step == TutorialSteps.OffersChooseCharacter)
        {
            return;
        }

        if (iapPackView.IsShowing == false)
        {
            if (isShowingPanelLeft)
            {
                for (int i = 0; i < panelLeftOutEffectGroups.Count; ++i)
                {
                    panelLeftOutEffectGroups[i].ResetTweensManual();
                }

                for (int i = 0; i < panelLeftOutEffectGroups.Count; ++i)
                {
                    panelLeftOutEffectGroups[i].Play(true);
                }

                isShowingPanelLeft = false;
            }

            if (isShowingPanelRight)
            {
                for (int i = 0; i < panelRightOutEffectGroups.Count; ++i)
                {
                    panelRightOutEffectGroups[i].ResetTweensManual();
                }

                for (int i = 0; i < panelRightOutEffectGroups.Count; ++i)
                {
                    panelRightOutEffectGroups[i].Play(true);
                }

                isShowingPanelRight = false;
            }
        }

        var pack = DataSheet.IAPPacks.GetById(cellPackIndex);
        // Defaults to the preview button when the pack id is not found.
        bool showPreviewButton = true;

        if (pack != null)
        {
            showPreviewButton = pack.showAnimatedPreview;
        }

        PackHighlightEffect.SetHighlightEffect(false);

        string location = string.Empty;

        if (SelectionType == SelectionType.Character)
        {
            location = "Character Selection";
        }
        else if (SelectionType == SelectionType.Ride)
        {
            location = "Ride Selection";
        }
        else if (SelectionType == SelectionType.IAPPack)
        {
            location = "Pack Selection";
        }

        // Closing either variant calls OnPackViewCloseRequest. A completed purchase in the
        // purchase variant runs SwitchSelectionView to rebuild the screen.
        if (showPreviewButton)
        {
            iapPackView.ShowPreviewButton(cellPackIndex, location, selectedIdentifier, () =>
            {
                OnClickedPackPreviewButton(cellPackIndex, selectedIdentifier, location);
            }, OnPackViewCloseRequest);
        }
        else
        {
            iapPackView.ShowPurchaseButton(cellPackIndex, location, selectedIdentifier, SwitchSelectionView,
                OnPackViewCloseRequest);
        }
    }

    /// <summary>
    /// Brings the panels back through the normal sequence and turns the pack highlight on again,
    /// undoing ShowPackView.
    /// </summary>
    private void OnPackViewCloseRequest()
    {
        PlayPanelEffects();
        PackHighlightEffect.SetHighlightEffect(true);
    }

    /// <summary>
    /// Resets the in tweens and waits a frame. With showPanels it plays the in effects the should
    /// flags allow; otherwise it plays the out effects for panels on screen.
    /// </summary>
    private IEnumerator ResetLeftRightPanels(bool showPanels)
    {
        for (int i = 0; i < panelLeftInEffectGroups.Count; ++i)
        {
            panelLeftInEffectGroups[i].ResetTweensManual();
        }

        for (int i = 0; i < panelRightInEffectGroups.Count; ++i)
        {
            panelRightInEffectGroups[i].ResetTweensManual();
        }

        yield return null;

        if (showPanels)
        {
            if (shouldShowPanelLeft)
            {
                for (int i = 0; i < panelLeftInEffectGroups.Count; ++i)
                {
                    panelLeftInEffectGroups[i].Play(true);
                }

                isShowingPanelLeft = true;
            }

            if (ShouldShowPanelRight)
            {
                for (int i = 0; i < panelRightInEffectGroups.Count; ++i)
                {
                    panelRightInEffectGroups[i].Play(true);
                }

                isShowingPanelRight = true;
            }
        }
        else
        {
            if (isShowingPanelLeft)
            {
                for (int i = 0; i < panelLeftOutEffectGroups.Count; ++i)
                {
                    panelLeftOutEffectGroups[i].ResetTweensManual();
                }

                for (int i = 0; i < panelLeftOutEffectGroups.Count; ++i)
                {
                    panelLeftOutEffectGroups[i].Play(true);
                }

                isShowingPanelLeft = false;
            }

            if (isShowingPanelRight)
            {
                for (int i = 0; i < panelRightOutEffectGroups.Count; ++i)
                {
                    panelRightOutEffectGroups[i].ResetTweensManual();
                }

                for (int i = 0; i < panelRightOutEffectGroups.Count; ++i)
                {
                    panelRightOutEffectGroups[i].Play(true);
                }

                isShowingPanelRight = false;
            }
        }
    }

    /// <summary>
    /// The close handler subscribed here is removed in HideBoostView, so each show adds one
    /// subscription and each hide takes it away. The pack highlight is off while the boost view is
    /// open.
    /// </summary>
    public void ShowBoostView(int statNumber)
    {
        if (Tutorial.Step == TutorialSteps.BoostUpgradeDialogue)
        {
            Singleton<Tutorial>.Instance.HideStep(StepDialogSetupStepId.BoostUpgradeDialogue);
        }

        PackHighlightEffect.SetHighlightEffect(false);

        selectionBoostView.OnBoostViewCloseRequest += OnBoostViewCloseRequest;
        selectionBoostView.Show(currentVisualData, currentPlayerSelectableUnlock, statNumber, OnStatUpgraded, OnShowBuyGoldPopup);
    }

    /// <summary>
    /// Forced refresh so the displays redraw with the new level, then the max-stat achievement
    /// check.
    /// </summary>
    private void OnStatUpgraded()
    {
        UpdateUserValues(true);
        CheckStatUpgradeAchievement();
    }

    private void OnBoostViewCloseRequest()
    {
        HideBoostView();
    }

    public void HideBoostView()
    {
        PackHighlightEffect.SetHighlightEffect(true);
        selectionBoostView.Hide();
        selectionBoostView.OnBoostViewCloseRequest -= OnBoostViewCloseRequest;
    }

    /// <summary>
    /// Completes the tab's max-out achievement only when the three stat levels sum to exactly 30,
    /// for example 10 + 10 + 10. A total of 29 or 31 does nothing.
    /// </summary>
    private void CheckStatUpgradeAchievement()
    {
        int stat1Level = GetStatOneLevel();
        int stat2Level = GetStatTwoLevel();
        int stat3Level = GetStatThreeLevel();

        int statTotal = stat1Level + stat2Level + stat3Level;

        if (statTotal == 30)
        {
            if (SelectionType == SelectionType.Ride)
            {
                Singleton<SocialAchievements>.Instance.SetAchievementProgress(AchievementIdentifier.MaxOutARide, 100);
            }
            if (SelectionType == SelectionType.Character)
            {
                Singleton<SocialAchievements>.Instance.SetAchievementProgress(AchievementIdentifier.MaxOutACharacter, 100);
            }
        }
    }

    /// <summary>
    /// Ignored during navigation transitions or without a store. It clears the tryout-popup block
    /// before pushing the store on its gold tab.
    /// </summary>
    private void OnGoToStoreGold()
    {
        if (NavigationController == null || NavigationController.IsInTransition || storeViewController == null)
        {
            return;
        }

        ignoreButtonsTryOut = false;

        storeViewController.SetAutoNavigateTo((int)StoreTabType.Gold);
        NavigationController.PushViewController(storeViewController);
    }

    /// <summary>
    /// If the player also lacks diamonds, the gold popup goes on to the diamond popup.
    /// </summary>
    private void OnShowBuyGoldPopup(int goldItemCost)
    {
        instantBuyCurrencyPopupView.ShowBuyGoldPopup(goldItemCost, false, OnShowBuyDiamondPopup);
    }

    /// <summary>
    /// Shows the store item keyed to the limited diamond offer, with the current tab's reason
    /// string.
    /// </summary>
    private void OnShowBuyDiamondPopup(int diamondItemCost)
    {
        string iap = DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey("limited_offer_diamonds");
        DataStoreItem item = DataSheet.StoreItems.GetStoreItemByIAP(iap);
        bool showSpecificLimitedOffer = storeIAPPopupView != null && item != null &&
                                        diamondItemCost < item.value && PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds");

        storeIAPPopupView.ShowPurchaseButton(iap, GetReasonString(), null);
    }

    private void OnGoToStoreDiamonds()
    {
        if (NavigationController == null || NavigationController.IsInTransition || storeViewController == null)
        {
            return;
        }

        ignoreButtonsTryOut = false;

        storeViewController.SetAutoNavigateTo((int)StoreTabType.Diamonds);
        NavigationController.PushViewController(storeViewController);
    }

    /// <summary>
    /// Buys the shown item through its own IAP id.
    /// </summary>
    public void OnIAPPurchaseButtonClick()
    {
        PurchasePack(currentVisualData.iap);
    }

    /// <summary>
    /// Each known IAP id maps to an index from 0 to 6, and each index calls its own SDK method. The
    /// store purchase starts only when that SDK call invokes its callback. A null or unknown id
    /// does nothing.
    /// </summary>
    private void PurchasePack(string iap)
    {

        Debug.LogError("iap:----------->" + iap);


        if (iap != null)
        {
            Dictionary<string, int> purchasekey = new Dictionary<string, int>();

            purchasekey["com.thrillrush.superhero"] = 0;
            purchasekey["com.thrillrush.robot"] = 1;
            purchasekey["com.thrillrush.unicorn"] = 2;
            purchasekey["com.thrillrush.neonpack"] = 3;
            purchasekey["com.thrillrush.pink"] = 4;
            purchasekey["com.thrillrush.usapack"] = 5;
            purchasekey["com.thrillrush.lights"] = 6;

            int i;
            if (purchasekey.TryGetValue(iap, out i))
            {
                {
                    switch (i)
                    {
                        case 0:
                            UnityCallSDK.Instance.BuySuperHeroPack(() =>
                            {
                                UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                            });
                            break;

                        case 1:
                            UnityCallSDK.Instance.MechanicalPack(() =>
                            {
                                UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                            });
                            break;

                        case 2:
                            UnityCallSDK.Instance.BuyUnicornPack(() =>
                            {
                                UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                            });
                            break;

                        case 3:
                            UnityCallSDK.Instance.BuyNeonPack(() =>
                            {
                                UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                            });
                            break;

                        case 4:
                            UnityCallSDK.Instance.BuyPinkPack(() =>
                            {
                                UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                            });
                            break;

                        case 5:
                            UnityCallSDK.Instance.USAPack(() =>
                            {
                                UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                            });
                            break;
                        case 6:
                            UnityCallSDK.Instance.BuyLigntPack(() =>
                            {
                                UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                            });
                            break;

                    }
                }
            }
        }
    }

    /// <summary>
    /// Always hides the purchasing overlay. On success it grants the item as an IAP pack reward,
    /// re-reads its data, makes it the previewed skin so SaveSkinSelection selects it, and rebuilds
    /// the view. Failures show an error popup.
    /// </summary>
    private void OnIAPPurchaseCallback(TransactionResult transactionResult)
    {
        objectPurchasingOverlay.SetActive(false);
        if (transactionResult == TransactionResult.Succesfull)
        {
            DataReward reward = new DataReward
            {
                otherPrizes = currentVisualData.identifier
            };

            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAPPack, reward, "Ride Selection");
            UREvents.TrackIAPPurchase(currentVisualData.identifier, GetReasonString(), "Character Selection");

            Debug.Log("my专属log-------currentVisualData.identifier:---" + currentVisualData.identifier + "-------GetReasonString:---" + GetReasonString());
            currentVisualData = GetDataSelectable(currentVisualData.identifier);
            currentViewingSkinIdentifier = currentVisualData.identifier;
            SaveSkinSelection();
            SwitchSelectionView();
        }
        else
        {
            UnityIAP.ShowErrorPopupForMessage(transactionResult);
        }
    }

    /// <summary>
    /// IAPPack maps to Pack Selection, and None or any other type falls back to Character
    /// Selection.
    /// </summary>
    private string GetReasonString()
    {
        switch (SelectionType)
        {
            case SelectionType.Character:
                return "Character Selection";

            case SelectionType.Ride:
                return "Ride Selection";

            case SelectionType.IAPPack:
                return "Pack Selection";

            default:
                return "Character Selection";
        }
    }

    public void OnWatchVideoButtonClick()
    {
        UREvents.TrackClickedMainMenuButton("Watch Video");
        UREvents.TrackShowVideoAdEvent("Diamonds Button ( Selection Screen )");
        DaltavikAds.ShowRewardedAd(OnWatchedVideoAd);
    }

    /// <summary>
    /// A successful ad grants the reward with a reason for the current tab. Any type other than
    /// Character or Ride counts as Pack Selection. The panels refresh either way.
    /// </summary>
    private void OnWatchedVideoAd(bool success)
    {
        if (success)
        {
            string reasonString = string.Empty;
            if (SelectionType == SelectionType.Character)
            {
                reasonString = "Character Selection";
            }
            else if (SelectionType == SelectionType.Ride)
            {
                reasonString = "Ride Selection";
            }
            else
            {
                reasonString = "Pack Selection";
            }
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.RewardDoubler, reasonString, "ad_watchToEarn_Selection");
        }
        UpdateUserValues(false);
    }

    /// <summary>
    /// The global reward-ad switch overrides the reported value. The watch-video button also needs
    /// shouldShowWatchAdButton, and the tryout button needs the pack tryout rules.
    /// </summary>
    private void UpdateAdAvailability(bool available)
    {
        Debug.Log("UpdateAdAvailability called. shouldShowWatchAdButton = " + shouldShowWatchAdButton);
        if (!GameController.ShouldShowRewardAds)
        {
            available = false;
        }

        if (objectWatchVideoForReward != null)
        {
            objectWatchVideoForReward.SetActive(shouldShowWatchAdButton && available);
        }

        if (objectTryOutVideoSkin != null)
        {
            objectTryOutVideoSkin.SetActive(available && ShouldShowPackTryoutButton());
        }

        UpdateStatsView();
    }

    /// <summary>
    /// Requires an unowned item whose previewed ride is in a pack that has not been tried from that
    /// ride, and a level type other than Normal. It checks the ride identifier even on the
    /// Character tab.
    /// </summary>
    private bool ShouldShowPackTryoutButton()
    {
        if (PlayerOwnsSelectable)
        {
            return false;
        }

        var pack = new DataIAPPack();
        if (DataSheet.IAPPacks.TryGetPackWithContent(currentViewingRideSkinIdentifier, out pack) == false)
        {
            return false;
        }

        bool didTryOutPack = PlayerData.TryOuts.DidTryOutPackFromRideId(currentViewingRideSkinIdentifier);

        return SelectedLevelType != LevelSelectionType.Normal &&
               didTryOutPack == false;
    }

    /// <summary>
    /// Caches the state before updating, so later UpdateUserValues calls see the same availability.
    /// </summary>
    private void OnRewardVideoAvailable()
    {
        cachedAdAvailable = true;
        UpdateAdAvailability(true);
    }

    private void OnRewardVideoNotAvailable()
    {
        cachedAdAvailable = false;
        UpdateAdAvailability(false);
    }

    /// <summary>
    /// Runs only while this is the top view. An unlocked tryout skin just clears the record. A
    /// locked ride inside a pack clears the record, saves, and opens that pack's contents. Any
    /// other locked tryout shows the offer popup. It returns true whenever a locked tryout skin was
    /// found, even without a popup.
    /// </summary>
    private bool TryShowTryoutPurchaseView()
    {
        if (NavigationController == null || NavigationController.TopViewController != this)
        {
            return false;
        }

        string skinIdentifier = PlayerData.TryOuts.LatestTryingOutIdentifier;
        if (string.IsNullOrEmpty(skinIdentifier))
        {
            return false;
        }

        // An identifier that is neither a character nor a ride stays "not unlocked" and so reaches
        // the offer popup.
        bool selectableIsUnlocked = false;

        if (IdentifierUtil.IsCharacterId(skinIdentifier))
        {
            selectableIsUnlocked = PlayerData.CharacterUnlocks.HasUnlocked(skinIdentifier);
        }
        else if (IdentifierUtil.IsRideId(skinIdentifier))
        {
            selectableIsUnlocked = PlayerData.RideUnlocks.HasUnlocked(skinIdentifier);
        }

        if (selectableIsUnlocked)
        {
            PlayerData.TryOuts.LatestTryingOutIdentifier = null;
            return false;
        }

        bool shownTryOutPackPopup = false;
        if (IdentifierUtil.IsRideId(skinIdentifier))
        {
            var ride = DataSheet.Rides.GetRideByIdentifier(skinIdentifier);

            var pack = new DataIAPPack();
            if (DataSheet.IAPPacks.TryGetPackWithContent(skinIdentifier, out pack))
            {
                PlayerData.TryOuts.LatestTryingOutIdentifier = null;
                Singleton<GameController>.Instance.SavePlayerData();

                DataIAPPack selectedPack = DataSheet.IAPPacks.GetById(pack.id);
                ViewControllerReferencer.PackContentsViewController.pack.value = selectedPack;
                NavigationController.PushViewController(ViewControllerReferencer.PackContentsViewController, true);
                shownTryOutPackPopup = true;
            }
        }

        if (!shownTryOutPackPopup && tryOutOfferPopup != null)
        {
            tryOutOfferPopup.Show(OnTryoutPurchaseSuccess, OnShowBuyDiamondPopup);
        }

        return true;
    }

    /// <summary>
    /// Keeps ignoreButtonsTryOut equal to the popup's visibility, so Back is blocked for as long as
    /// the popup shows.
    /// </summary>
    private void Update()
    {
        if (tryOutOfferPopup == null)
        {
            return;
        }

        if (ignoreButtonsTryOut && !tryOutOfferPopup.IsShowing)
        {
            ignoreButtonsTryOut = false;
        }

        if (!ignoreButtonsTryOut && tryOutOfferPopup.IsShowing)
        {
            ignoreButtonsTryOut = true;
        }
    }

    /// <summary>
    /// Rebuilds the view and re-clicks the saved main ride.
    /// </summary>
    private void OnPackTryoutPurchaseSuccess()
    {
        DataRide currentRide = DataSheet.Rides.GetRideByIdentifier(PlayerData.RideSkinSelections.mainSelectedSkin.identifier);
        SwitchSelectionView();
        tableView.OnCellClicked(currentRide);
    }

    /// <summary>
    /// Sets SelectionType directly, which skips the preview reset and left-panel update done by
    /// SetSelection. It then rebuilds the view and re-clicks the saved main skin of the new skin's
    /// type.
    /// </summary>
    private void OnTryoutPurchaseSuccess(string newSkinIdentifier)
    {
        bool newSkinIdentifierIsRide = IdentifierUtil.IsRideId(newSkinIdentifier);

        DataRide currentRide = DataSheet.Rides.GetRideByIdentifier(PlayerData.RideSkinSelections.mainSelectedSkin.identifier);
        DataCharacter currentCharacter = DataSheet.Characters.GetCharacterByIdentifier(PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier);

        if (newSkinIdentifierIsRide)
        {
            SelectionType = SelectionType.Ride;
        }
        else
        {
            SelectionType = SelectionType.Character;
        }

        SwitchSelectionView();

        if (newSkinIdentifierIsRide)
        {
            tableView.OnCellClicked(currentRide);
        }
        else
        {
            tableView.OnCellClicked(currentCharacter);
        }
    }

    private void OnExternalBackButtonClick()
    {
        Back();
    }

    /// <summary>
    /// Each press closes one layer, in this order: the pack view, the recommended tryout popup, the
    /// currency popup, the boost view, then the tryout offer popup. Only when none is open does it
    /// pop the view. The tutorial blocks it except at ChooseLevel2, where scrolling is unlocked
    /// again.
    /// </summary>
    public override void Back()
    {
        if (Tutorial.IsActive && Tutorial.Step != TutorialSteps.ChooseLevel2)
        {
            return;
        }

        if (iapPackView.IsShowing)
        {
            iapPackView.Hide();
            return;
        }

        if (tryOutRecommandedRideOrCharacterPopup != null && tryOutRecommandedRideOrCharacterPopup.IsShowing)
        {
            tryOutRecommandedRideOrCharacterPopup.Hide();
            return;
        }

        if (instantBuyCurrencyPopupView.IsShowing)
        {
            instantBuyCurrencyPopupView.Hide();
            return;
        }

        if (selectionBoostView.IsShowing)
        {
            HideBoostView();
            return;
        }

        if (tryOutOfferPopup.IsShowing)
        {
            tryOutOfferPopup.Hide();

            ignoreButtonsTryOut = false;

            return;
        }

        if (ignoreButtonsTryOut)
        {
            return;
        }

        if (NavigationController == null || NavigationController.IsInTransition)
        {
            return;
        }

        if (Tutorial.Step == TutorialSteps.ChooseLevel2)
        {
            tableView.SetScrolling(true);
            Singleton<Tutorial>.Instance.HideStep(StepDialogSetupStepId.ChooseLevel2);
        }

        base.Back();
    }

    /// <summary>
    /// Like OnWatchVideoButtonClick, but without the main-menu button event.
    /// </summary>
    public void OnWatchVideoForRewardButtonClick()
    {
        UREvents.TrackShowVideoAdEvent("Diamonds Button ( Selection Screen )");
        DaltavikAds.ShowRewardedAd(OnWatchedVideoAd);
    }

    /// <summary>
    /// The buyMethod values read here are "gold", "diamonds" and "videowatched". A short balance
    /// shows the gold popup, or for diamonds the VIP popup or the diamond popup depending on the
    /// remote setting. Any other string skips the balance checks and buys with usingGold false.
    /// </summary>
    public void OnPurchaseSkinButtonClick(string buyMethod)
    {
        bool usingGold = buyMethod == "gold";

        if (usingGold)
        {
            if (!PlayerData.Currencies.HasEnoughGoldForValue((int)currentVisualData.goldCost))
            {
                OnShowBuyGoldPopup((int)currentVisualData.goldCost);
                return;
            }
        }
        else if (buyMethod == "diamonds")
        {
            if (!PlayerData.Currencies.HasEnoughDiamondsForValue((int)currentVisualData.diamondCost))
            {
                if (RemoteSettingsUtil.ShouldShowSubscriptionOnly)
                {
                    PopupUtil.Show("PopupVIPSubscription");
                }
                else
                {
                    OnShowBuyDiamondPopup((int)currentVisualData.diamondCost);
                }

                return;
            }
        }

        bool purchased = false;

        if (buyMethod == "videowatched")
        {
            if (SelectionType == SelectionType.Character)
            {
                purchased = PlayerData.CharacterUnlocks.UnlockCharacter(currentViewingSkinIdentifier, DaltavikWalletUtil.Reason_ItemBought, "Character Selection");
            }
            else if (SelectionType == SelectionType.Ride)
            {
                purchased = PlayerData.RideUnlocks.UnlockRide(currentViewingSkinIdentifier, DaltavikWalletUtil.Reason_ItemBought, "Ride Selection");
            }
            // A successful video unlock sends the queued wallet event, and a failed one resets
            // that queue.
            if (purchased)
            {
                DaltavikWalletUtil.SendWalletEvent(DaltavikWalletUtil.Reason_ItemBought);
            }
            else
            {
                DaltavikWalletUtil.ResetWalletQueue(DaltavikWalletUtil.Reason_ItemBought);
            }
        }
        else if (SelectionType == SelectionType.Character)
        {
            purchased = PlayerData.CharacterUnlocks.PurchaseCharacter(currentViewingSkinIdentifier, usingGold, DaltavikWalletUtil.Reason_ItemBought, "Character Selection");
        }
        else if (SelectionType == SelectionType.Ride)
        {
            purchased = PlayerData.RideUnlocks.PurchaseRide(currentViewingSkinIdentifier, usingGold, DaltavikWalletUtil.Reason_ItemBought, "Ride Selection");
        }

        if (!purchased)
        {
            return;
        }

        if (SelectionType == SelectionType.Character)
        {
            Singleton<SocialAchievements>.Instance.SetAchievementProgress(AchievementIdentifier.PurchaseACharacter, 100);
        }

        if (SelectionType == SelectionType.Ride)
        {
            Singleton<SocialAchievements>.Instance.SetAchievementProgress(AchievementIdentifier.FirstRide, 100);
        }

        // The record is re-read so the panels switch to the owned layout. The purchased skin is
        // the previewed one, so SaveSkinSelection makes it the main selection.
        currentVisualData = GetDataSelectable(currentViewingSkinIdentifier);
        currentPlayerSelectableUnlock = GetUnlockSelectable(currentVisualData.identifier);

        SaveSkinSelection();
        UpdateUserValues(false);

        Singleton<GameController>.Instance.SavePlayerData();
    }

    /// <summary>
    /// Re-reads the unlock record before saving, so a skin unlocked elsewhere is selected and shown
    /// as owned.
    /// </summary>
    public void OnSelectSkinButtonClick()
    {
        currentPlayerSelectableUnlock = GetUnlockSelectable(currentVisualData.identifier);
        SaveSkinSelection();
        UpdateUserValues(false);
        Singleton<GameController>.Instance.SavePlayerData();
    }

    public void OnVIPButtonClick()
    {
        PopupUtil.Show("PopupVIPSubscription", tableView.UpdateSelectedIcon);
    }

    /// <summary>
    /// Uses "pack" plus the id as the selected identifier, so pack id 3 gives "pack3".
    /// </summary>
    public void OnPackPreviewButtonClick(DataIAPPack pack)
    {
        OnClickedPackPreviewButton(pack.id, "pack" + pack.id, "Pack Selection");
    }

    /// <summary>
    /// Opens the preview of the pack that contains the shown item, with the location taken from the
    /// current tab.
    /// </summary>
    public void OnPackPreviewButtonClick()
    {
        string location = string.Empty;

        if (SelectionType == SelectionType.Character)
        {
            location = "Character Selection";
        }
        else if (SelectionType == SelectionType.Ride)
        {
            location = "Ride Selection";
        }
        else if (SelectionType == SelectionType.IAPPack)
        {
            location = "Pack Selection";
        }

        var pack = new DataIAPPack();
        DataSheet.IAPPacks.TryGetPackWithContent(currentVisualData.identifier, out pack);
        OnClickedPackPreviewButton(pack.id, currentVisualData.identifier, location);
    }

    /// <summary>
    /// Runs in two steps. The first call, without a video, shows a rewarded ad, and a successful ad
    /// calls this again with true. It stops if the skin or its ride's pack was already tried out.
    /// </summary>
    public void OnTryOutButtonClick(bool didWatchVideo = false)
    {
        if (PlayerData.TryOuts.DidTryOutId(currentViewingSkinIdentifier))
        {
            return;
        }

        if (PlayerData.TryOuts.DidTryOutPackFromRideId(currentViewingRideSkinIdentifier))
        {
            return;
        }

        if (!didWatchVideo)
        {
            UREvents.TrackShowVideoAdEvent("Try-out Button ( Selection Screen )");

            DaltavikAds.ShowRewardedAd(succes =>
            {
                if (succes)
                {
                    OnTryOutButtonClick(succes);
                }

                UpdateUserValues(false);
            });
            return;
        }

        // The skin being replaced is the saved main selection for the tab. On other tabs it stays
        // null.
        string selectedCharacterSkinIdentifier = null;

        if (SelectionType == SelectionType.Character)
        {
            selectedCharacterSkinIdentifier = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        }
        else if (SelectionType == SelectionType.Ride)
        {
            selectedCharacterSkinIdentifier = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        }

        bool wasAbleToTryOut = PlayerData.TryOuts.TryOutIdentifier(selectedCharacterSkinIdentifier, currentViewingSkinIdentifier);

        if (wasAbleToTryOut == false)
        {
            return;
        }

        SaveSkinSelection();
        currentVisualData = GetDataSelectable(currentViewingSkinIdentifier);
        currentPlayerSelectableUnlock = GetUnlockSelectable(currentVisualData.identifier);
        UpdateUserValues(false);

        Singleton<GameController>.Instance.SavePlayerData();

        // With no level selected, it picks the last unlocked level, never below 1. For example, a
        // result of 0 becomes level 1, and the world index follows that level.
        if (PlayerData.selectedLevelIndex == 0)
        {
            int lastUnlockedLevel = PlayerData.LevelScores.GetLastUnlockedLevelBasedOnPlayerLevelAndScores();
            if (lastUnlockedLevel < 1)
            {
                lastUnlockedLevel = 1;
            }

            PlayerData.selectedLevelIndex = lastUnlockedLevel;
            PlayerData.SelectedWorldIndex = DataSheet.Levels.GetWorldIndexForLevelIndex(PlayerData.selectedLevelIndex);
        }

        // The analytics name falls back to the literal placeholder when the skin is missing from
        // the data sheet.
        string skinName = "UNKOWN";
        string reason = "CharacterRide Right Panel";

        if (SelectionType == SelectionType.Character)
        {
            var character = DataSheet.Characters.GetCharacterByIdentifier(currentViewingSkinIdentifier);
            if (character != null)
            {
                skinName = character.name;
            }

            UREvents.TrackTryoutCharacter(skinName, reason);
        }
        else if (SelectionType == SelectionType.Ride)
        {
            var ride = DataSheet.Rides.GetRideByIdentifier(currentViewingSkinIdentifier);
            if (ride != null)
            {
                skinName = ride.name;
            }

            UREvents.TrackTryoutRide(skinName, reason);
        }

        selectionStartController.OnStartLevelButtonClicked(true);
    }

    /// <summary>
    /// Tracks the click and asks the offerwall handler to load and open the offerwall with this
    /// screen's placement name.
    /// </summary>
    public void OnOfferWallButtonClick()
    {
        UREvents.TrackClickedMainMenuButton("Offer Wall");
        tapjoyOfferwallHandler.RequestAndOpenOfferwall("Offer Wall Button ( Selection Screen )");
    }

    private void UpdateOfferWallAvailability(bool available)
    {
        objectOfferWallForReward.SetActive(available);
    }

    /// <summary>
    /// Receives offerwall availability changes and ignores the old value.
    /// </summary>
    private void OnOfferWallAvailable(bool oldValue, bool newValue)
    {
        UpdateOfferWallAvailability(newValue);
    }
}
