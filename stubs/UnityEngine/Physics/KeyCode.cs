// Engine stand-in: KeyCode, the engine's key numbers (the keyboard, mouse and joystick keys).
namespace UnityEngine
{
	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		Space = 32,
		C = 99,
		M = 109,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		LeftShift = 304,
		LeftControl = 306,
		Joystick1Button0 = 350
	}
}
