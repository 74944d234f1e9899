/*
 * Passes an array of HDR emissive colors and its length to the renderer's shader through a
 * MaterialPropertyBlock, leaving the shared material unchanged. The block is built and applied
 * once in Awake. In the editor, OnValidate keeps the array between 1 and 16 entries.
 */
using System;
using UnityEngine;

public class EmissiveColors : MonoBehaviour
{
    private const int MIN_COLOR_COUNT = 1;
    private const int MAX_COLOR_COUNT = 16;

    [ColorUsage(false, true, 0f, 4f, 0.25f, 4f)]
    public Color[] Colors = new Color[MAX_COLOR_COUNT];
    public Renderer Renderer;

    private static readonly int EMISSIVE_COLORS_ID = Shader.PropertyToID("_EmissiveColors");
    private static readonly int EMISSIVE_COLOR_COUNT_ID = Shader.PropertyToID("_EmissiveColorCount");

    private MaterialPropertyBlock mpb;

    private void Awake()
    {
        mpb = new MaterialPropertyBlock();
        UpdatePropoertyBlock();
    }

    private void UpdatePropoertyBlock()
    {
        if (Renderer != null)
        {
            // Reads the renderer's current block first, so properties already set on it are kept
            // when it is written back.
            Renderer.GetPropertyBlock(mpb);
            mpb.SetVectorArray(EMISSIVE_COLORS_ID, ColorExtensions.ToVector(Colors));
            mpb.SetFloat(EMISSIVE_COLOR_COUNT_ID, Colors.Length);
            Renderer.SetPropertyBlock(mpb);
        }
    }

    private void OnValidate()
    {
        if (Colors.Length < MIN_COLOR_COUNT)
        {
            Array.Resize(ref Colors, MIN_COLOR_COUNT);
        }

        if (Colors.Length > MAX_COLOR_COUNT)
        {
            Array.Resize(ref Colors, MAX_COLOR_COUNT);
        }
    }
}
