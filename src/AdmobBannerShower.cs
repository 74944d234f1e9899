/*
 * Holds a serialized anchor RectTransform and banner ID for a banner ad. When enabled, it turns
 * the anchor's corners into a screen pixel rectangle measured from the top-left, then divides the
 * rectangle's origin by screenDIP and floors it to whole units. The static helper handles overlay,
 * camera and world-space canvases.
 */
using UnityEngine;

public class AdmobBannerShower : MonoBehaviour
{
    [SerializeField]
    private RectTransform bannerLocation;
    [SerializeField]
    private string bannerID;

    private float screenDIP;

    public void Awake()
    {
    }

    private void OnEnable()
    {
        //calculate the banner position
        Rect bannerRect = RectTransformSizetoPixelSize(bannerLocation);

        int bannerX = Mathf.FloorToInt(bannerRect.x / screenDIP);
        int bannerY = Mathf.FloorToInt(bannerRect.y / screenDIP);
    }

    private void OnDisable()
    {
    }

    private static Rect RectTransformSizetoPixelSize(RectTransform referenceRectTransform)
    {
        Vector3[] v = new Vector3[4];
        // Unity fills the corners in the order bottom-left, top-left, top-right, bottom-right,
        // which the four names below rely on.
        referenceRectTransform.GetWorldCorners(v);

        var bottomLeft = v[0];
        var topLeft = v[1];
        var topRight = v[2];
        var bottomRight = v[3];

        var referenceCanvas = referenceRectTransform.GetComponentInParent<Canvas>();
        switch (referenceCanvas.renderMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                // Overlay canvas corners are already in screen pixels, so no conversion is needed.
                break;
            case RenderMode.ScreenSpaceCamera:
            case RenderMode.WorldSpace:
                // Get the first camera which can render and target.
                var eventCamera = referenceCanvas.worldCamera;
                // Without a camera, the world corners are used unconverted, as if the canvas were
                // an overlay.
                if (eventCamera == null)
                {
                    Debug.LogError(
                        @"You need a render camera 
                        or event camera to use RectTransform to determine correct 
                        frame for UniWebView."
                    );
                    Debug.Log("No camera found. Fall back to ScreenSpaceOverlay mode.");
                    break;
                }

                bottomLeft = eventCamera.WorldToScreenPoint(bottomLeft);
                topLeft = eventCamera.WorldToScreenPoint(topLeft);
                topRight = eventCamera.WorldToScreenPoint(topRight);
                bottomRight = eventCamera.WorldToScreenPoint(bottomRight);
                break;
        }

        float x = topLeft.x;
        // Flips Unity's bottom-up screen y to a top-down origin: with a screen height of 1920 and
        // the top edge at 1800, y is 120.
        float y = Screen.height - topLeft.y;
        float w = bottomRight.x - topLeft.x;
        float h = topLeft.y - bottomRight.y;
        return new Rect(x, y, w, h);
    }
}
