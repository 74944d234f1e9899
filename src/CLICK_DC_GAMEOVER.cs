/// <summary>
/// Game-over choices: None is 0, followed by Retry, End and Checkpoint.
/// </summary>
public enum CLICK_DC_GAMEOVER
{
	None = 0,
	Retry,
	End,
	Checkpoint
}
