/// <summary>
/// Sex of a rider model. The values match Sex (Female 0, Male 1), so the two compare by their
/// numbers.
/// </summary>
public enum CharacterSex
{
	Female = 0,
	Male = 1
}
