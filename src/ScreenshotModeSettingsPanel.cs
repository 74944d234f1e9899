/*
 * Edits the screenshot input's sensitivity and toggles the controller's HUD and keep-transform
 * flags, redrawing the toggle buttons' sprites after each change. Showing the panel through
 * SetActive refreshes the slider and buttons from the current values.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ScreenshotModeSettingsPanel : MonoBehaviour {

    public Text SensitivityText;

    public Slider SensitivitySlider;

    public ScreenshotViewController Main;

    public Sprite ButtonSpriteEnabled;

    public Sprite ButtonSpriteDisabled;

    public Button ToggleGameHUDButton;

    public Button ToggleKeepTransformButton;

    public Button SnowParticleButton;

    public bool Active {
        get { return gameObject.activeSelf; }
    }

    /// <summary>
    /// Refreshes only when shown, so the controls reflect values changed while the panel was
    /// hidden.
    /// </summary>
    public void SetActive(bool Active) {
        gameObject.SetActive(Active);
        if(Active) {
            UpdateSensitivityScaleSlider();
            UpdateButtonGraphics();
        }
    }

    /// <summary>
    /// Maps the scale onto 0..1 through a base-2 log, the inverse of SetSensitivityScale: a scale
    /// of 0.25 gives 0, 1 gives 0.5 and 4 gives 1.
    /// </summary>
    public void UpdateSensitivityScaleSlider() {

        if(SensitivitySlider != null) {
            SensitivitySlider.value = (Mathf.Log(Main.Input.SensitivityScale, 2f) + 2f) / 4f;
        }
    }

    public void UpdateSensitivityText() {

        if(SensitivityText != null) {
            SensitivityText.text = string.Format("{0:0.00}", Main.Input.SensitivityScale);
        }
    }

    public void SetSensitivityScale(float Val) {
        // For example, a value of 0.75 gives 2 to the power 1, so a scale of 2.
        Main.Input.SensitivityScale = Mathf.Pow(2, Val * 4 - 2);
        UpdateSensitivityText();
    }

    public void ToggleGameHUDVisible() {
        Main.RenderGameHUD = !Main.RenderGameHUD;
        UpdateButtonGraphics();
    }

    public void ToggleKeepTransform() {
        Main.KeepTransform = !Main.KeepTransform;
        UpdateButtonGraphics();
    }
    
    public void ResetCamera() {
        Main.Input.ResetCamera();
    }

    public void ToggleSnowEnabled() {
        UpdateButtonGraphics();
    }

    /// <summary>
    /// Each button's target graphic must be an Image, or the cast throws.
    /// </summary>
    public void UpdateButtonGraphics() {
        Image TargetGraphic = (Image)ToggleGameHUDButton.targetGraphic;
        TargetGraphic.sprite = Main.RenderGameHUD ? ButtonSpriteEnabled : ButtonSpriteDisabled;

        TargetGraphic = (Image)ToggleKeepTransformButton.targetGraphic;
        TargetGraphic.sprite = Main.KeepTransform ? ButtonSpriteEnabled : ButtonSpriteDisabled;

        TargetGraphic = (Image)SnowParticleButton.targetGraphic;
        TargetGraphic.sprite = SnowParticleEnabled ? ButtonSpriteEnabled : ButtonSpriteDisabled;
    }

    public bool SnowParticleEnabled {
        get { return false; }
    }

}
