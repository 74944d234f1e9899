using UnityEngine;
using System.IO;

/// <summary>
/// Writes one screenshot of the current view to persistent storage when it starts.
/// </summary>
public class RenderBackground : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        MakeSnapShot("Background");
    }

    /// <summary>
    /// Store the snapshot image at persistent path.
    /// </summary>
    /// <param name="name">Name of the screenshot PNG file</param>
    void MakeSnapShot(string name)
    {
        // The name is fixed, so any earlier Background.png is overwritten.
        string path = Path.Combine(Application.persistentDataPath, string.Format("{0}.png", name));
        // Scale factor 1 keeps native resolution. The file is written at the end of the frame and
        // may not exist yet when the log line runs.
        ScreenCapture.CaptureScreenshot(path, 1);
        Debug.LogFormat("Screenshot saved at \"{0}\"", path);
    }
}
