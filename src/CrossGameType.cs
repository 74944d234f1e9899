/// <summary>
/// Int-backed cross-game kinds with explicit values; None is zero.
/// </summary>
public enum CrossGameType :int
{
	None			= 0,
	USA				= 1,
	Original		= 2,
	ThrillRush		= 3,
	MyDolphinShow	= 4,
	TrollFaceQuest	= 5
}
