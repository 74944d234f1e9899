using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class TriggerableTutorial : Triggerable
{
    [SerializeField] private string stepId;
    [SerializeField] private int requiredTutorialState;

    private bool didShow;

    private void OnTriggerEnter(Collider other)
    {
        // Fires at most once per instance, even when no step was shown.
        if (didShow)
        {
            return;
        }
        // The step is shown only at the required tutorial state, and passes the state that follows
        // it.
        if (Tutorial.Step == requiredTutorialState)
        {
            Singleton<Tutorial>.Instance.ShowStep(stepId, requiredTutorialState + 1);
        }
        else if (Constants.IS_EDITOR && SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor)
        {
            StartCoroutine(FakeLevelEditorShow());
        }

        didShow = true;
    }

    private IEnumerator FakeLevelEditorShow()
    {
        // this is just here to test out the event so you will see a paused game when playing instead can just see the message displayes at the top
        GameController.PauseGame();

        yield return new WaitForSecondsRealtime(1f);

        GameController.ResumeGame();
    }

    private void OnGUI()
    {
        // The label shows during any pause after this trigger has fired in the level editor.
        if (GameController.IsPaused && didShow && SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor)
        {
            GUIStyle style = new GUIStyle();
            style.fontSize = 50;
            GUI.Label(new Rect(0, 100, 800, 100), "TUTORIAL MESSAGE TRIGGERED", style);
        }
    }
}
