using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;


    // Simple version (no optimization), to show how it should be implemented
    // Doesn't consider image scale, anchor, texture coordinates, stretching, zoom
    // It won't work if pivot was modified
    public class ImageAlphaRaycast : Image
    {

        override public bool Raycast ( Vector2 sp, Camera eventCamera )
        {
            // Get current RectTransform
            var rt = transform as RectTransform;
            // Convert the screen space point to the local space position of the RectTransform UI Image
            var localpos = ( Vector2 ) rt.InverseTransformPoint (sp);
            // normalize local coordinates
            localpos.x = localpos.x / rt.sizeDelta.x + rt.pivot.x;
            localpos.y = localpos.y / rt.sizeDelta.y + rt.pivot.y;

            return base.Raycast ( sp, eventCamera ) && sprite.texture.GetPixelBilinear (localpos.x, localpos.y).a > 0.5f;
        }
    }
