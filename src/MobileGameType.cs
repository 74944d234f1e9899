/// <summary>
/// The game type of the build made for each mobile platform.
/// </summary>
public static class MobileGameType
{
	/// <summary>
	/// The game type published for Android.
	/// </summary>
	public const GameType Android = GameType.ThrillRush;
}
