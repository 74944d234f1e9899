/*
 * Decides which start button the level selection screen shows and what happens when the player
 * presses start. UpdateDisplay stores the level selection type and calls UpdateStartButton, which
 * checks whether the selected character and ride meet the level's recommended stats and shows the
 * green or red button. Those results stay in fields that OnStartLevelButtonClicked reads later. A
 * start press may first be turned into a try-out offer for a forced or recommended ride or
 * character; otherwise it sets the ignoreButtons latch and starts the game mode that matches the
 * type. UpdateStartButton and OnStartLevelButtonClicked do nothing until Init supplies the
 * selection view controller.
 */
using UnityEngine;
using UnityEngine.UI;
using TSGUI;

public class SelectionStartController : MonoBehaviour
{
    [Header("Start buttons")]

    [SerializeField]
    private GameObject greenStartButtonGameObject;

    [SerializeField]
    private GameObject redStartButtonGameObject;

    [SerializeField]
    private GameObject goldDailyChallengeStartButtonGameObject;

    [SerializeField]
    private Text anteAmountLabel;

    [Header("External elements")]

    [SerializeField]
    private SelectWorldViewController selectWorldViewController;

    [SerializeField]
    private IAPInstantBuyCurrencyPopupView instantBuyCurrencyPopup;

    /// <summary>
    /// Written by UpdateStartButton and read by OnStartLevelButtonClicked, so the start press uses
    /// the result of the last button update.
    /// </summary>
    private bool hasRecommendedStats = false;
    private bool charRecommended = false;
    private bool rideRecommended = false;

    /// <summary>
    /// Set by the first start press that gets past the try-out checks, so repeated taps cannot
    /// start a mode twice; within this class only ShowWorldViewController clears it.
    /// </summary>
    private bool ignoreButtons = false;

    private SelectionViewController selectionViewController;

    private LevelSelectionType currentType;

    private int dailyChallengeAnteAmount = -1;

    private ParsedDataSheet DataSheet
    {
        get { return global::GameController.DataSheet; }
    }

    private PlayerData PlayerData
    {
        get { return global::GameController.PlayerData; }
    }

    private GameController GameController
    {
        get { return Singleton<GameController>.Instance; }
    }

    public void Init(SelectionViewController selectionViewController)
    {
        this.selectionViewController = selectionViewController;
    }

    public void UpdateStartButton()
    {
        if (selectionViewController == null)
        {
            return;
        }

        string charId = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        string rideId = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        // Both checks use the currently selected level index, so the result changes when the
        // player picks another level, character or ride.
        charRecommended = DataSheet.Characters.CheckRecommendedStats(charId, (int)PlayerData.selectedLevelIndex);
        rideRecommended = DataSheet.Rides.CheckRecommendedStats(rideId, (int)PlayerData.selectedLevelIndex);

        hasRecommendedStats = charRecommended && rideRecommended;

        // Any other type, such as UserCreated or LevelEditorEdit, counts as meeting the stats and
        // so always gets the green button.
        if (currentType != LevelSelectionType.Normal && currentType != LevelSelectionType.DailyChallenge && currentType != LevelSelectionType.Endless)
        {
            hasRecommendedStats = true;
        }

        if (Tutorial.IsActive)
        {
            hasRecommendedStats = true;
        }

        // Hiding all three first leaves exactly one of green or red active. The gold daily
        // challenge button stays hidden on this path.
        greenStartButtonGameObject.SetActive(false);
        redStartButtonGameObject.SetActive(false);
        goldDailyChallengeStartButtonGameObject.SetActive(false);

        greenStartButtonGameObject.SetActive(hasRecommendedStats);
        redStartButtonGameObject.SetActive(!hasRecommendedStats);
    }

    private void ShowInstantBuyDiamondsPopup(int nrOfDiamonds)
    {
        if (instantBuyCurrencyPopup != null)
        {
            // Does nothing when no popup is assigned in the inspector; the second argument is
            // passed as null.
            instantBuyCurrencyPopup.ShowBuyDiamondsPopup(nrOfDiamonds, null);
        }
    }

    public void UpdateDisplay(LevelSelectionType levelSelectedType, bool forced)
    {
        currentType = levelSelectedType;
            if (selectionViewController != null)
            {
                UpdateStartButton();
            }
    }

    /// <summary>
    /// The video, normal and gold handlers all start with the stats check enabled.
    /// </summary>
    public void OnStartLevelButtonVideoClicked()
    {
        OnStartLevelButtonClicked();
    }

    public void OnStartLevelButtonNormalClicked()
    {
        OnStartLevelButtonClicked();
    }

    public void OnStartDailyChallengeWithGoldButtonClicked()
    {
        OnStartLevelButtonClicked();
    }

