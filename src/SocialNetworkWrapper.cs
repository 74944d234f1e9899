/*
 * Keeps the social network objects the player is logged into, in two lists: networks still logging
 * in, and networks logged in. LoginToNetwork creates the network object, puts it in the loading
 * list and starts its login. Update then drives its LoadingUpdate each frame until it calls
 * OnLoginResponse. A success moves it to the active list and syncs online player data before the
 * caller's callback runs. Only Facebook can be created, and one shared callback field serves a
 * login at a time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class SocialNetworkWrapper : Singleton<SocialNetworkWrapper>
{
    private Action<bool, string> loginCallback;
    private List<BaseSocialNetwork> activeSocialNetworks = new List<BaseSocialNetwork>();
    private List<BaseSocialNetwork> loadingSocialNetworks = new List<BaseSocialNetwork>();

    /// <summary>
    /// Polling loading networks each frame is what finishes their server requests. Active networks
    /// get a plain Update.
    /// </summary>
    private void Update()
    {
        for (int index = 0; index < loadingSocialNetworks.Count; index++)
        {
            loadingSocialNetworks[index].LoadingUpdate();
        }

        for (int index = 0; index < activeSocialNetworks.Count; index++)
        {
            activeSocialNetworks[index].Update();
        }
    }

    /// <summary>
    /// Focus changes reach only networks that are still logging in, which lets a pending Facebook
    /// login end as cancelled.
    /// </summary>
    void OnApplicationFocus( bool isFocused )
    {
        for( int index = 0; index < loadingSocialNetworks.Count; index++ )
        {
            loadingSocialNetworks[ index ].OnApplicationFocus( isFocused );
        }
    }

    public void LoginToNetwork( TSSocialNetwork network, Action<bool, string> response )
    {
        // A login to a network that is logged in or logging in is refused, with an error text and
        // no new object.
        if( IsLoggedInToNetwork( network ) )
        {
            Debug.LogError("Unable to login to network, because we are already logged in!");
            response( false, "already_loggedin" );
            return;
        }
        else if( IsLoggingInToNetwork( network ) )
        {
            Debug.LogError("Unable to login to network, because we are already logging in!");
            response( false, "already_loggingin" );
            return;
        }

        BaseSocialNetwork newNetwork = null;
        switch( network )
        {
            case TSSocialNetwork.Facebook:
                newNetwork = new SocialNetworkFacebook( TSSocialNetwork.Facebook );
                break;
        }

        // An unsupported network returns here without calling response.
        if( newNetwork == null )
        {
            Debug.LogError("Unsupported network login!");
            return;
        }

        this.loginCallback = response;

        this.loadingSocialNetworks.Add( newNetwork );
        newNetwork.Login( OnLoginResponse );

        // This popup is closed again in OnLoginResponse, whatever the result.
        PopupUtil.Show( "social_logging_in" );
    }

    /// <summary>
    /// Networks in both lists are logged out, and then both lists are emptied.
    /// </summary>
    public void LogoutOfAllNetworks()
    {
        for (int index = 0; index < loadingSocialNetworks.Count; index++)
        {
            loadingSocialNetworks[index].Logout();
        }

        for( int index = 0; index < activeSocialNetworks.Count; index++ )
        {
            activeSocialNetworks[index].Logout();
        }

        loadingSocialNetworks.Clear();
        activeSocialNetworks.Clear();
    }

    public void LogoutOfNetwork( TSSocialNetwork network )
    {
        // A network counts as logged in only when it is in the active list, so a network that is
        // only logging in makes this method return without change.
        if (IsLoggedInToNetwork( network ) == false)
        {
            return;
        }

        for (int index = 0; index < loadingSocialNetworks.Count; index++)
        {
            if (loadingSocialNetworks[index].socialNetwork == network)
            {
                loadingSocialNetworks[index].Logout();
                loadingSocialNetworks.RemoveAt(index);
            }
        }

        for (int index = 0; index < activeSocialNetworks.Count; index++)
        {
            if (activeSocialNetworks[index].socialNetwork == network)
            {
                activeSocialNetworks[index].Logout();
                activeSocialNetworks.RemoveAt(index);
            }
        }
    }

    private void OnLoginResponse( BaseSocialNetwork socialNetwork, string response )
    {
        // An empty or null error text means success. For "user_cancelled" the failure popup is
        // skipped.
        bool success = string.IsNullOrEmpty( response );
        if( !success && response != "user_cancelled" )
        {
            PopupUtil.Show( "facebook_login_failed" );
        }

        PopupUtil.Close( "social_logging_in" );

        // The network leaves the loading list in every case, and enters the active list only on
        // success.
        loadingSocialNetworks.Remove( socialNetwork );
        if( success )
        {
            activeSocialNetworks.Add( socialNetwork );

            // The caller is answered only after the data sync finishes. syncSuccess is not passed
            // on, so the caller sees only the login result.
            DataManager.Instance.SyncOnlinePlayerData( ( bool syncSuccess ) =>
            {
                if( loginCallback != null )
                {
                    loginCallback( success, response );
                }
            } );
        }
        else
        {
            if( loginCallback != null )
            {
                loginCallback( success, response );
            }
        }
    }

    /// <summary>
    /// These lookups read the first active network of that kind, and give an empty string or null
    /// when none is logged in.
    /// </summary>
    public string GetIdentifierFromNetwork( TSSocialNetwork network )
    {
        for( int index = 0; index < activeSocialNetworks.Count; index++ )
        {
            if( activeSocialNetworks[ index ].socialNetwork == network )
            {
                return activeSocialNetworks[ index ].PlayerIdentifier;
            }
        }

        return string.Empty;
    }

    public string GetNameFromNetwork( TSSocialNetwork network )
    {
        for( int index = 0; index < activeSocialNetworks.Count; index++ )
        {
            if( activeSocialNetworks[ index ].socialNetwork == network )
            {
                return activeSocialNetworks[ index ].PlayerRealName;
            }
        }

        return string.Empty;
    }

    public Texture2D GetProfilePictureFromNetwork( TSSocialNetwork network )
    {
        for( int index = 0; index < activeSocialNetworks.Count; index++ )
        {
            if( activeSocialNetworks[ index ].socialNetwork == network )
            {
                return activeSocialNetworks[ index ].PlayerPicture;
            }
        }

        return null;
    }

    public bool IsLoggedInToNetwork( TSSocialNetwork network )
    {
        for( int index = 0; index < activeSocialNetworks.Count; index++ )
        {
            if( activeSocialNetworks[ index ].socialNetwork == network )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This is true between LoginToNetwork and the network's login callback.
    /// </summary>
    public bool IsLoggingInToNetwork( TSSocialNetwork network )
    {
        for( int index = 0; index < loadingSocialNetworks.Count; index++ )
        {
            if( loadingSocialNetworks[ index ].socialNetwork == network )
            {
                return true;
            }
        }

        return false;
    }
}
