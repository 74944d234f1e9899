/*
 * Caches the attached Camera and registers this component as the scene's single instance.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LevelEditorCamera : SingleSceneSingleton<LevelEditorCamera>
{
  [HideInInspector]
  public Camera levelEditorCamera = null;

  protected override void Awake()
  {
    levelEditorCamera = GetComponent<Camera>();
    SetInstance(this);
  }
}
