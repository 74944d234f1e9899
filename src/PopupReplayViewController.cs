/*
 * Shows a popup for a recorded daily challenge entry and lets the user race or observe that ghost
 * for free, for diamonds or for a rewarded ad. The owner calls SetButtonCallbacks and SetStatData
 * first. SetStatData stores the entry and reads the two cost settings, which decide which buttons
 * show and whether OnEnable subscribes to rewarded-ad availability. When the view appears, it
 * loads the character and ride sprites and fills the stat rows; Back hides and unloads those
 * sprites and clears the entry. Button presses report their outcome to the owner through the
 * stored race and observe callbacks.
 */
using System.Collections.Generic;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public class PopupReplayViewController : TSViewController
{
	/// <summary>
	/// Backing field for isAdAvailable. It starts false, so the setter's button switching first
	/// runs when availability turns true.
	/// </summary>
	private bool _isAdAvailable;

	[Header("Parent Gameobjects")]
    [SerializeField] private GameObject raceWithDiamondsButtonObj;
    [SerializeField] private GameObject raceWithAdsButtonObj;
    [SerializeField] private GameObject raceFreeButtonObj;
    [SerializeField] private GameObject observeWithDiamondsButtonObj;
    [SerializeField] private GameObject observeWithAdsButtonObj;
    [SerializeField] private GameObject observeFreeButtonObj;
    [SerializeField] private GameObject characterAndRideParentObj;
    [SerializeField] private GameObject characterOnlyParentObj;

    [Header("Character")]
    [SerializeField] private List<Image> characterImages = new List<Image>();
    [SerializeField] private List<StatBlocksContainer> balanceStats = new List<StatBlocksContainer>();
    [SerializeField] private List<StatBlocksContainer> boostStats = new List<StatBlocksContainer>();
    [SerializeField] private List<StatBlocksContainer> specialStats = new List<StatBlocksContainer>();

    [Header("Texts")]
    [SerializeField] private Text playerNameText;
    [SerializeField] private Text raceDiamondsCostText;
    [SerializeField] private Text observeDiamondsCostText;

    [Header("Ride")]
    [SerializeField] private Image rideImage;
    [SerializeField] private List<StatBlocksContainer> accelerationStats = new List<StatBlocksContainer>();
    [SerializeField] private List<StatBlocksContainer> speedStats = new List<StatBlocksContainer>();
    [SerializeField] private List<StatBlocksContainer> strengthStats = new List<StatBlocksContainer>();

    [Header("External Elements")]
    [SerializeField] private IAPInstantBuyCurrencyPopupView instantBuyCurrencyScreen;

    /// <summary>
    /// True when the race cost setting contains "Ad". Together with ad availability, it chooses
    /// between the ad and diamonds race buttons.
    /// </summary>
    private bool raceHasAdsSetting;
    private bool observeHasAdsSetting;
    /// <summary>
    /// Set by SetButtonCallbacks. It receives true when the user may proceed and false when a
    /// diamond payment failed.
    /// </summary>
    private System.Action<bool> onWillRace;
    private System.Action<bool> onWillObserve;
    private System.Action externalBackButtonAction;

    /// <summary>
    /// Default diamond prices, which UpdateValues replaces from the settings sheet. The diamond
    /// click handlers charge these amounts.
    /// </summary>
    private int raceDiamondsCost = 5;
    private int observeDiamondsCost = 5;

    /// <summary>
    /// Paths of the sprites loaded in UpdateCellDataVisuals, recorded inside the load callbacks so
    /// Back can unload them. An empty value means there is nothing to unload.
    /// </summary>
    private string loadedCharacterImageName = string.Empty;
    private string loadedRideImageName = string.Empty;

    /// <summary>
    /// The entry being shown. When it is null, ViewDidAppear and Back skip their visual work.
    /// </summary>
    private DailyChallengeCellData cellData;

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    /// <summary>
    /// Setting a new value swaps each diamonds button for its ad button when ads are available and
    /// that action's setting allows ads. Example: with a race setting of "5,Ad", availability
    /// turning true hides the race diamonds button and shows the race ad button, while observe
    /// stays on diamonds if its setting has no "Ad". Assigning the current value does nothing.
    /// </summary>
    private bool isAdAvailable
    {
        get { return _isAdAvailable; }
        set
        {
            if (value != _isAdAvailable)
            {
                _isAdAvailable = value;

                bool showRaceAd = isAdAvailable && raceHasAdsSetting;
                bool showObserveAd = isAdAvailable && observeHasAdsSetting;

                if (raceWithDiamondsButtonObj != null)
                {
                    raceWithDiamondsButtonObj.SetActive(!showRaceAd);
                }

                if (observeWithDiamondsButtonObj != null)
                {
                    observeWithDiamondsButtonObj.SetActive(!showObserveAd);
                }

                if (raceWithAdsButtonObj != null)
                {
                    raceWithAdsButtonObj.SetActive(showRaceAd);
                }

                if (observeWithAdsButtonObj != null)
                {
                    observeWithAdsButtonObj.SetActive(showObserveAd);
                }
            }
        }
    }

    #region Unity functions

    private void OnRewardVideoAvailable()
    {
        isAdAvailable = true;
    }

    private void OnRewardVideoNotAvailable()
    {
        isAdAvailable = false;
    }

    /// <summary>
    /// Subscribes only when at least one action accepts ads and reward ads are enabled. Otherwise
    /// isAdAvailable never changes, so the ad buttons are never switched on.
    /// </summary>
    private void OnEnable()
    {
        if (raceHasAdsSetting || observeHasAdsSetting)
        {
            if (GameController.ShouldShowRewardAds)
            {
                DaltavikAds.RegisterRewardedAdCallbacks(OnRewardVideoAvailable, OnRewardVideoNotAvailable);
            }
        }
    }

    /// <summary>
    /// Unregisters unconditionally, pairing with the conditional registration in OnEnable.
    /// </summary>
    private void OnDisable()
    {
        DaltavikAds.UnregisterRewardedAdCallbacks(OnRewardVideoAvailable, OnRewardVideoNotAvailable);
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        if (cellData == null)
        {
            return;
        }

        // Visuals are rebuilt on each appearance from the entry that SetStatData supplied.
        UpdateCellDataVisuals();

        UREvents.SetCurrentScreen("Replay Popup");
    }

    /// <summary>
    /// Hides the images before unloading so a later show doesn't display the old sprites. Clearing
    /// cellData afterwards means the next appearance needs a fresh SetStatData call.
    /// </summary>
    public override void Back()
    {
        if (cellData != null)
        {
            foreach (var i in characterImages)
            {
                i.gameObject.SetActive(false);
            }
            rideImage.gameObject.SetActive(false);

            if (!string.IsNullOrEmpty(loadedCharacterImageName))
            {
                ResourceLoader.Instance.Unload(loadedCharacterImageName, false);
            }

            if (!string.IsNullOrEmpty(loadedRideImageName))
            {
                ResourceLoader.Instance.Unload(loadedRideImageName, false);
            }
        }

        cellData = null;

        base.Back();
    }

    public override void ViewWillDisappear(bool animated)
    {
        base.ViewWillDisappear(animated);

        // Clears the shared back action only while it still equals this popup's action, so one
        // installed by another screen stays untouched.
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }
    }

    #endregion Unity functions

    #region Public functions

    internal void SetButtonCallbacks(System.Action<bool> onWillRace, System.Action<bool> onWillObserve)
    {
        this.onWillRace = onWillRace;
        this.onWillObserve = onWillObserve;
    }

    internal void SetStatData(DailyChallengeCellData cellData)
    {
        this.cellData = cellData;
        // Read before the popup is enabled, so OnEnable sees the ad settings flags.
        UpdateValues();
    }

    #endregion Public functions

    #region Private functions

    /// <summary>
    /// Each setting is either empty, which means free, or a price optionally followed by a comma
    /// and an "Ad" part. Example: "10,Ad" gives ads enabled, cost text "10" and a cost of 10, while
    /// "7" gives no ads and a cost of 7.
    /// </summary>
    private void UpdateValues()
    {
        string raceCost = DataSheet.Settings.Get("dailychallenge_race_ghost_diamonds_cost");
        // The free button is shown exactly when the setting is empty and hidden otherwise.
        raceFreeButtonObj.SetActive(string.IsNullOrEmpty(raceCost));

        if (string.IsNullOrEmpty(raceCost))
        {
            raceHasAdsSetting = false;
        }
        else
        {
            bool raceHasAds = raceCost.Contains("Ad");

            int parsedRaceCost = -1;
            raceHasAdsSetting = raceHasAds;
            
            if (raceHasAds)
            {
                // Keeps only the text before the first comma as the price, for both display and
                // parsing.
                raceCost = raceCost.Split(',')[0];
            }

            int.TryParse(raceCost, out parsedRaceCost);

            raceDiamondsCost = parsedRaceCost;

            if (raceDiamondsCostText != null)
            {
                raceDiamondsCostText.text = raceCost;
            }
        }

        // Same parsing as the race cost, applied to the observe button, text and price.
        string observeCost = DataSheet.Settings.Get("dailychallenge_observe_ghost_diamonds_cost");
        observeFreeButtonObj.SetActive(string.IsNullOrEmpty(observeCost));

        if (string.IsNullOrEmpty(observeCost))
        {
            observeHasAdsSetting = false;
        }
        else
        {
            bool observeHasAds = observeCost.Contains("Ad");

            int parsedObserveCost = -1;
            observeHasAdsSetting = observeHasAds;

            if (observeHasAds)
            {
                observeCost = observeCost.Split(',')[0];
            }

            int.TryParse(observeCost, out parsedObserveCost);

            observeDiamondsCost = parsedObserveCost;

            if (observeDiamondsCostText != null)
            {
                observeDiamondsCostText.text = observeCost;
            }
        }
    }

    private void UpdateCellDataVisuals()
    {
        if (cellData == null)
        {
            return;
        }

        // Set when the ride supplies characterIconOverride. The character-only layout then
        // replaces the character-and-ride layout.
        bool characterOnlyUniqueRide = false;

        var character = DataSheet.Characters.GetCharacterByIdentifier(cellData.characterIdentifier);
        if (character != null)
        {
            string imagePath = character.GetLargeImagePath();

            // The sprite goes to every character image with the character's shading material. The
            // path is recorded only once the load callback runs.
            ResourceLoader.Instance.LoadSprite(imagePath, loadedSPrite =>
            {
                foreach (var i in characterImages)
                {
                    i.material = character.shadingType.GetMaterial();
                    i.sprite = loadedSPrite;
                    i.gameObject.SetActive(true);
                }
                loadedCharacterImageName = imagePath;
            });
        }

        // Ride
        var ride = DataSheet.Rides.GetRideByIdentifier(cellData.RideIdentifier);
        if (ride != null)
        {
            if (!string.IsNullOrEmpty(ride.characterIconOverride))
            {
                characterOnlyUniqueRide = true;
            }

            string imagePath = ride.GetLargeImagePath();

            // The ride image is shown only for a non-null sprite, but the path is recorded either
            // way so Back still unloads it.
            ResourceLoader.Instance.LoadSprite(imagePath, loadedSprite =>
            {
                if (loadedSprite != null)
                {
                    rideImage.material = ride.shadingType.GetMaterial();
                    rideImage.sprite = loadedSprite;
                    rideImage.gameObject.SetActive(true);
                }

                loadedRideImageName = imagePath;
            });
        }

        // The two parents are toggled opposite each other, so exactly one layout is active.
        characterAndRideParentObj.SetActive(!characterOnlyUniqueRide);
        characterOnlyParentObj.SetActive(characterOnlyUniqueRide);

        string playerName = string.Empty;
        // Every occurrence of "Guest" in the name is replaced by a fixed display label before
        // showing it.
        if (cellData.Name.Contains("Guest"))
        {
            playerName = cellData.Name.Replace("Guest", "玩家");
            playerNameText.text = playerName;
        }
        else
        {
            playerNameText.text = cellData.Name;
        }

        // Either argument may be null, in which case UpdateStatVisuals skips that half of the
        // rows.
        UpdateStatVisuals(character, ride);
    }

    /// <summary>
    /// Fills each stat row from the entry's stat levels. Recommended levels come from the player's
    /// selected level, and the upgrade record for the entry's stat level supplies the gold cost
    /// passed along. Every container in a list receives the same values.
    /// </summary>
    private void UpdateStatVisuals(DataCharacter character, DataRide ride)
    {
        if (character != null)
        {
            string balancing = TSLocalization.GetTranslation("menu_charselect_balancing_txt", true);
            string boost = TSLocalization.GetTranslation("menu_charselect_boost_txt", true);
            string special = TSLocalization.GetTranslation("menu_charselect_special_txt", true);

            int balancingLevel = DataSheet.Levels.GetRecommendedBalanceById(PlayerData.selectedLevelIndex);
            int boostLevel = DataSheet.Levels.GetRecommendedBoostById(PlayerData.selectedLevelIndex);
            int specialLevel = DataSheet.Levels.GetRecommendedSpecialById(PlayerData.selectedLevelIndex);

            var balanceUpgrade = DataSheetManager.BalanceUpgradeModel.GetDataSheetRecord(cellData.StatBalance);
            var boostUpgrade = DataSheetManager.BoostUpgradeModel.GetDataSheetRecord(cellData.StatBoost);
            var specialUpgrade = DataSheetManager.SpecialUpgradeModel.GetDataSheetRecord(cellData.StatSpecial);

            foreach (var b in balanceStats)
            {
                b.UpdateBlocks(balancing, cellData.StatBalance, balanceUpgrade.goldCost, balancingLevel, true, false);
            }

            foreach (var b in boostStats)
            {
                b.UpdateBlocks(boost, cellData.StatBoost, boostUpgrade.goldCost, boostLevel, true, false);
            }

            foreach (var b in specialStats)
            {
                b.UpdateBlocks(special, cellData.StatSpecial, specialUpgrade.goldCost, specialLevel, true, false);
            }
        }

        if (ride != null)
        {
            string acceleration = TSLocalization.GetTranslation("menu_rideselect_acceleration_txt", true);
            string speed = TSLocalization.GetTranslation("menu_rideselect_speed_txt", true);
            string strength = TSLocalization.GetTranslation("menu_rideselect_strength_txt", true);

            int accelerationLevel = DataSheet.Levels.GetRecommendedAccelerationById(PlayerData.selectedLevelIndex);
            int speedLevel = DataSheet.Levels.GetRecommendedSpeedById(PlayerData.selectedLevelIndex);
            int strengthLevel = DataSheet.Levels.GetRecommendedStrengthById(PlayerData.selectedLevelIndex);

            var accelerationUpgrade = DataSheetManager.AccelerationUpgradeModel.GetDataSheetRecord(cellData.StatAcceleration);
            var speedUpgrade = DataSheetManager.SpeedUpgradeModel.GetDataSheetRecord(cellData.StatSpeed);
            var strengthUpgrade = DataSheetManager.StrengthUpgradeModel.GetDataSheetRecord(cellData.StatStrength);

            foreach (var a in accelerationStats)
            {
                a.UpdateBlocks(acceleration, cellData.StatAcceleration, accelerationUpgrade.goldCost, accelerationLevel, true, false);
            }

            foreach (var a in speedStats)
            {
                a.UpdateBlocks(speed, cellData.StatSpeed, speedUpgrade.goldCost, speedLevel, true, false);
            }

            foreach (var a in strengthStats)
            {
                a.UpdateBlocks(strength, cellData.StatStrength, strengthUpgrade.goldCost, strengthLevel, true, false);
            }
        }
    }

    #endregion Private functions

    #region UI Callbacks

    public void OnClickedRaceForAd()
    {
        // Hands onWillRace to the ad system as its result callback.
        DaltavikAds.ShowRewardedAd(onWillRace);
    }

    public void OnClickedRaceForDiamonds()
    {
        // A cost of -1 stops the purchase before any diamonds change.
        if (raceDiamondsCost == -1)
        {
            return;
        }
        const string diamondRewardSource = "Daily Challenge Race Ghost";
        const string diamondContext = "DailyChallenge";
        // Passing a negative amount deducts diamonds. The returned flag says whether the player
        // had enough.
        bool enoughDiamonds = PlayerData.Currencies.AddDiamonds(-raceDiamondsCost, diamondRewardSource, diamondContext, string.Empty, true, true, true);

        // On a shortfall, the instant-buy popup opens for the full price, and onWillRace still
        // receives false so the owner can react.
        if (!enoughDiamonds && instantBuyCurrencyScreen != null)
        {
            instantBuyCurrencyScreen.ShowBuyDiamondsPopup(raceDiamondsCost, null);
        }

        if (onWillRace != null)
        {
            // The wallet event is sent only after a successful deduction, and only when a callback
            // is set.
            if (enoughDiamonds)
            {
                DaltavikWalletUtil.SendWalletEvent(diamondRewardSource);
            }
            onWillRace(enoughDiamonds);
        }
    }

    /// <summary>
    /// Reports success straight away without charging anything.
    /// </summary>
    public void OnClickedRaceForFree()
    {
        if (onWillRace != null)
        {
            onWillRace(true);
        }
    }

    public void OnClickedObserveForAd()
    {
        DaltavikAds.ShowRewardedAd(onWillObserve);
    }

    /// <summary>
    /// Mirrors OnClickedRaceForDiamonds for observing, with its own price and reward source.
    /// </summary>
    public void OnClickedObserveForDiamonds()
    {
        if (observeDiamondsCost == -1)
        {
            return;
        }

        const string diamondRewardSource = "Daily Challenge Observe Ghost";
        const string diamondContext = "DailyChallenge";
        bool enoughDiamonds = PlayerData.Currencies.AddDiamonds(-observeDiamondsCost, diamondRewardSource, diamondContext, string.Empty, true, true, true);

        if (!enoughDiamonds && instantBuyCurrencyScreen != null)
        {
            instantBuyCurrencyScreen.ShowBuyDiamondsPopup(observeDiamondsCost, null);
        }

        if (onWillObserve != null)
        {
            if (enoughDiamonds)
            {
                DaltavikWalletUtil.SendWalletEvent(diamondRewardSource);
            }
            onWillObserve(enoughDiamonds);
        }
    }

    public void OnClickedObserveForFree()
    {
        if (onWillObserve != null)
        {
            onWillObserve(true);
        }
    }

    #endregion UI Callbacks
}
