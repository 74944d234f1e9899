/*
 * Identifies reward rows by short code, with numbers grouped into ranges: 1 to 7 for daily
 * rewards, 101 to 117 for achievements and 201 to 203 for challenge leagues, and each member
 * carries an Identifier label.
 */
using UnityEngine;

public enum RewardDataIdentifier : short
{
    [Identifier ("None")] 							            None = 0,
    /// <summary>
    /// Day N Reward has value N, so a day count from 1 to 7 casts directly; for example,
    /// (RewardDataIdentifier)3 is Day3Reward, while 8 has no name.
    /// </summary>
    [Identifier ("Day 1 Reward")] 							    Day1Reward = 1,
    [Identifier ("Day 2 Reward")] 							    Day2Reward = 2,
    [Identifier ("Day 3 Reward")] 							    Day3Reward = 3,
    [Identifier ("Day 4 Reward")] 							    Day4Reward = 4,
    [Identifier ("Day 5 Reward")] 							    Day5Reward = 5,
    [Identifier ("Day 6 Reward")] 							    Day6Reward = 6,
    [Identifier ("Day 7 Reward")] 							    Day7Reward = 7,

    /// <summary>
    /// Achievement codes start at 101, and the gaps between ranges mean that a cast from an
    /// unlisted number such as 50 gives an unnamed value for which Enum.IsDefined returns false.
    /// </summary>
    [Identifier ("Achievement Tutorial complete")] 				AchievementTutorialcomplete = 101,
    [Identifier ("Achievement First 3 Star Race")] 				AchievementFirst3StarRace = 102,
    [Identifier ("Achievement World 1 Complete")] 				AchievementWorld1Complete = 103,
    [Identifier ("Achievement World 1 All Stars")] 				AchievementWorld1AllStars = 104,
    [Identifier ("Achievement VIP")] 					    	AchievementVIP = 105,
    [Identifier ("Achievement First Ride")] 					AchievementFirstRide = 106,
    [Identifier ("Achievement Purchase A Character")] 			AchievementPurchaseACharacter = 107,
    [Identifier ("Achievement Max Out A Ride")]                 AchievementMaxOutARide = 108,
    [Identifier ("Achievement Max Out A Character")] 		    AchievementMaxOutACharacter = 109,
    [Identifier ("Achievement Share Level")] 					AchievementShareLevel = 110,
    [Identifier ("Achievement Finish Shared Level")] 			AchievementFinishSharedLevel = 111,
    [Identifier ("Achievement No Death Finish")]                AchievementNoDeathFinish = 112,
    [Identifier ("Achievement Tripple Flip")]                   AchievementTrippleFlip = 113,
    [Identifier ("Achievement One Hundred Thousand Gold")]      AchievementOneHundredThousandGold = 114,
    [Identifier ("Achievement One Thousand Collateral Damage")] AchievementOneThousandCollateralDamage = 115,
    [Identifier ("Achievement Unlock Silver League")] 		    AchievementUnlockSilverLeague = 116,
    [Identifier ("Achievement Unlock Gold League")] 		    AchievementUnlockGoldLeague = 117,

    /// <summary>
    /// These labels leave out the word Time found in the member names, so label text and member
    /// name differ here.
    /// </summary>
    [Identifier ("Challenge League Bronze")] 					TimeChallengeLeagueBronze = 201,
    [Identifier ("Challenge League Silver")] 					TimeChallengeLeagueSilver = 202,
    [Identifier ("Challenge League Gold")] 					    TimeChallengeLeagueGold = 203
}
