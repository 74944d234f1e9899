public static class CrossGameTypeExtensions
{
	/// <summary>
	/// The path of a cross-promoted game's promo video under the game-specific resources:
	/// "Videos/CrossPromo_" followed by the game type's name.
	/// </summary>
	public static string GetVideoPath(this CrossGameType gameType)
	{
		return "Videos/CrossPromo_" + gameType;
	}
}
