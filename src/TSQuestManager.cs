using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the active quests and runs their life: progress is added until a quest reaches its
/// target, which completes it once (OnUserCompletedQuest, then a clue if the game allows one); a
/// completed quest's reward is claimed once, which takes the quest off the list. The game decides
/// which quests come (RenewQuests, GenerateQuest, TryReplaceQuest), when a clue is earned and
/// whether a claim goes through, and saves its own state beside the quests (LoadSub, SaveSub).
/// </summary>
public abstract class TSQuestManager<TQuest, TData, TManagerSave, TQuestSave>
	where TQuest : TSQuest<TData, TQuestSave>
	where TManagerSave : TSQuestManagerSaveData<TQuestSave>
	where TQuestSave : TSQuestSaveData
{
	/// <summary>
	/// A fraction this close to 1 counts as the target reached, so that adding 1/7 seven times
	/// completes a quest despite float rounding.
	/// </summary>
	private const float completionTolerance = 0.0001f;

	protected List<TQuest> quests = new List<TQuest>();

	/// <summary>
	/// Raised once for a quest, when its progress reaches the target.
	/// </summary>
	public event Action<TQuest> OnUserCompletedQuest;

	protected TSQuestManager()
	{
	}

	/// <summary>
	/// The active quests themselves (not a copy), completed but unclaimed ones included.
	/// </summary>
	public List<TQuest> GetAllQuests()
	{
		return this.quests;
	}

	protected void AddQuest(TQuest quest)
	{
		if (quest != null)
		{
			this.quests.Add(quest);
		}
	}

	private TQuest FindQuest(string identifier)
	{
		for (int i = 0; i < this.quests.Count; i++)
		{
			TQuest quest = this.quests[i];
			if (quest != null && quest.Identifier == identifier)
			{
				return quest;
			}
		}
		return null;
	}

	#region Progress

	/// <summary>
	/// Adds a fraction of the target to the active quest with this identifier. Progress stays
	/// between 0 and 1; a quest that has reached its target takes no more. Reaching the target
	/// raises OnUserCompletedQuest and then asks for a clue (CanIncrementAmountOfClues).
	/// </summary>
	public void AddProgress(string identifier, float progress)
	{
		TQuest quest = FindQuest(identifier);
		if (quest == null || quest.HasReachedTarget || float.IsNaN(progress))
		{
			return;
		}

		float newProgress = Mathf.Clamp01(quest.Progress + progress);
		if (newProgress >= 1.0f - completionTolerance)
		{
			newProgress = 1.0f;
		}
		quest.Progress = newProgress;

		if (quest.HasReachedTarget)
		{
			if (OnUserCompletedQuest != null)
			{
				OnUserCompletedQuest(quest);
			}

			CanIncrementAmountOfClues();
		}
	}

	#endregion

	#region Rewards

	/// <summary>
	/// Claims the reward of the active quest with this identifier: only a quest that has reached
	/// its target, and only when TryClaimQuestRewardSub agrees. A claimed quest leaves the active
	/// list, so its reward can be claimed once. The caller grants the reward on true.
	/// </summary>
	public bool TryClaimQuestReward(string identifier)
	{
		TQuest quest = FindQuest(identifier);
		if (quest == null || !quest.HasReachedTarget)
		{
			return false;
		}

		if (!TryClaimQuestRewardSub(quest))
		{
			return false;
		}

		this.quests.Remove(quest);
		return true;
	}

	/// <summary>
	/// The game's say on a claim of a completed quest.
	/// </summary>
	protected abstract bool TryClaimQuestRewardSub(TQuest quest);

	/// <summary>
	/// Whether enough clues are gathered for the grand prize.
	/// </summary>
	protected abstract bool HasEnoughClues();

	/// <summary>
	/// Asked when a quest is completed: true when a clue is earned for it (the game counts it).
	/// </summary>
	protected abstract bool CanIncrementAmountOfClues();

	#endregion

	#region Quest generation

	/// <summary>
	/// Brings the active quests up to the game's number.
	/// </summary>
	public abstract void RenewQuests();

	/// <summary>
	/// A new quest for the active list, or null when none can be made now.
	/// </summary>
	protected abstract TQuest GenerateQuest();

	public abstract bool CanReplaceQuest();

	/// <summary>
	/// Replaces the active quest with this identifier; true when the replacement was made.
	/// </summary>
	public abstract bool TryReplaceQuest(string identifier);

	#endregion

	#region Save & Load

	/// <summary>
	/// Replaces the active quests with the saved ones, then lets the game load its own state. A
	/// saved quest that can no longer be built (its record is gone from the data sheet) is left
	/// out.
	/// </summary>
	public void Load(TManagerSave saveData)
	{
		this.quests.Clear();
		if (saveData == null)
		{
			return;
		}

		if (saveData.quests != null)
		{
			for (int i = 0; i < saveData.quests.Count; i++)
			{
				TQuestSave questSaveData = saveData.quests[i];
				if (questSaveData == null || string.IsNullOrEmpty(questSaveData.identifier))
				{
					continue;
				}

				TQuest quest = null;
				try
				{
					quest = LoadQuest(questSaveData);
				}
				catch (Exception e)
				{
					Debug.LogWarningFormat("Saved quest {0} could not be loaded and is left out: {1}", questSaveData.identifier, e.Message);
				}

				if (quest != null)
				{
					this.quests.Add(quest);
				}
			}
		}

		LoadSub(saveData);
	}

	/// <summary>
	/// The game's save data with the active quests in it.
	/// </summary>
	public TManagerSave Save()
	{
		TManagerSave saveData = SaveSub();
		saveData.quests = new List<TQuestSave>(this.quests.Count);
		for (int i = 0; i < this.quests.Count; i++)
		{
			if (this.quests[i] != null)
			{
				saveData.quests.Add(this.quests[i].Serialize());
			}
		}
		return saveData;
	}

	/// <summary>
	/// Builds an active quest from its save data.
	/// </summary>
	protected abstract TQuest LoadQuest(TQuestSave saveData);

	/// <summary>
	/// Loads the game's own state; runs after the quests are loaded.
	/// </summary>
	protected abstract void LoadSub(TManagerSave saveData);

	/// <summary>
	/// Creates the save data with the game's own state. The quests are filled in by Save.
	/// </summary>
	protected abstract TManagerSave SaveSub();

	#endregion
}
