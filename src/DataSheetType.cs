/*
 * Names data sheets, and each member is tagged with an upper-case Identifier label; values run
 * implicitly from DailyBonus at 0 to StrengthUpgrade at 10.
 */
using UnityEngine;


public enum DataSheetType
{
    [Identifier ("DAILY BONUS")] 		DailyBonus,
    [Identifier ("ACHIEVEMENTS")] 		Achievement,
    [Identifier ("REWARD DATA")]	    RewardData,
	/// <summary>
	/// These two labels end in LEAGUE, which the member names leave out.
	/// </summary>
	[Identifier ("DAILY DISTANCE CHALLENGE LEAGUE")] DailyDistanceChallenge,
	[Identifier ("DAILY SCORE CHALLENGE LEAGUE")] 	DailyScoreChallenge,
    [Identifier ("SPECIAL UPGRADES")]
	SpecialUpgrade,
	[Identifier ("SPEED UPGRADES")]
	SpeedUpgrade,
	[Identifier ("ACCELERATION UPGRADES")]
	AccelerationUpgrade,
	[Identifier ("BALANCE UPGRADES")]
	BalanceUpgrade,
	[Identifier ("BOOST UPGRADES")]
	BoostUpgrade,
	[Identifier ("STRENGTH UPGRADES")]
	StrengthUpgrade
}
