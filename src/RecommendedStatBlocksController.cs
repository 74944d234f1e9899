/*
 * Fills three stat rows of a selection screen for either a character or a ride. UpdateValues picks
 * the three stats from the selectable's type and reads the player's upgrade level, ad-video flag
 * and gold cost for each stat from PlayerData. It then picks a recommended value, either from the
 * selected level or from the current level, and passes each set to its StatBlocksContainer. Player
 * and sheet data are fetched from GameController on each read.
 */
using UnityEngine;

[System.Serializable]
public class RecommendedStatBlocksController : MonoBehaviour
{
    /// <summary>
    /// Rows one, two and three hold balance, boost and special for characters, and acceleration,
    /// speed and strength for rides.
    /// </summary>
    [SerializeField]
    private StatBlocksContainer statOneBlocks;
    [SerializeField]
    private StatBlocksContainer statTwoBlocks;
    [SerializeField]
    private StatBlocksContainer statThreeBlocks;

    /// <summary>
    /// Reads through GameController on every access instead of storing a reference, so the current
    /// instance is used each time.
    /// </summary>
    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    /// <summary>
    /// Both branches fill the same fifteen locals, so the three UpdateBlocks calls at the end are
    /// identical for characters and rides. checkAgainstRecommended chooses where the target value
    /// comes from, and isVideoAvailable can only turn ad video off, never on.
    /// </summary>
    public void UpdateValues(DataSelectable selectable, bool checkAgainstRecommended, bool isVideoAvailable)
    {
        // A null selectable leaves all three rows showing what they showed before.
        if (selectable == null)
        {
            return;
        }

        // Any selectable that is not a DataCharacter is handled as a ride, here and in
        // PlayerHasUnlockedSelectable.
        bool isCharacterType = selectable is DataCharacter;
        bool hasUnlockedSelectable = PlayerHasUnlockedSelectable(selectable);

        string statOneName, statTwoName, statThreeName;
        int statOneLevel, statTwoLevel, statThreeLevel;
        bool statOneAdVideo, statTwoAdVideo, statThreeAdVideo;
        int statOneGoldCost, statTwoGoldCost, statThreeGoldCost;
        int statOneRecommended, statTwoRecommended, statThreeRecommended;

        if (isCharacterType)
        {
            statOneName = TSLocalization.GetTranslation("menu_charselect_balancing_txt", true);
            statTwoName = TSLocalization.GetTranslation("menu_charselect_boost_txt", true);
            statThreeName = TSLocalization.GetTranslation("menu_charselect_special_txt", true);

            BalanceUpgradeRecord statOneRecord = PlayerData.CharacterUnlocks.GetBalanceRecord(selectable.identifier);
            BoostUpgradeRecord statTwoRecord = PlayerData.CharacterUnlocks.GetBoostRecord(selectable.identifier);
            SpecialUpgradeRecord statThreeRecord = PlayerData.CharacterUnlocks.GetSpecialRecord(selectable.identifier);

            statOneLevel = statOneRecord.upgradeLevel;
            statTwoLevel = statTwoRecord.upgradeLevel;
            statThreeLevel = statThreeRecord.upgradeLevel;

            statOneAdVideo = statOneRecord.allowAdVideo;
            statTwoAdVideo = statTwoRecord.allowAdVideo;
            statThreeAdVideo = statThreeRecord.allowAdVideo;

            statOneGoldCost = statOneRecord.goldCost;
            statTwoGoldCost = statTwoRecord.goldCost;
            statThreeGoldCost = statThreeRecord.goldCost;

            if (checkAgainstRecommended)
            {
                // Recommended values come from the level row whose id is the selected level index,
                // cast to int.
                statOneRecommended = DataSheet.Levels.GetRecommendedBalanceById((int)PlayerData.selectedLevelIndex);
                statTwoRecommended = DataSheet.Levels.GetRecommendedBoostById((int)PlayerData.selectedLevelIndex);
                statThreeRecommended = DataSheet.Levels.GetRecommendedSpecialById((int)PlayerData.selectedLevelIndex);
            }
            else
            {
                // Without the level check, the recommendation equals the current level, so each
                // row compares a value with itself. For example, upgrade level 3 is passed as both
                // level and recommended.
                statOneRecommended = statOneLevel;
                statTwoRecommended = statTwoLevel;
                statThreeRecommended = statThreeLevel;
            }
        }
        else
        {
            statOneName = TSLocalization.GetTranslation("menu_rideselect_acceleration_txt", true);
            statTwoName = TSLocalization.GetTranslation("menu_rideselect_speed_txt", true);
            statThreeName = TSLocalization.GetTranslation("menu_rideselect_strength_txt", true);

            AccelerationUpgradeRecord statOneRecord = PlayerData.RideUnlocks.GetAccelerationRecord(selectable.identifier);
            SpeedUpgradeRecord statTwoRecord = PlayerData.RideUnlocks.GetSpeedRecord(selectable.identifier);
            StrengthUpgradeRecord statThreeRecord = PlayerData.RideUnlocks.GetStrengthRecord(selectable.identifier);

            statOneLevel = statOneRecord.upgradeLevel;
            statTwoLevel = statTwoRecord.upgradeLevel;
            statThreeLevel = statThreeRecord.upgradeLevel;

            statOneAdVideo = statOneRecord.allowAdVideo;
            statTwoAdVideo = statTwoRecord.allowAdVideo;
            statThreeAdVideo = statThreeRecord.allowAdVideo;

            statOneGoldCost = statOneRecord.goldCost;
            statTwoGoldCost = statTwoRecord.goldCost;
            statThreeGoldCost = statThreeRecord.goldCost;

            if (checkAgainstRecommended)
            {
                statOneRecommended = DataSheet.Levels.GetRecommendedAccelerationById((int)PlayerData.selectedLevelIndex);
                statTwoRecommended = DataSheet.Levels.GetRecommendedSpeedById((int)PlayerData.selectedLevelIndex);
                statThreeRecommended = DataSheet.Levels.GetRecommendedStrengthById((int)PlayerData.selectedLevelIndex);
            }
            else
            {
                statOneRecommended = statOneLevel;
                statTwoRecommended = statTwoLevel;
                statThreeRecommended = statThreeLevel;
            }
        }

        // Ad video is offered only when the caller reports a video available and the record also
        // allows it; a false isVideoAvailable clears all three flags.
        if (!isVideoAvailable)
        {
            statOneAdVideo = false;
            statTwoAdVideo = false;
            statThreeAdVideo = false;
        }

        // All three rows receive the same unlocked flag, because unlocking applies to the whole
        // character or ride.
        statOneBlocks.UpdateBlocks(statOneName, statOneLevel, statOneGoldCost, statOneRecommended, hasUnlockedSelectable, statOneAdVideo);
        statTwoBlocks.UpdateBlocks(statTwoName, statTwoLevel, statTwoGoldCost, statTwoRecommended, hasUnlockedSelectable, statTwoAdVideo);
        statThreeBlocks.UpdateBlocks(statThreeName, statThreeLevel, statThreeGoldCost, statThreeRecommended, hasUnlockedSelectable, statThreeAdVideo);
    }

    /// <summary>
    /// Uses the same DataCharacter test as UpdateValues, so a selectable is looked up in
    /// CharacterUnlocks or in RideUnlocks, never both.
    /// </summary>
    private bool PlayerHasUnlockedSelectable(DataSelectable selectable)
    {
        if (selectable is DataCharacter)
        {
            return PlayerData.CharacterUnlocks.HasUnlocked(selectable.identifier);
        }
        else
        {
            return PlayerData.RideUnlocks.HasUnlocked(selectable.identifier);
        }
    }
}
