using UnityEngine;
using Xunit;

namespace Tests.Support
{
	/// <summary>
	/// The player as tests ready it, and as last saved on this device.
	/// </summary>
	public static class PlayerSetup
	{
		/// <summary>
		/// Ends the tutorial as the game does when a step past its last one is shown: the player
		/// data is marked as played and saved, and is saved from then on.
		/// </summary>
		public static void FinishTutorial()
		{
			if (Tutorial.ShouldPlay || Tutorial.IsActive || !GameController.PlayerData.didPlayTutorial)
			{
				Singleton<Tutorial>.Instance.ShowStep("tests_done", int.MaxValue);
			}
		}

		/// <summary>
		/// The player data file's text as last saved.
		/// </summary>
		public static string SavedPlayerJson()
		{
			return IOUtil.LoadText(DataManager.playerDataLocalFileName, DataManager.playerDataLocalSubPath);
		}

		public static PlayerData SavedPlayerData()
		{
			string json = SavedPlayerJson();
			Assert.False(string.IsNullOrEmpty(json), "no player data saved");
			return JsonUtility.FromJson<PlayerData>(json);
		}
	}
}
