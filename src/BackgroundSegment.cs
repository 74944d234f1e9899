/*
 * Represents one repeatable background tile whose start and end markers set its length along x.
 * SetShadingType shows only the objects listed for the active shading type. SetPosition picks
 * which repetition of the tile, among tileCount interleaved copies, lies nearest the camera and
 * moves it there relative to trackSpaceOrigin. GroundCoord gives the start marker's height above
 * that origin.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundSegment : MonoBehaviour
{
    [System.Serializable]
    private class ShadingSettings
    {
        public ShadingType type;
        public GameObject[] shadingSpecificObjects;
    }

    [SerializeField]
    private Transform start;

    [SerializeField]
    private Transform end;

    [SerializeField]
    private Transform trackSpaceOrigin;

    [SerializeField]
    private List<ShadingSettings> shadingSettings;

    public void SetShadingType(ShadingType activeType)
    {
        // With no settings the listed objects keep their current active state.
        if (shadingSettings.Count == 0)
            return;

        //got rid of LINQ here because garbage
        int shadingSettingsIndex = shadingSettings.FindIndex(settings => settings.type == activeType );

        // Everything listed is hidden first, so only the matching type's objects end up shown, and
        // nothing is shown if no type matches.
        for (int i = 0; i < shadingSettings.Count; i++)
        {
            ShadingSettings current = shadingSettings[i];
            for (int j = 0; j < current.shadingSpecificObjects.Length; j++)
            {
                current.shadingSpecificObjects[j].SetActive(false);
            }
        }

        if (shadingSettingsIndex != -1)
        {
            ShadingSettings shadingSettings = this.shadingSettings[shadingSettingsIndex];
            for (int i = 0; i < shadingSettings.shadingSpecificObjects.Length; i++)
            {
                shadingSettings.shadingSpecificObjects[i].SetActive(true);
            }
        }
    }

    public float GroundCoord()
    {
        return start.localPosition.y - trackSpaceOrigin.localPosition.y;
    }

    public void SetPosition(Vector3 cameraPosition, int tileCount, int offset)
    {
        // Tile length along x; end must lie at a different x than start.
        float delta = end.localPosition.x - start.localPosition.x;

        float cameraOffset = cameraPosition.x - (start.localPosition.x - trackSpaceOrigin.localPosition.x);

        float withPivot = cameraOffset / delta - 0.5f + offset;

        float index = (withPivot / tileCount) + 0.5f;

        // Example with length 10, camera offset 25 and three tiles: tile 0 gets floor(2/3 + 0.5) *
        // 3 - 0 = 3, tile 1 gets floor(1.5) * 3 - 1 = 2, tile 2 gets floor(4/3 + 0.5) * 3 - 2 = 1,
        // so the tiles sit at 10 to 40 around the camera at 25.
        int roundedIndex = Mathf.FloorToInt(index) * tileCount - offset;

        SetPosition(roundedIndex);
    }

    public void SetPosition(int index)
    {
        // Steps the tile by whole tile lengths, then shifts it so the track-space origin lines up
        // with the parent's origin.
        Vector3 localPosition = (end.localPosition - start.localPosition) * index;

        localPosition -= trackSpaceOrigin.localPosition;

        // Assigns only on change, so stationary tiles do not touch their transform each frame.
        if (transform.localPosition != localPosition)
        {
            transform.localPosition = localPosition;
        }
    }
}
