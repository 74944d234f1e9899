/// <summary>
/// Lets the superhero be picked freely once its skin is unlocked. Otherwise picks are allowed until
/// a static counter reaches the "superhero_free_trials" setting; with 3, the fourth check fails.
/// The counter is never saved.
/// </summary>
public static class SuperHeroPowerupSelectionData
{
	private static int timesSelected = 0;

	public static bool AllowSelectSuperHero()
	{
		return GameController.PlayerData.RideUnlocks.HasUnlocked("RI_SuperheroMan_Skin01") || timesSelected < GameController.DataSheet.Settings.GetInt("superhero_free_trials");
	}

	public static void OnSuperHeroSelect()
	{
		timesSelected++;
	}
}
