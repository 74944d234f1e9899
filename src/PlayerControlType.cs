/// <summary>
/// Buttons is 0 and Tilt is 1, both set explicitly, so a stored 0 or 1 maps to these choices and
/// the default is Buttons.
/// </summary>
public enum PlayerControlType
{
    Buttons = 0,
    Tilt = 1
}
