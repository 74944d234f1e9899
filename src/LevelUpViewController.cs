/*
 * Fills the level-up reward screen with a localized title that contains the new player level. When
 * the level-up moved the player into a new daily challenge league, it also shows an extra section
 * for that league. The league reached at the previous level is compared with the current one; if
 * they match, the section is hidden and nothing else runs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public sealed class LevelUpViewController : MultipleRewardsViewController {
    [SerializeField]
    Text textLevelUp;

    [Header("Daily challenge elements.")]
    [SerializeField]
    GameObject dailyChallengeContainer;
    [SerializeField]
    Image levelBackgroundImage;
    [SerializeField]
    Text leagueUnlockedText;
    [SerializeField]
    Text leagueLevelNumberText;
    [SerializeField]
    List<DailyChallengeSpritePair> levelBackgroundSprites = new List<DailyChallengeSpritePair>();

    public override void ViewWillAppear(bool animated) {
        base.ViewWillAppear(animated);

        int playerLevel = this.PlayerData.Experience.PlayerLevel;
        int previousPlayerLevel = this.PlayerData.Experience.PreviousLevel;

        // The translation is a format string whose first placeholder receives the player level.
        string challengeCompletedStr = TSLocalization.GetTranslation("common_levelup_title_txt");
        this.textLevelUp.text = string.Format(challengeCompletedStr, playerLevel);

        // Comparing the highest league unlocked at the previous level with the current one tells
        // whether this level-up crossed a league threshold.
        DailyChallengeLeague previousLeague = DailyChallengeModel.GetHighestUnlockedLeague(previousPlayerLevel);
        DailyChallengeLeague currentLeague = DailyChallengeModel.GetHighestUnlockedLeague();

        bool didUnlockNewLeague = (previousLeague != currentLeague);
        this.dailyChallengeContainer.SetActive(didUnlockNewLeague);

        if(!didUnlockNewLeague) {
            return;
        }

        // We only call set league here, because the view didn't update the view yet and this will do so.
        // If the view has been visible, the ViewDidAppear will get called instead.
        Singleton<DailyChallengeController>.Instance.SetLeague(previousLeague, false);

        string translationKey = DailyChallengeModel.GetLocalizationKey(currentLeague);

        // "League"
        this.leagueUnlockedText.text = string.Format(TSLocalization.GetTranslation("league_unlocked"), TSLocalization.GetTranslation(translationKey));
        this.leagueLevelNumberText.text = playerLevel.ToString();

        // Set the background image for this level.
        Sprite leagueSprite = null;
        // Scans every pair and keeps the last one that matches the previous league and has a
        // sprite; with no match, the image is left without a sprite.
        for(int i = 0; i < this.levelBackgroundSprites.Count; i++) {
            DailyChallengeSpritePair spritePair = this.levelBackgroundSprites[i];
            if(spritePair == null) {
                continue;
            }

            if(spritePair.League != previousLeague || spritePair.sprite == null) {
                continue;
            }

            leagueSprite = spritePair.sprite;
        }

        this.levelBackgroundImage.sprite = leagueSprite;
    }
}
