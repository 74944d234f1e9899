/// <summary>
/// The level creator's list of the best rated shared levels, best first.
/// </summary>
public class LCTopRatedTableViewHandler : LCTableViewHandler
{
	protected override string ListPath
	{
		get { return "ucl/toprated"; }
	}

	protected override NavigateToType Source
	{
		get { return NavigateToType.LevelCreator_TopRated; }
	}
}
