/*
 * Persists across scene loads and waits until player data, the social wrapper and the popup scene
 * all exist, then waits one second more. If a login token is stored, it starts a Facebook login,
 * and it destroys itself when that login answers or when no token is found.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;

public class SocialLoginTrigger : MonoBehaviour
{
    private string popupSceneName = "PopupScene";
    private PlayerData PlayerData => GameController.PlayerData;
    private ParsedDataSheet DataSheet => GameController.DataSheet;
    private SocialNetworkWrapper SocialNetworkWrapper => SocialNetworkWrapper.Instance;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private IEnumerator Start()
    {
        while (PlayerData == null)
        {
            yield return null;
        }

        while (!SocialNetworkWrapper.Exists)
        {
            yield return null;
        }

        // The popup scene is polled every 0.1 seconds, because the wrapper shows its "logging in"
        // popup as soon as a login starts.
        while (!TSSceneManager.HasSceneLoaded(popupSceneName))
        {
            yield return CoroutineUtil.WaitForSeconds(0.1f);
        }

        yield return CoroutineUtil.WaitForSeconds(1f);
        if (!string.IsNullOrEmpty(PlayerData.LoginToken))
        {
            // This skips the login when the wrapper already holds or is loading Facebook, where
            // the wrapper would answer with an "already" error.
            if (!SocialNetworkWrapper.IsLoggingInToNetwork(TSSocialNetwork.Facebook) && !SocialNetworkWrapper.IsLoggedInToNetwork(TSSocialNetwork.Facebook))
            {
                SocialNetworkWrapper.LoginToNetwork(TSSocialNetwork.Facebook, OnFacebookLoggedIn);
            }
        }
        else
        {
            // Without a stored token no automatic login is made.
            Destroy(gameObject);
        }
    }

    private void OnFacebookLoggedIn(bool success, string response)
    {
        // The object is destroyed whether the login succeeded or not.
        Destroy(gameObject);
    }

}
