/// <summary>
/// The game type of each mobile build, for comparing with Constants.GAME_TYPE: a platform's value
/// is this build's game type when the build runs on that platform, and none (null) otherwise, so
/// Constants.GAME_TYPE == MobileGameType.Android holds only in the Android build.
/// </summary>
public static class MobileGameType
{
	public static GameType? Android
	{
		get
		{
			if (Constants.OPERATING_TYPE == OperatingType.Android)
			{
				return Constants.GAME_TYPE;
			}
			return null;
		}
	}
}
