/// <summary>
/// Three cheat states; DisableCheat is 0, the default value.
/// </summary>
public enum CheatStatus
{
	DisableCheat,
	ForcedEnabled,
	ForcedDisabled
}
