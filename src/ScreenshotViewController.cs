/*
 * Hosts screenshot mode. On appearing, it hands the scene's main camera to the input component,
 * detaches it, then hides the game HUD and blocks its interaction. On disappearing, it restores
 * the HUD's earlier active state and reattaches the camera. The settings panel toggles
 * RenderGameHUD and KeepTransform here, and their setters push each change to the HUD and the
 * input. The picture button saves a screenshot with this view's own controls hidden.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TSGUI;

public sealed class ScreenshotViewController : TSViewController {

    public CanvasGroup CanvasGroup;

    public ScreenshotModeInput Input;

    public Text LogMessageText;

    public ScreenshotModeSettingsPanel ExtraSettingsPanel;

    [Header("Disabled elements")]
    public GameHUDViewController GameHUD;

    private CanvasGroup GameHUDCanvasGroup;

    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    private GameController GameController { get { return Singleton<GameController>.Instance; } }

    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    private LevelManager LevelManager { get { return SingleSceneSingleton<LevelManager>.Instance; } }

    private bool previousGameHUDActiveState;

    private bool _RenderGameHUD;

    public bool RenderGameHUD {
        get { return _RenderGameHUD; }
        // Setting the value applies it right away, so the HUD canvas group must already have been
        // fetched by ViewWillAppear.
        set { _RenderGameHUD = value; UpdateGameHUDVisibility(); }
    }

    private bool _KeepTransform;

    public bool KeepTransform {
        get { return _KeepTransform; }
        set { _KeepTransform = value;
            // Forwarded so that ReattachCamera keeps or resets the camera pose when the view
            // closes.
            Input.KeepTransformOnReattach = value;
        }
    }

    public void Log(string Msg) {
        if(LogMessageText != null) {
            LogMessageText.text = Msg;
        }
        Debug.Log(Msg);
    }

    public void LogFormat(string Format, params object[] Params) {
        Log(string.Format(Format, Params));
    }

    public void Start() {
    }

    public override void ViewWillAppear(bool animated) {
        base.ViewWillAppear(animated);
        // The camera is looked up each time the view appears, before DetachCamera needs it.
        Input.MainCamera = GameObject.FindObjectOfType<MainCamera>();

        Input.DetachCamera();
        CanvasGroup = GetComponent<CanvasGroup>();
        GameHUDCanvasGroup = GameHUD.GetComponent<CanvasGroup>();

        ExtraSettingsPanel.Main = this;
        LogMessageText.text = string.Empty;
    }

    private void UpdateGameHUDVisibility() {
        GameHUDCanvasGroup.alpha = _RenderGameHUD ? 1.0f : 0.0f;
        GameHUD.gameObject.SetActive(_RenderGameHUD);
    }

    public override void ViewDidAppear(bool animated) {
        // Recorded before visibility changes so ViewWillDisappear can restore it. RenderGameHUD
        // starts false, so the HUD is hidden by default.
        previousGameHUDActiveState = GameHUD.gameObject.activeSelf;
        GameHUDCanvasGroup.interactable = false;
        UpdateGameHUDVisibility();
    }

    public override void ViewWillDisappear(bool animated) {
        base.ViewWillDisappear(animated);
        GameHUDCanvasGroup.interactable = true;
        GameHUDCanvasGroup.alpha = 1.0f;
        GameHUD.gameObject.SetActive(previousGameHUDActiveState);
        Input.ReattachCamera();
    }

    public void OnBackButtonClick() {
        Back();
    }

    public void OnPictureButtonClick() {
        StartCoroutine(TakeScreenshot());
    }

    /// <summary>
    /// Writes a screenshot into the game's data folder, with this view's controls hidden for the
    /// captured frame.
    /// </summary>
    private IEnumerator TakeScreenshot() {
        // The millisecond timestamp keeps quick repeated shots from sharing a file name.
        string path = Path.Combine(Application.persistentDataPath, string.Format("Screenshot_{0:yyyyMMdd_HHmmss_fff}.png", DateTime.Now));
        float previousAlpha = CanvasGroup != null ? CanvasGroup.alpha : 1.0f;
        if(CanvasGroup != null) {
            CanvasGroup.alpha = 0.0f;
        }

        ScreenCapture.CaptureScreenshot(path);
        // The alpha stays zero until the frame ends, so the captured frame has this view's
        // controls hidden.
        yield return new WaitForEndOfFrame();

        if(CanvasGroup != null) {
            CanvasGroup.alpha = previousAlpha;
        }
        LogFormat("Screenshot saved to {0}", path);
    }

    public void OnUploadButtonClick() {

    }

    public void ToggleExtraSettings() {
        ExtraSettingsPanel.SetActive(!ExtraSettingsPanel.Active);
    }

    public override void Back() {

        // Outside a navigation controller, going back does nothing.
        if(NavigationController != null) {
            NavigationController.PopViewController(true);
        }
    }
}
