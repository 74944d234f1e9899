/*
 * Holds achievement identifier strings as const fields; const values are copied into each caller
 * at compile time, so changing one means rebuilding the code that reads it.
 */
using UnityEngine;

public static class GPGSIds {
	/// <summary>
	/// Each field is a plain string constant; nothing here checks the values for uniqueness or
	/// format, so a mistyped or repeated value passes silently.
	/// </summary>
	public const string achievement_perfectionist = "<ACHIEVEMENT_ID_PERFECTIONIST>";
	public const string achievement_first_3_star_race = "<ACHIEVEMENT_ID_FIRST_3_STAR_RACE>";
	public const string achievement_world_1_complete = "<ACHIEVEMENT_ID_WORLD_1_COMPLETE>";
	public const string achievement_first_ride = "<ACHIEVEMENT_ID_FIRST_RIDE>";
	public const string achievement_vip = "<ACHIEVEMENT_ID_VIP>";
	public const string achievement_pimped_my_ride = "<ACHIEVEMENT_ID_PIMPED_MY_RIDE>";
	public const string achievement_diy = "<ACHIEVEMENT_ID_DIY>";
	public const string achievement_bff = "<ACHIEVEMENT_ID_BFF>";
	public const string achievement_1k_collateral_damage = "<ACHIEVEMENT_ID_1K_COLLATERAL_DAMAGE>";
	public const string achievement_better_than_ever = "<ACHIEVEMENT_ID_BETTER_THAN_EVER>";
	public const string achievement_tutorial_complete = "<ACHIEVEMENT_ID_TUTORIAL_COMPLETE>";
	public const string achievement_ugc = "<ACHIEVEMENT_ID_UGC>";
	public const string achievement_1080 = "<ACHIEVEMENT_ID_1080>";
	public const string achievement_world_1_all_star = "<ACHIEVEMENT_ID_WORLD_1_ALL_STAR>";
	public const string achievement_100k = "<ACHIEVEMENT_ID_100K>";
}
