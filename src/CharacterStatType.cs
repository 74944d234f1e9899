/// <summary>
/// Three stat kinds, numbered 0 to 2 in order.
/// </summary>
public enum CharacterStatType
{
	Balance,
	Boost,
	Special
}
