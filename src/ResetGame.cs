/*
 * Reloads the scene named in Scene when PerformReset is called, replacing the current one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResetGame : MonoBehaviour
{

    public string Scene;

    public void PerformReset()
    {
        SceneManager.LoadScene(Scene);
    }
}
