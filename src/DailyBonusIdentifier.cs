/// <summary>
/// Daily bonus days stored as 16-bit values: None is 0, and Day1 to Day7 equal their day number.
/// </summary>
public enum DailyBonusIdentifier : short
{
	[Identifier("None")]
	None	= 0,

	[Identifier("Day 1")]
	Day1	= 1,

	[Identifier("Day 2")]
	Day2	= 2,

	[Identifier("Day 3")]
	Day3	= 3,

	[Identifier("Day 4")]
	Day4	= 4,

	[Identifier("Day 5")]
	Day5	= 5,

	[Identifier("Day 6")]
	Day6	= 6,

	[Identifier("Day 7")]
	Day7	= 7
}
