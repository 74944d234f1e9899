/// <summary>
/// The level creator's list of the newest shared levels, newest first.
/// </summary>
public class LCNewTableViewHandler : LCTableViewHandler
{
	protected override string ListPath
	{
		get { return "ucl/new"; }
	}

	protected override NavigateToType Source
	{
		get { return NavigateToType.LevelCreator_New; }
	}
}
