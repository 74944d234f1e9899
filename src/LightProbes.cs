/*
 * Pushes a probe texture, a global color, the skybox and fog settings to global shader properties
 * and render settings. It reapplies them when enabled, when edited in the inspector and on every
 * editor frame outside play mode, so changes show without entering play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightProbes : MonoBehaviour {
    [ColorUsage(true, true, 0, 2, 1, 1)]
    public Color     GlobalColor = Color.white;
    public Texture2D ProbeTexture;
    public Material  Skybox;

    [Header("Fog Settings")]
    public bool      IsFogEnabled;
    public Color     FogColor;
    public FogMode   FogMode = FogMode.Linear;
    public float     FogStartDistance;
    public float     FogEndDistance;
    public float     FogDensity;

    #region Methods

    public void UpdateProbes() {
        // A missing texture leaves the previously set global texture in place rather than clearing
        // it.
        if (ProbeTexture != null) Shader.SetGlobalTexture(UphillRushHash.SHADER_PROBE_TEXTURE, ProbeTexture);

        Shader.SetGlobalColor(UphillRushHash.SHADER_GLOBAL_COLOR, GlobalColor);

        RenderSettings.skybox = Skybox;
        RenderSettings.fog = IsFogEnabled;
        RenderSettings.fogColor = FogColor;
        RenderSettings.fogMode = FogMode;
        RenderSettings.fogStartDistance = FogStartDistance;
        RenderSettings.fogEndDistance = FogEndDistance;
        RenderSettings.fogDensity = FogDensity;
    }

    void OnEnable() {
        UpdateProbes();
    }
    void Update() {
        if (Application.isPlaying) return;

        UpdateProbes();
    }
    void OnValidate() {
        UpdateProbes();
    }

    #endregion
}
