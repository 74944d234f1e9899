/// <summary>
/// Score submission outcomes; None is 0, the rest count from 1.
/// </summary>
public enum DC_SUBMITSCORE_STATUS
{
	None = 0,

	Fail,
	CheckpointFail,
	Timeout,
	Finish
}
