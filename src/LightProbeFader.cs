/*
 * Every frame, blends the global color and fog settings of a LightProbes component from several
 * bands and pushes the result to the renderer through UpdateProbes. Each band is weighted by the
 * camera's x distance to the band's Weight transform, scaled by 0.001, using 1/d^4, so nearby
 * bands dominate the blend.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(LightProbes))]
public class LightProbeFader : MonoBehaviour {
    [Serializable]
    public struct LightProbeBand {
        [ColorUsage(true, true, 0, 2, 1, 1)]
        public Color GlobalColor;
        public Color FogColor;
        public float FogStartDistance;
        public float FogEndDistance;
        public float FogDensity;
        public Transform Weight;
    }
    [SerializeField]
    private LightProbes lightProbe;

    public LightProbeBand[] Bands;

    private void Awake() {
        if(lightProbe == null) {
            lightProbe = GetComponent<LightProbes>();
        }
    }

    private void Update() {
        Fade();
    }

    private void Fade() {
        float weights = 0;

        lightProbe.GlobalColor = Color.black;
        lightProbe.FogColor = Color.black;
        lightProbe.FogStartDistance = 0;
        lightProbe.FogEndDistance = 0;
        lightProbe.FogDensity = 0;

        foreach(LightProbeBand band in Bands) {
            // Example: a band 1000 units away gives d = 1 and weight 1, while one 2000 units away
            // gives d = 2 and weight 1/16, so the nearer band counts 16 times as much.
            float distance = (Camera.main.transform.position.x - band.Weight.position.x) * 0.001f;
            float weight = WeightFunction(distance);

            if(float.IsInfinity(weight)) {
                // The camera sits on this band, so it alone decides the result.
                lightProbe.GlobalColor = band.GlobalColor;
                lightProbe.FogColor = band.FogColor;
                lightProbe.FogStartDistance = band.FogStartDistance;
                lightProbe.FogEndDistance = band.FogEndDistance;
                lightProbe.FogDensity = band.FogDensity;
                weights = 1;
                break;
            }

            weights += weight;

            lightProbe.GlobalColor += band.GlobalColor * weight;
            lightProbe.FogColor += band.FogColor * weight;
            lightProbe.FogStartDistance += band.FogStartDistance * weight;
            lightProbe.FogEndDistance += band.FogEndDistance * weight;
            lightProbe.FogDensity += band.FogDensity * weight;
        }

        // Dividing by the summed weights normalises the blend; in the infinite-weight case the sum
        // was set to 1, so that band's values pass through unchanged.
        lightProbe.GlobalColor /= weights;
        lightProbe.FogColor /= weights;
        lightProbe.FogStartDistance /= weights;
        lightProbe.FogEndDistance /= weights;
        lightProbe.FogDensity /= weights;

        lightProbe.UpdateProbes();
    }

    private float WeightFunction(float value) {
        return 1.0f / Mathf.Pow(value, 4);
    }
}
