/*
 * Registers the editor as the scene singleton, hands its camera to the main camera blender on
 * start, and each frame enables the delete button only while a non-persistent piece is selected.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelEditor : SingleSceneSingleton<LevelEditor>
{
  public Camera Camera;
  public Graphic InputArea;

  [SerializeField]
  private Button deleteButton;

  public Manipulator Manipulator;

  protected override void Awake()
  {
    SetInstance(this);
  }

  private void Start()
  {
    LevelManager.Instance.MainCamera.SetCamera(Camera, 1f, MainCamera.Blender.FadeCurve.Smooth);
  }

  private void Update()
  {
    if (deleteButton)
    {
      if (Piece.Selected != null)
        deleteButton.interactable = !Piece.Selected.Persistent;
      else
        deleteButton.interactable = false;
    }
  }
}
