/// <summary>
/// Scene changes behind a loading screen. The game's objects ask whether one is under way
/// (IsLoading) and whether their scene was reached through one rather than started directly
/// (IsLoadingFromOtherScene). The game changes scenes through TSSceneManager and the engine's
/// SceneManager, without a loading screen, so neither is ever true.
/// </summary>
public static class LoadSceneLoader
{
	public static bool IsLoading
	{
		get { return false; }
	}

	public static bool IsLoadingFromOtherScene
	{
		get { return false; }
	}
}
