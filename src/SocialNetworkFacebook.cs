/*
 * Logs the player in with Facebook and then with the game server. Login starts the Facebook SDK if
 * it is not running, then asks for read permission. After that it requests the player's id and
 * name, with the picture fetched in parallel, and the id-and-name reply sends LoginRequest to the
 * server. SocialNetworkWrapper polls LoadingUpdate each frame until that request is done, and
 * OnLoginRequestFinished saves the login token. The login callback then fires once, with a null
 * error for success or an error text for failure.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public sealed class SocialNetworkFacebook : BaseSocialNetwork
{
    /// <summary>
    /// The server's reply: LoginToken is stored in PlayerData, and IsNewConnection decides between
    /// the connect reward and the plain success popup.
    /// </summary>
    [Serializable]
    public class LoginResponse
    {
        public int Id;
        public string FacebookId;
        public string Name;
        public string LoginToken;
        public bool IsNewConnection;
    }

    /// <summary>
    /// What the server is sent: the Facebook user and the access token that proves it.
    /// </summary>
    [Serializable]
    public class LoginRequest : BaseRequest
    {
        public string FacebookId;
        public string Name;
        public string AccessToken;
    }

    /// <summary>
    /// True while the Facebook permission dialog is pending. OnApplicationFocus ignores a loss of
    /// focus during that time.
    /// </summary>
    private bool isFBLoggingIn;
    private bool hasSentIdRequest;
    private bool hasSentProfilePictureRequest;
    private bool didCallLogin;

    private readonly List<string> facebookLoginOptions = new List<string>
    {
        "public_profile"
    };

    /// <summary>
    /// Nulled after its first call, so each login answers only once.
    /// </summary>
    private Action<BaseSocialNetwork, string> loginCallback;
    /// <summary>
    /// Non-null while the server login is pending. LoadingUpdate polls it and OnApplicationFocus
    /// checks it.
    /// </summary>
    private WebRequest<LoginResponse> activeLoginRequest;

    public SocialNetworkFacebook( TSSocialNetwork network ) : base( network )
    {
        this.isFBLoggingIn = false;
    }

    public override string PlayerIdentifier { get; protected set; }
    public override string PlayerRealName { get; protected set; }
    public override UnityEngine.Texture2D PlayerPicture { get; protected set; }

    public override void Login( Action<BaseSocialNetwork, string> loginCallback )
    {
        this.loginCallback = loginCallback;
        this.isFBLoggingIn = false;

        // If the SDK is already running, the permission request is made at once instead of waiting
        // for FB.Init.
        if( FB.IsInitialized )
        {
            InitCallback();
        }
        else
        {
            FB.Init( InitCallback, OnHideUnity );
        }
    }

    public override void Logout()
    {
        // Only the stored server login token is cleared. The Facebook SDK session is left as it
        // is.
        GameController.PlayerData.SetLoginToken( string.Empty );
    }

    private void InitCallback()
    {
        this.isFBLoggingIn = true;
        this.didCallLogin = true;
        FB.LogInWithReadPermissions( facebookLoginOptions, OnFacebookLoginResult );
    }

    /// <summary>
    /// A refused login answers the wrapper with its error; otherwise the own id and name are asked
    /// for, and the server login follows them.
    /// </summary>
    private void OnFacebookLoginResult( ILoginResult result )
    {
        isFBLoggingIn = false;
        if( !string.IsNullOrEmpty( result.Error ) )
        {
            RaiseLoginCallback( result.Error );
            return;
        }

        // Only the id-and-name request leads on to the server login. The picture fills
        // PlayerPicture whenever it arrives, or stays unset if it fails.
        GetFacebookOwnIdAndName();
        GetOwnFacebookProfilePicture();
    }

    /// <summary>
    /// A null or empty errorMsg means success, because SocialNetworkWrapper.OnLoginResponse tests
    /// it with string.IsNullOrEmpty.
    /// </summary>
    private void RaiseLoginCallback( string errorMsg )
    {
        Debug.Log("RaiseLoginCallback error = " + errorMsg);
        activeLoginRequest = null;
        isFBLoggingIn = false;

        if( loginCallback != null )
        {
            loginCallback( this, errorMsg );
            loginCallback = null;
        }
    }

    void OnHideUnity( bool isUnityShown )
    {
        Debug.LogError( "FB called OnHideUnity: " + isUnityShown );
    }

    private void LoginToServer()
    {
        LoginRequest request = new LoginRequest
        {
            FacebookId = PlayerIdentifier,
            Name = PlayerRealName,
            AccessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString
        };
        // Completion is not signalled by a callback; LoadingUpdate sees IsDone on a later frame.
        activeLoginRequest = new WebRequest<LoginResponse>( "login/facebook", HttpRequestMethod.POST, request );
    }

    /// <summary>
    /// The wrapper calls this every frame while this network is in its loading list.
    /// </summary>
    public override void LoadingUpdate()
    {
        base.LoadingUpdate();
        if( activeLoginRequest != null && activeLoginRequest.IsDone() )
        {
            OnLoginRequestFinished();
        }
    }

    public override void Update()
    {
    }

    private void OnLoginRequestFinished()
    {
        WebResponse<LoginResponse> response = activeLoginRequest.GetResponse();
        if( response != null && string.IsNullOrEmpty( response.Error ) && response.content != null )
        {
            LoginResponse data = response.content;
            GameController.PlayerData.SetLoginToken( data.LoginToken );

            if( response.content.IsNewConnection )
            {
                bool isMainMenuActive = TSSceneManager.IsActiveScene("MainMenu");
                // The reward goes to the "Menu" scene when "MainMenu" is the active scene, and to
                // "Ingame" otherwise.
                string rewardSceneName = isMainMenuActive ? "Menu" : "Ingame";

                DataReward reward = GameController.DataSheet.Rewards.GetById( "facebook_connected" ).rewardData;
                SingleSceneSingleton<RewardManager>.Instance.Reward( RewardSource.FacebookConnect, reward, rewardSceneName );
                PopupUtil.Show( "FacebookConnectRewardGive" );
            }
            else
            {
                PopupUtil.Show( "facebook_login_success" );
            }

            RaiseLoginCallback( null );
        }
        else if( response != null && response.Error == "invalid_access_token" )
        {
            // Clear login token so that new is received on next login attempt
            GameController.PlayerData.SetLoginToken( null );
            // The player logs in to Facebook again for a new access token; the network stays in
            // the wrapper's loading list meanwhile.
            isFBLoggingIn = true;
            FB.LogInWithReadPermissions( facebookLoginOptions, OnFacebookLoginResult );
        }
        else
        {
            // "exception" stands in when no response object came back at all.
            RaiseLoginCallback( response != null ? response.Error : "exception" );
        }

        // Clearing this stops LoadingUpdate from handling the same finished request again,
        // including on the re-login path above.
        activeLoginRequest = null;
    }

    public override void OnApplicationFocus( bool isFocused )
    {
        // A loss of focus while the server request runs, and no Facebook dialog is pending, ends
        // the login as "user_cancelled", for which the wrapper shows no failure popup.
        if( isFocused == false &&
            isFBLoggingIn == false &&
            activeLoginRequest != null )
        {
            RaiseLoginCallback( "user_cancelled" );
        }
    }

    private void GetOwnFacebookProfilePicture()
    {
        this.hasSentProfilePictureRequest = true;
        FB.API( "/me/picture?type=square&width=128&height=128", HttpMethod.GET, result =>
        {
            if( string.IsNullOrEmpty( result.Error ) )
            {
                PlayerPicture = result.Texture;
            }
        } );
    }

    private void GetFacebookOwnIdAndName()
    {
        this.hasSentIdRequest = true;
        FB.API( "/me?fields=id,name", HttpMethod.GET, result =>
        {
            // A failed own-profile request fails the whole login, and no server request is made.
            if( !string.IsNullOrEmpty( result.Error ) )
            {
                RaiseLoginCallback( result.Error );
                return;
            }

            // The "as" casts give null if these entries are not strings, and the server request
            // then carries nulls.
            PlayerIdentifier = result.ResultDictionary[ "id" ] as string;
            PlayerRealName = result.ResultDictionary[ "name" ] as string;
            LoginToServer();
        } );
    }
}
