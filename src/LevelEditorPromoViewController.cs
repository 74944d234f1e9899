/*
 * Shows a promo image for the level editor, loading the texture through ResourceLoader when the
 * view appears and releasing it when the view disappears or is destroyed. While visible it turns
 * the pack highlight effect off, and it turns the effect back on when leaving. Play backs out of
 * this view and loads the editor scene with no local track selected; No Thanks only backs out.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using UnityEngine.UI;
using TSGUI;

public sealed class LevelEditorPromoViewController : TSViewController
{
  #region Inspector

  [SerializeField]
  private RawImage imageLevelEditorPromo;

  #endregion Inspector

  #region Public

  private PlayerData PlayerData { get { return GameController.PlayerData; } }
  private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

  #endregion Public

  #region Private

  private Texture2D loadedImage;

  #endregion Private

  #region Unity

  /// <summary>
  /// Called when view will appear and is followed by a call to ViewDidAppear.
  /// </summary>
  public override void ViewWillAppear(bool animated)
  {
    base.ViewWillAppear(animated);

    if (loadedImage == null)
    {
      LoadImage();
    }

    PackHighlightEffect.SetHighlightEffect(false);
  }

  /// <summary>
  /// Called when view did appear.
  /// </summary>
  public override void ViewDidAppear(bool animated)
  {
    base.ViewDidAppear(animated);
    UREvents.SetCurrentScreen("Level Editor Promo");
  }

  /// <summary>
  /// Called when view did disappear.
  /// </summary>
  public override void ViewDidDisappear(bool animated)
  {
    if (loadedImage != null)
    {
      UnloadImage();
    }

    PackHighlightEffect.SetHighlightEffect(true);
    base.ViewDidDisappear(animated);
  }

  private void OnDestroy()
  {
    if (loadedImage != null)
    {
      UnloadImage();
    }
  }

  #endregion Unity

  #region Private functions

  private void LoadImage()
  {
    UnloadImage();

    Singleton<ResourceLoader>.Instance.Load("GUI/level_editor_image", OnImageLoaded);
  }

  /// <summary>
  /// A loaded object that is not a Texture2D becomes null through the as cast, and that null is
  /// assigned as the image's texture.
  /// </summary>
  private void OnImageLoaded(UnityEngine.Object loadedObj)
  {
    if (loadedObj != null)
    {
      loadedImage = loadedObj as Texture2D;
      imageLevelEditorPromo.texture = loadedImage;
    }
  }

  private void UnloadImage()
  {
    // Releases both the asset and the loader's entry for the same path; with nothing loaded it
    // does nothing, which lets LoadImage call it first.
    if (loadedImage != null)
    {
      Resources.UnloadAsset(loadedImage);
      loadedImage = null;

      Singleton<ResourceLoader>.Instance.Unload("GUI/level_editor_image", false);
    }
  }

  #endregion Private functions

  #region UI functions

  public void OnPlayClicked()
  {
    // Ignored during a navigation transition, so a repeated tap cannot trigger Back and the scene
    // load twice.
    if (NavigationController == null || NavigationController.IsInTransition)
    {
      return;
    }

    Back();

    PlayerData.selectedLocalTrackName = null;
    PlayerData.userCreatedSource = NavigateToType.LevelCreator_Create;
    GameController.Instance.LoadGameEditorScene(true, true);
  }

  public void OnNoThanksClicked()
  {
    if (NavigationController == null || NavigationController.IsInTransition)
    {
      return;
    }

    Back();
  }

  #endregion UI functions
}
