/*
 * Drives the level selection screen inside a navigation stack and routes level node taps to the
 * ride selection screen. As the view appears and disappears, it shows and hides the world map, the
 * top banner ad, the pack contents display and the bottom effects. On appearing it handles pending
 * navigation tokens in player data: it can push the store straight away, advance the tutorial to
 * its second level, or select the next node. The ignoreButtons flag blocks repeated taps once a
 * navigation has started, and ViewDidAppear clears it again. IsShowingPopup tells
 * ViewWillDisappear to keep the world map visible because another screen is being pushed on top.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TSGUI;
using SelriNex.Unity.Base.Implementations;
using CodeStage.AntiCheat.ObscuredTypes;
using Object = UnityEngine.Object;

public sealed class LevelSelectionViewController : TSViewController {
    [SerializeField]
    TSEffectsGroup effectIn;
    [SerializeField]
    TSEffectsGroup effectOut;
    [SerializeField]
    StoreViewController storeViewController;
    [SerializeField]
    SelectionViewController selectionViewController;
    [SerializeField]
    PlayerStatsViewController playerstatsViewController;
    [SerializeField]
    SuperPrizeViewController superPrizeView;
    [SerializeField]
    IAPInstantBuyCurrencyPopupView buyDiamondPopupView;
    [SerializeField]
    IAPStoreView storeIAPPopupView;
    [SerializeField]
    IAPPackView packIAPPopupView;
    [SerializeField]
    PackContentDisplay packContentsDisplay;
    [SerializeField]
    RectTransform adMobBannerRT;
    [SerializeField]
    GameObject bannerParentObject;
    [SerializeField]
    Image adMobBannerBlackOutline;

    bool ignoreButtons = false;
    /// <summary>
    /// Created once and reused, so the same instance is both installed as the shared back action
    /// and later compared against it in ViewWillDisappear.
    /// </summary>
    System.Action externalBackButtonAction = null;
    /// <summary>
    /// Records that the in-effect has played, so the out-effect only plays to match it and the
    /// in-effect does not replay on repeated enables.
    /// </summary>
    bool isShowingBottomUI = false;
    /// <summary>
    /// Set by both back paths; it makes ViewWillDisappear leave the pack display to the player
    /// stats view, and it is cleared at the end of that method.
    /// </summary>
    bool isNavigatingToMainMenu;

    //----------------------------------------------------------

    PlayerData PlayerData => GameController.PlayerData;
    ParsedDataSheet DataSheet => GameController.DataSheet;
    GameController GameController => Singleton<GameController>.Instance;

    public bool IsShowingPopup { get; private set; }

    public override void ViewWillAppear(bool animated) {
        base.ViewWillAppear(animated);

        if(this.playerstatsViewController != null) {
            this.playerstatsViewController.HidePlayerStats();
            this.playerstatsViewController.HideBackButton();
        }

        if(this.externalBackButtonAction == null) {
            this.externalBackButtonAction = this.OnExternalBackButtonClick;
        }

        PlayerStatsViewController.CurrentBackAction = this.externalBackButtonAction;

        this.IsShowingPopup = false;
    }

    void OnEnable() {
        // The in-effect is skipped while either navigation token is pending, because ViewDidAppear
        // or the tease routine navigates onward in that case.
        if(!this.isShowingBottomUI && this.PlayerData.navigateToTokenTwo == NavigateToType.None && this.PlayerData.navigateToToken == NavigateToType.None) {
            if(this.effectIn != null) {
                this.effectIn.Play();
            }

            this.isShowingBottomUI = true;
        }
    }

    public override void ViewWillDisappear(bool animated) {
        // The shared back action is cleared only if it is still this view's own, so a view that
        // installed its own action in the meantime keeps it.
        if(PlayerStatsViewController.CurrentBackAction == this.externalBackButtonAction) {
            PlayerStatsViewController.CurrentBackAction = null;
        }

        DaltavikAds.HideBanner();

        base.ViewWillDisappear(animated);

        if(this.isShowingBottomUI) {
            if(this.effectOut != null) {
                this.effectOut.Play();
            }

            this.isShowingBottomUI = false;
        }

        // When a popup or another view is pushed on top, the world map stays shown beneath it.
        if(!this.IsShowingPopup) {
            Singleton<GameController>.Instance.HideWorldmapView();
        }

        if(!this.isNavigatingToMainMenu) {
            // This is handled by the player stats view instead, when coming from the main menu.
            this.packContentsDisplay.isVisible.value = false;
        }

        this.isNavigatingToMainMenu = false;
    }

    /// <summary>
    /// Waits in turn for the level selections to load, for the world controller to exist and for it
    /// to finish initialising, and only then unlocks level 2 for the tutorial.
    /// </summary>
    IEnumerator UnlockSecondTutorialLevelRoutine() {
        while(!WorldController.HasWorldLevelselectionsLoaded()) {
            yield return null;
        }

        while(SingleSceneSingleton<WorldController>.Instance == null) {
            yield return null;
        }

        while(!SingleSceneSingleton<WorldController>.Instance.IsInitialised) {
            yield return null;
        }

        SingleSceneSingleton<WorldController>.Instance.UnlockLevel(2);
    }

    public override void ViewDidAppear(bool animated) {
        base.ViewDidAppear(animated);

        this.ignoreButtons = false;
        Singleton<GameController>.Instance.ShowWorldmapView();

        // At tutorial step 6 this shows step 7 and unlocks level 2; clearing the second token
        // keeps ShowTeasesAfterDelay from also selecting the next node.
        if(Tutorial.Step == 6) {
            Singleton<Tutorial>.Instance.ShowStep("step_7", 7);
            StartCoroutine(this.UnlockSecondTutorialLevelRoutine());
            this.PlayerData.navigateToTokenTwo = NavigateToType.None;
        }

        // True when the store was pushed straight away; in that case the canvas is forced fully
        // opaque and the pack display stays hidden.
        bool tookCareOfShowingTop = false;
        if(this.PlayerData.navigateToToken == NavigateToType.Store) {
            this.PlayerData.navigateToToken = NavigateToType.None;
            this.NavigationController.PushViewController(this.storeViewController, true);
            tookCareOfShowingTop = true;
            this.packContentsDisplay.isVisible.value = false;
        }

        StartCoroutine(this.ShowTeasesAfterDelay());

        if(tookCareOfShowingTop) {
            CanvasGroup parentCanvasGroup = this.GetComponent<CanvasGroup>();
            if(parentCanvasGroup != null) {
                parentCanvasGroup.alpha = 1;
            }
        }

        // The in-scene banner container is hidden while the ad service shows a top smart banner,
        // and ViewWillDisappear hides that banner again.
        this.bannerParentObject.SetActive(false);
        DaltavikAds.ShowBanner(DaltavikUnityImplementationBase.BannerPosition.TOP, DaltavikUnityImplementationBase.BannerAdSize.SMART_BANNER);

        this.packContentsDisplay.isVisible.value = !tookCareOfShowingTop;

        UREvents.SetCurrentScreen("Level Selection");
    }

    IEnumerator ShowTeasesAfterDelay() {
        // After 0.6 seconds, if any popup is showing, the whole routine ends, which also skips the
        // next-node selection below and leaves its token set.
        yield return CoroutineUtil.WaitForSeconds(0.6f);

        if(PopupUtil.IsShowingAnyPopup) {
            // Wait with showing teases until we're ready if a popup was just shown.
            yield break;
        }

        if(!PreviewModeHandler.IsShowingPreviewScreen) {
            this.CheckToShowWorldmapTease();

            if(this.PlayerData.navigateToToken != NavigateToType.None && this.PlayerData.navigateToToken != NavigateToType.Worldmap) {
                // There are other teases to show. Only show the one button by the worldmap.
                this.packContentsDisplay.isVisible.value = true;
            }
        }

        // The Worldmap_From_Game token is cleared first so it is handled once, then the routine
        // waits for the world controller as the tutorial routine does and selects and unlocks the
        // next node.
        if(this.PlayerData.navigateToTokenTwo == NavigateToType.Worldmap_From_Game) {
            this.PlayerData.navigateToTokenTwo = NavigateToType.None;

            // Wait for something to actually select.
            while(!WorldController.HasWorldLevelselectionsLoaded()) {
                yield return null;
            }

            while(SingleSceneSingleton<WorldController>.Instance == null) {
                yield return null;
            }

            while(!SingleSceneSingleton<WorldController>.Instance.IsInitialised) {
                yield return null;
            }

            SingleSceneSingleton<WorldController>.Instance.SelectAndUnlockNextNode(true);
        }
    }

    /// <summary>
    /// Shows a pack purchase button at most once per cooldown, and only when promos are allowed, no
    /// starter pack is available, IAP is initialised, no tutorial is active and the remote setting
    /// permits it.
    /// </summary>
    void CheckToShowWorldmapTease() {
        if(this.packIAPPopupView == null || !this.GameController.MayShowPromosOrPopups) {
            return;
        }

        if(this.GameController.StarterPackIsAvailable()) {
            // We don't wanna do anything else, since if nothing got purchased, the Starter Pack will be shown.
            return;
        }

        if(!UnityIAP.IsInitialized) {
            // If we do not have any IAPs, we should not show any packs.
            return;
        }

        if(Tutorial.IsActive) {
            // We do not want to show this during the tutorial.
            return;
        }

        if(RemoteSettingsUtil.DisablePopupsWhenComingFromMainMenu) {
            return;
        }

        // Runs when the cooldown time left is zero or below. The pack id comes from settings
        // according to the selected skin sex, and an id of -1 or int.MinValue ends the method. An
        // already bought pack is not shown, and the cooldown is restarted and saved before the
        // button appears.
        if(this.PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown("worldmap_pack_tease") <= 0) {
            int packIDToShow;
            if(this.PlayerData.CharacterSkinSelections.GetSelectedSex() == Sex.Female) {
                packIDToShow = this.DataSheet.Settings.GetInt("worldmap_girls_pack_id");
            }
            else {
                packIDToShow = this.DataSheet.Settings.GetInt("worldmap_boys_pack_id");
            }

            if(packIDToShow == -1 || packIDToShow == int.MinValue) {
                return;
            }

            if(!this.PlayerData.Packs.DidBuyPack(packIDToShow)) {
                this.PlayerData.CooldownTimes.SetCooldownUtcNow("worldmap_pack_tease");
                this.GameController.SavePlayerData();

                this.packIAPPopupView.ShowPurchaseButton(packIDToShow, "Level Select", null, null, null);
            }
        }
    }

    /// <summary>
    /// A tap is rejected unless the world is initialised, the node passes the tutorial check (at
    /// step 7 only node 2 passes), no transition is running and the node is unlocked. On success
    /// the level and its world index are stored in player data; if showPopup is set, ride selection
    /// then opens now or after 0.5 seconds.
    /// </summary>
    public void OnLevelNodeSelected(WorldLevelNode levelNode, bool instant, bool showPopup) {
        int levelNodeIdentifier = levelNode.Identifier;
        if(!SingleSceneSingleton<WorldController>.Instance.IsInitialised) {
            return;
        }

        if(Tutorial.Step == 7) {
            if(levelNodeIdentifier != 2) {
                return;
            }
        }

        // The ignore flag only blocks taps while selectedLevelIndex is 0; with another level
        // already selected, taps still go through.
        if(this.ignoreButtons && this.PlayerData.selectedLevelIndex == 0) {
            return;
        }

        if(this.NavigationController == null || this.NavigationController.IsInTransition) {
            return;
        }

        if(levelNodeIdentifier == 2 && Tutorial.Step == 7) {
            // Second level of the tutorial was just selected.
            Singleton<Tutorial>.Instance.HideStep("step_7");
            Singleton<Tutorial>.Instance.ShowStep("step_9", 9);
        }

        bool isLocked = levelNode.Locked;

        if(isLocked) {
            return;
        }

        int newSelectedWorldIndex = this.DataSheet.Levels.GetWorldIndexForLevelIndex(levelNodeIdentifier);

        if(!isLocked) {
            this.PlayerData.selectedLevelIndex = levelNodeIdentifier;
            this.PlayerData.SelectedWorldIndex = newSelectedWorldIndex;
        }

        if(!showPopup) {
            return;
        }

        // Both flags are set before navigating, so further taps are ignored until ViewDidAppear
        // runs again.
        this.ignoreButtons = true;
        this.IsShowingPopup = true;

        if(instant) {
            this.NavigateToRideSelectForNormalLevel();
        }
        else {
            StartCoroutine(this.ShowPopupDelayedRoutine());
        }
    }

    IEnumerator ShowPopupDelayedRoutine() {
        yield return CoroutineUtil.WaitForSeconds(0.5f);

        // The navigation state is checked again after the delay because a transition may have
        // started in the meantime.
        if(this.NavigationController == null || this.NavigationController.IsInTransition) {
            yield break;
        }

        this.NavigateToRideSelectForNormalLevel();
    }

    /// <summary>
    /// Used once a level has been chosen: hides the world map itself and opens ride selection in
    /// Normal mode, whereas NavigateToRideSelect opens it with no level mode and leaves the map
    /// alone.
    /// </summary>
    void NavigateToRideSelectForNormalLevel() {
        if(this.NavigationController == null || this.NavigationController.IsInTransition) {
            return;
        }

        this.GameController.HideWorldmapView();
        this.selectionViewController.SetSelection(LevelSelectionType.Normal, SelectionType.Ride);
        this.NavigationController.PushViewController(this.selectionViewController, true);
        this.packContentsDisplay.isVisible.value = false;
    }

    public void NavigateToRideSelect() {
        if(this.NavigationController == null || this.NavigationController.IsInTransition) {
            return;
        }
        this.selectionViewController.SetSelection(LevelSelectionType.None, SelectionType.Ride);
        this.NavigationController.PushViewController(this.selectionViewController, true);
        this.packContentsDisplay.isVisible.value = false;
    }

    // BUTTONS //

    public void OnGoToStoreDiamonds(int diamondCost) {
        // When a diamond popup is assigned it always handles the request, and the store push below
        // is not reached. The limited diamond offer is shown if that offer is on cooldown and a
        // store popup exists; otherwise the buy-diamonds popup opens for diamondCost.
        if(this.buyDiamondPopupView != null) {
            string productKey = this.DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey("limited_offer_diamonds");
            bool isInstantOffer = this.storeIAPPopupView != null && this.PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds");

            if(isInstantOffer) {
                this.storeIAPPopupView.ShowPurchaseButton(productKey, "Level Select");
            }
            else {
                this.buyDiamondPopupView.ShowBuyDiamondsPopup(diamondCost);
            }

            return;
        }

        if(this.ignoreButtons) {
            return;
        }

        if(this.NavigationController == null || this.NavigationController.IsInTransition || this.storeViewController == null) {
            return;
        }

        // Without a diamond popup, the store opens on its diamonds tab instead.
        this.storeViewController.SetAutoNavigateTo((int) StoreTabType.Diamonds);
        this.NavigationController.PushViewController(this.storeViewController, true);
    }

    /// <summary>
    /// Installed as the player stats back action; it pops this view and marks the move as going to
    /// the main menu, so ViewWillDisappear leaves the pack display alone.
    /// </summary>
    void OnExternalBackButtonClick() {
        if(Tutorial.IsActive) {
            return;
        }

        if(this.ignoreButtons) {
            return;
        }

        this.ignoreButtons = true;
        this.isNavigatingToMainMenu = true;

        this.NavigationController.PopViewController(true);
    }

    /// <summary>
    /// Uses the same guards as the external back button, but hides the pack display itself before
    /// going back.
    /// </summary>
    public override void Back() {
        if(Tutorial.IsActive) {
            return;
        }

        if(this.ignoreButtons) {
            return;
        }

        this.packContentsDisplay.isVisible.value = false;
        this.isNavigatingToMainMenu = true;
        this.ignoreButtons = true;
        base.Back();
    }
    
    public void OnPlayButtonClick() {
        // This should never happen, but just in case, make sure we don't navigate to an invalid index.
        this.PlayerData.SelectedWorldIndex = this.DataSheet.Levels.GetWorldIndexForLevelIndex(this.PlayerData.selectedLevelIndex);

        this.NavigateToRideSelectForNormalLevel();
    }

    /// <summary>
    /// Sets IsShowingPopup so the world map stays visible behind the super prize view.
    /// </summary>
    public void OnSuperPrizeButtonClick() {
        if(Tutorial.IsActive) {
            return;
        }

        if(this.ignoreButtons) {
            return;
        }

        if(this.NavigationController == null || this.NavigationController.IsInTransition || this.superPrizeView == null) {
            return;
        }

        this.IsShowingPopup = true;
        this.superPrizeView.Prepare("Level Selection");
        this.NavigationController.PushViewController(this.superPrizeView, true);
    }
}
