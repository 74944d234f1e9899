/// <summary>
/// Input schemes; Touch is 0 and so the default.
/// </summary>
public enum ControlType
{
	Touch,
	KeyboardMouse,
	Gamepad
}
