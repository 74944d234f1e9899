/*
 * Builds a row of background tiles and keeps them under the background camera. Awake reads the
 * shading type from the player's selected ride skin. Start, as a coroutine, waits a frame, creates
 * TileCount segments one per frame with that shading, gives each light probe group the color and
 * skybox listed for it, and then sets the camera's vertical limit from the prefab's ground height.
 * Update repositions each created tile from the camera's local position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundController : MonoBehaviour
{
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    [SerializeField]
    private BackgroundSegment BackgroundSegmentPrefab;

    [SerializeField]
    private BackgroundCamera BackgroundCamera;

    [SerializeField]
    private int TileCount = 3;

    [SerializeField]
    private Material Skybox;

    [SerializeField]
    private Material darkSkybox;

    [SerializeField]
    private LightprobeSettings[] lightprobeSettings;

    /// <summary>
    /// Filled one slot per frame by Start; Update skips slots that are still null.
    /// </summary>
    private BackgroundSegment[] backgroundInstances;

    private ShadingType shadingType;

    [System.Serializable]
    private class LightprobeSettings
    {
        public LightProbes probe;
        public LightprobeShadingSettings[] shadingSettings;
    }

    [System.Serializable]
    private class LightprobeShadingSettings
    {
        public ShadingType type;
        public Color color;
        public Material skybox;
    }

    void Awake()
    {
        backgroundInstances = new BackgroundSegment[TileCount];
        // Resolved once in Awake, so a skin change later in the scene does not re-shade the tiles.
        shadingType = DataSheet.Rides.GetOverrideMaterialForIdentfier(GameController.PlayerData.RideSkinSelections.mainSelectedSkin.identifier);
    }

    IEnumerator Start()
    {
        yield return null;

        for (int i = 0; i < TileCount; i++)
        {
            backgroundInstances[i] = GameObject.Instantiate(BackgroundSegmentPrefab, transform, false);
            backgroundInstances[i].SetShadingType(shadingType);

            // Spreads the instantiation over several frames instead of creating every tile in one.
            yield return null;
        }

        if (lightprobeSettings != null)
        {
            for (int i = 0; i < lightprobeSettings.Length; i++)
            {
                LightprobeSettings settings = lightprobeSettings[i];

                // The first entry matching the shading type wins; a probe group with no matching
                // entry keeps its current color and skybox.
                for (int s = 0; s < settings.shadingSettings.Length; s++)
                {
                    LightprobeShadingSettings shadingSettings = settings.shadingSettings[s];

                    if (shadingSettings.type == shadingType)
                    {
                        settings.probe.GlobalColor = shadingSettings.color;
                        settings.probe.Skybox = shadingSettings.skybox;
                        settings.probe.UpdateProbes();
                        break;
                    }
                }
            }
        }

        // Read from the prefab rather than an instance; GroundCoord uses only local positions of
        // its markers, so the value matches every spawned tile.
        BackgroundCamera.VerticalLimit = BackgroundSegmentPrefab.GroundCoord();
    }
    
	void Update ()
    {
		for (int i = 0; i < TileCount; i++)
        {
            // Each tile passes its own slot i, so the tiles take interleaved positions and
            // together cover the span around the camera.
            if (backgroundInstances[i] != null)
                backgroundInstances[i].SetPosition(BackgroundCamera.transform.localPosition, TileCount, i);
        }
	}
}
