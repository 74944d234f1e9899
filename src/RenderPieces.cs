/*
 * Steps through the configured pieces one at a time: the first spawns on start, and each Return
 * press saves the current piece as a PNG, waits half a second, destroys it and spawns the next.
 */
using System.Collections;
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class RenderPieces : MonoBehaviour
{
    [SerializeField] private Piece[] Pieces;
    private Piece currentPiece;
    private int currentIndex;

    private void Start()
    {
        StartCoroutine(NextPiece());
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            StartCoroutine(NextPiece());
        }
    }

    private IEnumerator NextPiece()
    {
        if (currentPiece)
        {
            // The file name is the instance's name, which Unity suffixes with "(Clone)".
            MakeSnapShot(currentPiece.name);
            yield return CoroutineUtil.WaitForSeconds(.5f);
            Destroy(currentPiece.gameObject); 
        }
        
        // Past the end or on an empty slot nothing new spawns, yet currentIndex still advances;
        // the destroyed piece then tests false above, so it is not captured again.
        if (Pieces.Length > currentIndex && Pieces[currentIndex] != null)
        {
            currentPiece = Instantiate(Pieces[currentIndex]);
        }
        
        currentIndex++;
    }

    private void MakeSnapShot(string name)
    {
        string screenshotPath = Path.Combine(Application.persistentDataPath, string.Format("{0}.png", name));
        ScreenCapture.CaptureScreenshot(screenshotPath, 1);
        Debug.LogFormat("Screenshot saved at \"{0}\"", screenshotPath);
    }
}
