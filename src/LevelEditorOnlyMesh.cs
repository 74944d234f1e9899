/*
 * Hides its renderers for good outside the level editor; inside it, it shows them only while the
 * editor is not in testing mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelEditorOnlyMesh : MonoBehaviour
{
  [SerializeField]
  private List<MeshRenderer> renderers = new List<MeshRenderer>();

  /// <summary>
  /// Null until the first editor check, so the first FixedUpdate always applies the renderer state.
  /// </summary>
  private bool? previousTestingState;

  private bool isEnabled = true;

  private void FixedUpdate()
  {

    if (!isEnabled)
    {
      return;
    }

    if (!LevelManager.Instance.IsLevelEditor)
    {
      for (int i = 0; i < renderers.Count; i++)
      {
        renderers[i].enabled = false;
      }
      isEnabled = false;
      return;
    }

    bool newState = LevelManager.Instance.IsLevelEditorTesting;

    if (newState != previousTestingState)
    {
      previousTestingState = newState;

      for (int i = 0; i < renderers.Count; i++)
      {
        renderers[i].enabled = !newState;
      }
    }
  }
}
