/// <summary>
/// Converts between SexSpecificType and Sex by name, since their numbers differ.
/// </summary>
public static class SexSpecificTypeExtensions
{
	public static bool IsEnabledForSex(this SexSpecificType type, Sex sex)
	{
		switch (type)
		{
			case SexSpecificType.Male:
				return sex == Sex.Male;
			case SexSpecificType.Female:
				return sex == Sex.Female;
			default:
				return true;
		}
	}
}
