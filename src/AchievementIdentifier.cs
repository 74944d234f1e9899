/// <summary>
/// Achievements stored as 16-bit numbers, each with an Identifier display label. Every value is
/// given explicitly, so a member's number does not follow from where it is declared.
/// </summary>
public enum AchievementIdentifier : short
{
	[Identifier("None")]
	None						= 0,

	[Identifier("Tutorial complete")]
	Tutorialcomplete			= 1,

	[Identifier("First 3 Star Race")]
	First3StarRace				= 2,

	[Identifier("World 1 Complete")]
	World1Complete				= 3,

	[Identifier("World 1 All Stars")]
	World1AllStars				= 4,

	[Identifier("VIP")]
	VIP							= 5,

	[Identifier("First Ride")]
	FirstRide					= 6,

	/// <summary>
	/// The label text here differs from the member name.
	/// </summary>
	[Identifier("First Character")]
	PurchaseACharacter			= 7,

	/// <summary>
	/// This member holds 18 although it is listed between 7 and 8. Stored data and comparisons use
	/// 18, not its position in the list.
	/// </summary>
	[Identifier("Guacamole Master")]
	Special_GuacamoleMaster		= 18,

	[Identifier("Max Out A Ride")]
	MaxOutARide					= 8,

	[Identifier("Max Out A Character")]
	MaxOutACharacter			= 9,

	[Identifier("Share Level")]
	ShareLevel					= 10,

	[Identifier("Finish Shared Level")]
	FinishSharedLevel			= 11,

	[Identifier("No Death Finish")]
	NoDeathFinish				= 12,

	[Identifier("Tripple Flip")]
	TrippleFlip					= 13,

	[Identifier("One Hundred Thousand Gold")]
	OneHundredThousandGold		= 14,

	[Identifier("One Thousand Collateral Damage")]
	OneThousandCollateralDamage	= 15,

	[Identifier("Unlock Silver League")]
	UnlockSilverLeague			= 16,

	[Identifier("Unlock Gold League")]
	UnlockGoldLeague			= 17
}
