/// <summary>
/// 16-bit tiers: None 0, Bronze 1, Silver 2, Gold 3.
/// </summary>
public enum DailyDistanceChallengeIdentifier : short
{
	[Identifier("None")]
	None	= 0,

	[Identifier("Bronze")]
	Bronze	= 1,

	[Identifier("Silver")]
	Silver	= 2,

	[Identifier("Gold")]
	Gold	= 3
}
