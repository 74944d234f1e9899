using UnityEngine;

// Only put this script in the MainMenuScene, to be able to skip all the others.
public class PlayerStatsEnablerFromGUI : MonoBehaviour
{
    /// <summary>
    /// The flags are set only when this scene starts directly, not when it is reached from another
    /// scene.
    /// </summary>
    void Start()
    {
        if (LoadSceneLoader.IsLoadingFromOtherScene == false && TSSceneManager.IsActiveScene("LaunchScene") == false)
        {
            MainMenuViewController.CanShowDailyLogin = true;
            PlayerStatsViewController.CanPlayTransition = true;
        }
    }

    /// <summary>
    /// In the editor or a debug build, holding M and pressing C wipes PlayerPrefs and resets the saved player data.
    /// </summary>
    void Update()
    {
        if ((Application.isEditor || Debug.isDebugBuild) && Input.GetKey(KeyCode.M) && Input.GetKeyDown(KeyCode.C))
        {
            Debug.Log("手动清除数据");
            PlayerPrefs.DeleteAll();
            DataManager.Instance.ResetAndSavePlayerDataLocally();
        }
    }
}
