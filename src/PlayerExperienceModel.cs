/*
 * Tracks experience points and derives the level and progress toward the next level from the data
 * sheet's user-level table. AddExperience adds XP, feeds quest progress and clamps at the maximum
 * level XP. When the derived level rises, it calls OnPlayerLevelUp, which updates quests, league
 * achievements and analytics and grants a reward. A non-serialized snapshot of earlier XP lets
 * callers compare before and after. A static event tells listeners the current level and progress.
 * Merge keeps the copy with more XP.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using URC.Analytics;

[Serializable]
public class PlayerExperienceModel
{
	public delegate void OnUserLevelUpdateHandler (int playerLevel, float nextLevelProgress);
	/// <summary>
	/// Static, so one event is shared by all instances; AddExperience, Merge and the manual raise
	/// method all fire it.
	/// </summary>
	public static event OnUserLevelUpdateHandler onUserLevelDataUpdated;

	[NonSerialized]
	public int previousExperience;

	public PlayerExperience data = new PlayerExperience ();
	public int PreviousLevel=1;

	

	private ParsedDataSheet DataSheet {
		get { return GameController.DataSheet; }
	}

	private URQuestManager QuestManager {
		get { return GameController.QuestManager; }
	}


	public int PlayerLevel {
		get { 
			DataUserLevel level = DataSheet.UserLevels.GetUserLevelByXP (data.experience);
			return level.level;
		}
	}

	public int PreviousXPPlayerLevel {
		get { 
			DataUserLevel level = DataSheet.UserLevels.GetUserLevelByXP (previousExperience);
			return level.level;
		}
	}

	public float NextLevelProgress {
		get { 
			return DataSheet.UserLevels.GetNextLevelProgressByXP (data.experience);
		}
	}

    public float PreviousXPLevelProgress
    {
        get
        {
            return DataSheet.UserLevels.GetNextLevelProgressByXP(previousExperience);
        }
    }



	#region ADD EXPERIENCE

	/// <summary>
	/// Order matters. The snapshot is taken first. PreviousLevel is set before OnPlayerLevelUp,
	/// which reads it to detect a league change.
	/// </summary>
	public void AddExperience (int xp, bool checkLevelUp = true, bool updateVisually = true)
	{

		previousExperience = this.data.experience;

		// At or above the maximum level nothing is added and no quest progress is counted; only
		// the snapshot is updated.
		if (this.PlayerLevel >= DataSheet.UserLevels.MaximumLevel) { // already haslevel so waste of time to calculate. return
			return;
		}
		// Only positive amounts count toward XP quests; negative amounts still change the total.
		if (xp > 0) {
			QuestManager.AddProgressForType (QuestType.XP, xp);
		}

		// Without a level check the XP is added unclamped, and no level-up or update event fires.
		if (!checkLevelUp) {
			this.data.experience += xp;
			return;
		}
	
		int oldLevel = PlayerLevel;
		this.data.experience += xp;
		// Example: maximum XP 5000, current 4900 and xp 300 gives 5200, clamped to 5000.
		if (this.data.experience > DataSheet.UserLevels.MaximumLevelXP) {
			this.data.experience = DataSheet.UserLevels.MaximumLevelXP;
		}


		PreviousLevel =oldLevel;
		// Called once per AddExperience even when several levels are crossed at once.
		if (PlayerLevel > oldLevel) {
			OnPlayerLevelUp ();
		}

		if (updateVisually && onUserLevelDataUpdated != null) {
			onUserLevelDataUpdated (PlayerLevel, NextLevelProgress);
		}
	}

	public void OnPlayerLevelUp ()
	{
		// Resetting the snapshot to the current XP means a later CheckLevelUpManually does not
		// report this level-up again.
		previousExperience = this.data.experience;

		bool isMenu = TSSceneManager.IsActiveScene ("MainMenu");
		string levelIdentifier = isMenu ? "Menu" : "Ingame";
			
		QuestManager.AddProgressForType (QuestType.RANK);

		DailyChallengeLeague previousLeague = DailyChallengeModel.GetHighestUnlockedLeague (PreviousLevel);
		DailyChallengeLeague currentLeague = DailyChallengeModel.GetHighestUnlockedLeague (PlayerLevel);
		// Only a move into Silver or Gold sets an achievement here; other leagues change nothing.
		if (previousLeague != currentLeague) {
			switch (currentLeague) {
			case DailyChallengeLeague.Silver:
				Singleton<SocialAchievements>.Instance.SetAchievementProgress (AchievementIdentifier.UnlockSilverLeague, 100);
				break;

			case DailyChallengeLeague.Gold:
				Singleton<SocialAchievements>.Instance.SetAchievementProgress (AchievementIdentifier.UnlockGoldLeague, 100);
				break;
			}
		}


		DaltavikEvents.TrackPlayerLevelUpEvent (PlayerLevel);
		UREvents.TrackLevelUp (PlayerLevel);

		SingleSceneSingleton<RewardManager>.Instance.Reward (RewardSource.LevelUp, levelIdentifier);
	}

	#endregion
	#region UTIL

	public bool IsAtMaxLevel ()
	{
		return this.PlayerLevel == DataSheet.UserLevels.MaximumLevel;
	}

	/// <summary>
	/// With forceCheck false, a zero snapshot returns false. Otherwise the method reports whether
	/// the current level is above the level at the snapshot XP.
	/// </summary>
	public bool CheckLevelUpManually (bool forceCheck = true)
	{
		if (!forceCheck && previousExperience == 0) {
			return false;
		} else {
			DataUserLevel oldLevelTuple = DataSheet.UserLevels.GetUserLevelByXP (previousExperience);
			int playerLevel = oldLevelTuple.level;
			return PlayerLevel > playerLevel;
		}
	}

	public void RaiseUpdateUserLevelEventManually ()
	{
		if (onUserLevelDataUpdated != null) {
			onUserLevelDataUpdated (PlayerLevel, NextLevelProgress);
		}
	}
	#endregion
	#region PLAYER DATA MERGING

	/// <summary>
	/// Higher XP wins, ties go to the primary, and PreviousLevel comes from the same copy. Example:
	/// primary 1200 and secondary 900 keep 1200. The snapshot always comes from the primary, and
	/// the static event fires for the merged result.
	/// </summary>
	public static PlayerExperienceModel Merge (PlayerExperienceModel primary, PlayerExperienceModel secondary)
	{
		PlayerExperienceModel merged = new PlayerExperienceModel ();

		if (primary.data.experience >= secondary.data.experience) {
			merged.data.experience = primary.data.experience;
			merged.PreviousLevel = primary.PreviousLevel;
		} else {
			merged.data.experience = secondary.data.experience;
			merged.PreviousLevel = secondary.PreviousLevel;
		}

		// Validate player level
		if (merged.PlayerLevel >= GameController.DataSheet.UserLevels.MaximumLevel) {
			merged.data.experience = GameController.DataSheet.UserLevels.MaximumLevelXP;
		}

		merged.previousExperience = primary.previousExperience;
		if (onUserLevelDataUpdated != null) {
			onUserLevelDataUpdated (merged.PlayerLevel, merged.NextLevelProgress);
		}
		return merged;
	}

	#endregion
}
