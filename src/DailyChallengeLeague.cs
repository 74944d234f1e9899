/// <summary>
/// Bronze, Silver and Gold leagues, numbered 0 to 2 and labelled.
/// </summary>
public enum DailyChallengeLeague
{
	[Identifier("Bronze")]
	Bronze,

	[Identifier("Silver")]
	Silver,

	[Identifier("Gold")]
	Gold
}
