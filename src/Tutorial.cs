using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The first-run tutorial. A new player (or one whose data says the tutorial was never played)
/// should play it; it becomes active when its first step is shown. Steps only move forward: each
/// ShowStep names the step the tutorial is at and shows that step's dialog (the scene object
/// registered under the step id through SceneContainerObject), HideStep hides it again. The
/// tutorial ends after its last step ("end_tutorial_after_step" in the data sheet): when that
/// step's dialogs are hidden, or a later step is asked for. Ending it saves the player's data with
/// the tutorial marked as played.
/// </summary>
public class Tutorial : Singleton<Tutorial>
{
	private static bool shouldPlay;

	private readonly List<string> showingSteps = new List<string>();

	/// <summary>
	/// The tutorial has still to be played; set for a new player.
	/// </summary>
	public static bool ShouldPlay
	{
		get { return shouldPlay; }
		set
		{
			if (shouldPlay != value && GameController.debugMessagesActive)
			{
				Debug.Log("[TUTORIAL] should play: " + value);
			}
			shouldPlay = value;
		}
	}

	/// <summary>
	/// From the first step shown until the tutorial ends.
	/// </summary>
	public static bool IsActive { get; private set; }

	/// <summary>
	/// The step the tutorial is at; 0 when it is not active.
	/// </summary>
	public static int Step { get; private set; }

	/// <summary>
	/// The id of the step shown last.
	/// </summary>
	public string CurrentStepId { get; private set; }

	private static int LastStep
	{
		get
		{
			int lastStep;
			if (GameController.DataSheet != null && GameController.DataSheet.Settings.TryGetInt(Constants.C_END_TUTORIAL_AFTER_STEP, out lastStep) && lastStep > 0)
			{
				return lastStep;
			}
			return TutorialSteps.LastStep;
		}
	}

	private IEnumerator Start()
	{
		while (GameController.PlayerData == null)
		{
			yield return null;
		}
		if (!GameController.PlayerData.didPlayTutorial && !IsActive)
		{
			ShouldPlay = true;
		}
	}

	/// <summary>
	/// Moves the tutorial to step and shows the dialog stepId. The first step shown starts the
	/// tutorial; a step before the current one is ignored; a step after the last ends it.
	/// </summary>
	public void ShowStep(string stepId, int step)
	{
		if (IsActive && step < Step)
		{
			Debug.LogWarning("[TUTORIAL] step " + step + " (" + stepId + ") comes before the current step " + Step + ".");
			return;
		}
		if (!IsActive)
		{
			if (GameController.PlayerData != null && GameController.PlayerData.didPlayTutorial && !ShouldPlay)
			{
				Debug.LogWarning("[TUTORIAL] the tutorial was played already; step " + stepId + " is not shown.");
				return;
			}
			IsActive = true;
			ShouldPlay = false;
			Debug.Log("[TUTORIAL] started");
		}
		if (step > LastStep)
		{
			Complete();
			return;
		}
		Step = step;
		CurrentStepId = stepId;
		if (!showingSteps.Contains(stepId))
		{
			showingSteps.Add(stepId);
		}
		SetDialogVisible(stepId, true);
		Debug.Log("[TUTORIAL] step " + step + ": " + stepId);
	}

	/// <summary>
	/// Hides the dialog stepId. Once the last step's dialogs are all hidden the tutorial ends.
	/// </summary>
	public void HideStep(string stepId)
	{
		if (stepId == null)
		{
			return;
		}
		bool wasShowing = showingSteps.Remove(stepId);
		SetDialogVisible(stepId, false);
		if (wasShowing && IsActive && Step >= LastStep && showingSteps.Count == 0)
		{
			Complete();
		}
	}

	public void HideCurrentStep()
	{
		HideStep(CurrentStepId);
	}

	/// <summary>
	/// Whether the dialog stepId is shown.
	/// </summary>
	public bool IsShowing(string stepId)
	{
		return showingSteps.Contains(stepId);
	}

	private void Complete()
	{
		for (int i = 0; i < showingSteps.Count; i++)
		{
			SetDialogVisible(showingSteps[i], false);
		}
		showingSteps.Clear();
		CurrentStepId = null;
		IsActive = false;
		ShouldPlay = false;
		Debug.Log("[TUTORIAL] finished after step " + Step);
		Step = 0;
		if (GameController.PlayerData != null)
		{
			GameController.PlayerData.didPlayTutorial = true;
			Singleton<GameController>.Instance.SavePlayerData();
		}
	}

	private static void SetDialogVisible(string stepId, bool visible)
	{
		GameObject dialog = SceneContainerObject.GetReference(stepId);
		if (dialog != null)
		{
			dialog.SetActive(visible);
		}
	}
}
