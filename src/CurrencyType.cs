/// <summary>
/// Currency kinds with explicit int values and lowercase Identifier labels.
/// </summary>
public enum CurrencyType : int
{
	[Identifier("gold")]
	Gold		= 0,

	[Identifier("diamond")]
	Diamonds	= 1,

	[Identifier("xp")]
	XP			= 2
}