    public void OnStartLevelButtonClicked(bool skipRecommendedStatsCheck = false)
    {
        if (selectionViewController == null)
        {
            return;
        }

        if (!skipRecommendedStatsCheck)
        {
            // A try-out that is already running skips both offer checks, so the player goes
            // straight to the start.
            skipRecommendedStatsCheck = !string.IsNullOrEmpty(PlayerData.TryOuts.CurrentTryingOutIdentifier);
        }

        //Check if we should show a "forced" recommended ride/character
        if (!skipRecommendedStatsCheck)
        {
            // A setting of -1 turns the forced offer off. The offer is also skipped once the
            // player has used the forced try-out today.
            int showForcedRecommendedRideOrCharacterAfterXLevels = DataSheet.Settings.GetInt("show_forced_recommended_ride_or_character_after_levels");

            bool showForcedRecommendedTryoutNow = false;
            string forcedRecommendedRideOrCharacterId = string.Empty;

            if (showForcedRecommendedRideOrCharacterAfterXLevels != -1 && !PlayerData.HasUsedForcedTryoutToday)
            {
                // Despite the local names, these hold the male and female forced ids, and either
                // one may be a ride or a character. Both ids are looked up in both unlock lists,
                // so owning either one blocks the forced offer.
                string rideId = DataSheet.Settings.Get("forced_recommended_ride_or_character_male");
                string charId = DataSheet.Settings.Get("forced_recommended_ride_or_character_female");
                bool hasRide = PlayerData.RideUnlocks.HasUnlocked(rideId) || PlayerData.RideUnlocks.HasUnlocked(charId);
                bool hasCharacter = PlayerData.CharacterUnlocks.HasUnlocked(rideId) || PlayerData.CharacterUnlocks.HasUnlocked(charId);

                Sex sex = PlayerData.CharacterSkinSelections.GetSelectedSex();

                if (sex == Sex.Male)
                {
                    forcedRecommendedRideOrCharacterId = rideId;
                }
                else
                {
                    forcedRecommendedRideOrCharacterId = charId;
                }

                if (!hasRide && !hasCharacter)
                {
                    // With a setting of 5, the offer appears when the normal race start count is
                    // 5, 10, 15 and so on, but never at 0.
                    showForcedRecommendedTryoutNow = (PlayerData.NumberOfTimesStartedNormalRace % showForcedRecommendedRideOrCharacterAfterXLevels) == 0
                       && PlayerData.NumberOfTimesStartedNormalRace != 0;
                }
            }

            if (showForcedRecommendedTryoutNow)
            {
                // The id is classified by IdentifierUtil; anything that is not a character id is
                // shown as a ride. The true argument marks the offer as forced.
                if (IdentifierUtil.IsCharacterId(forcedRecommendedRideOrCharacterId))
                {
                    selectionViewController.ShowTryOutRecommendedCharacter(forcedRecommendedRideOrCharacterId, PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier, true);
                }
                else
                {
                    selectionViewController.ShowTryOutRecommendedRide(forcedRecommendedRideOrCharacterId, true);
                }
                return;
            }

            //Check if we should show a recommended ride/character to the player
            if (!hasRecommendedStats)
            {
                // Uses the per-item flags cached by UpdateStartButton. The ride offer wins over
                // the character offer, and each one is shown only when the item exists in the data
                // sheet and the player does not own it.
                Sex sex = PlayerData.CharacterSkinSelections.GetSelectedSex();
                string recommendedRideId = DataSheet.Levels.GetRecommendedRideById((int)PlayerData.selectedLevelIndex);
                forcedRecommendedRideOrCharacterId = sex == Sex.Male ? DataSheet.Levels.GetRecommendedMaleCharacterById((int)PlayerData.selectedLevelIndex) : DataSheet.Levels.GetRecommendedFemaleCharacterById((int)PlayerData.selectedLevelIndex);
                bool recomendedRideExists = DataSheet.Rides.HasRide(recommendedRideId);
                bool recomendedCharacterExists = DataSheet.Characters.HasCharacter(forcedRecommendedRideOrCharacterId);

                // An item counts as owned when the unlock lookup returns a non-null entry.
                bool hasRide = (PlayerData.RideUnlocks.GetRideById(recommendedRideId) == null) == false;
                bool hasCharacter = (PlayerData.CharacterUnlocks.GetCharacterById(forcedRecommendedRideOrCharacterId) == null) == false;

                if ((!rideRecommended && !hasRide) && recomendedRideExists)
                {
                    selectionViewController.ShowTryOutRecommendedRide(recommendedRideId, false);
                    return;
                }
                else if ((!charRecommended && !hasCharacter) && recomendedCharacterExists)
                {
                    selectionViewController.ShowTryOutRecommendedCharacter(forcedRecommendedRideOrCharacterId, PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier, false);
                    return;
                }
            }
        }

        // This sits after the offers, so try-out offers can still be shown while the latch is set;
        // only an actual start is blocked.
        if (ignoreButtons)
        {
            return;
        }

        ignoreButtons = true;

        if (currentType != LevelSelectionType.LevelEditorCreate)
        {
            // Counted for every type except LevelEditorCreate, before the mode starts.
            PlayerData.normalFreeStartCounter += 1;
        }

        switch (currentType)
        {
            case LevelSelectionType.Normal:
                GameController.InitializeNormalGameMode();
                GameController.StartCampaignGameFromMenu();
                break;
            case LevelSelectionType.DailyChallenge:
                GameController.InitializeDailyChallengeGameMode();
                GameController.StartCampaignGameFromMenu();
                break;
            case LevelSelectionType.UserCreated:
                GameController.InitializeUserCreatedGameMode();
                GameController.LoadUserCreatedScene(true, true);
                break;
            // Takes the same path as UserCreated here.
            case LevelSelectionType.UserCreatedNoAd:
                GameController.InitializeUserCreatedGameMode();
                GameController.LoadUserCreatedScene(true, true);
                break;
            case LevelSelectionType.LevelEditorCreate:
                GameController.InitializeUserCreatedGameMode();
                // Instead of loading a scene, this pushes the world picker, and that call also
                // clears ignoreButtons.
                ShowWorldViewController();
                break;
            case LevelSelectionType.LevelEditorEdit:
                GameController.InitializeUserCreatedGameMode();
                GameController.LoadGameEditorScene(true, true);
                break;
        }
    }

    public void ShowWorldViewController()
    {
        // Cleared before the push, so the start button responds again even when the push is
        // skipped because a transition is in progress or no world view is assigned.
        ignoreButtons = false;

        if (selectWorldViewController != null && selectionViewController.NavigationController != null && !selectionViewController.NavigationController.IsInTransition)
        {
            selectionViewController.NavigationController.PushViewController(selectWorldViewController, true);
        }
    }
}
