/*
 * Drives the out-of-lives game-over screen. On appearance it works out the checkpoint restart
 * price, then UpdateVisuals shows or hides the menu, back, next, retry and checkpoint-restart
 * buttons from the game mode, tutorial state, LevelManager retry counters and data-sheet settings.
 * Rewarded-ad availability arrives through callbacks registered in OnEnable and goes into the
 * IsAdAvailable setter, which re-toggles only the ad-dependent buttons. Button handlers either
 * pay, by rewarded ad or diamonds, and then go through RestartLevel, which resets the level and
 * pops this view, or they leave for the main menu or level editor. The isShowing flag, set in
 * ViewWillAppear and cleared in ViewWillDisappear, gates the retry and menu handlers.
 */
using System.Collections;
using UnityEngine;
using TSGUI;
using UnityEngine.UI;

public sealed class GameOverNoLivesViewController : TSViewController
{
    [Header ( "Texts" ) ]
    [SerializeField]
    private Text restartCheckpointDiamondsCostText = null;
    [SerializeField]
    private Text playerDiamondsAmountText = null;

    [SerializeField]
    private Text restartFromLastCheckpoint = null;
    [SerializeField]
    private Text restartFromNextCheckpoint = null;

    [Header("Gameobjects")]
    [SerializeField]
    private GameObject checkpointRestartParentObj = null;
    [SerializeField]
    private GameObject diamondIcon = null;
    
    [Header ( "Buttons" ) ]
    [SerializeField]
    private Button adRestartToCheckpointButton = null;
    [SerializeField]
    private Button diamondRestartToCheckpointButton = null;
    [SerializeField]
    private Button menuButton = null;
    [SerializeField]
    private Button backButton = null;
    [SerializeField]
    private Button nextButton = null;
    [SerializeField]
    private Button retryButtonLeftSide = null;
    [SerializeField]
    private Button retryAdButtonLeft = null;
    [SerializeField]
    private Button retryButtonRightSide = null;

    [Header ( "Challenge" ) ]
    [SerializeField]
    private ChallengeScoreView challengeScoreView = null;

    [Header ( "External elements" ) ]
    [SerializeField]
    private IAPInstantBuyCurrencyPopupView instantBuyCurrencyPopup = null;
    [SerializeField]
    private PowerupViewController powerupViewController = null;
    [SerializeField]
    private SuperPrizeViewController superPrizeView = null;

    private bool isAdAvailable = false;
    private bool isShowing = false;
    private GameOverReason gameoverReason;
    /// <summary>
    /// Recomputed by each UpdateVisuals call; the IsAdAvailable setter reads whatever value the
    /// last refresh left here.
    /// </summary>
    private bool retryForFree = false;
    /// <summary>
    /// Makes the first Back leave for the main menu; cleared after that or when returning to the
    /// level editor, so later Back calls reach the base navigation.
    /// </summary>
    private bool backNeedsToGoToMainMenu = true;
    /// <summary>
    /// Placeholder until ViewWillAppear sets the real price; zero means the checkpoint restart is
    /// free and its button shows the OK label instead of a number.
    /// </summary>
    private int restartToCheckpointDiamondsCost = 1;
    /// <summary>
    /// Caches of the last values written to the two texts; starting at -1 means the first
    /// UpdateVisuals writes both whenever the cost and balance are non-negative.
    /// </summary>
    private int lastSetCheckpointDiamondsCost = -1;
    private int lastSetPlayerDiamondsAmount = -1;

    private PlayerData PlayerData { get { return global::GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return global::GameController.DataSheet; } }
    private GameController GameController { get { return Singleton<GameController>.Instance; } }
    private DailyChallengeController DailyChallengeController { get { return Singleton<DailyChallengeController>.Instance; } }

    private bool IsAdAvailable
    {
        get
        {
            return isAdAvailable;
        }
        // Re-toggles only the ad-dependent buttons, using the retryForFree and price left by the
        // last refresh. The checkpoint ad button needs an ad, free checkpoint restarts used up and
        // a positive price; the diamond button takes every other case. Example: free-restart
        // setting 1, RetriesFromCheckpoint 1, price 5, ad arrives: 1 > 1 is false, so the ad
        // button shows and the diamond button hides.
        set
        {
            // Early return keeps repeated callbacks with the same value from touching the buttons.
            if ( isAdAvailable == value )
                return;
            
            isAdAvailable = value;
            
            var showDailyRetryButton = isAdAvailable && !retryForFree && GameController.GameMode == GameMode.DailyScoreChallenge;
            var showRestartLastCheckpointButton = isAdAvailable && !( DataSheet.Settings.GetInt ( "free_restarts_from_checkpoint_per_race" ) > SingleSceneSingleton<LevelManager>.Instance.RetriesFromCheckpoint );

            if ( retryAdButtonLeft != null )
                retryAdButtonLeft.gameObject.SetActive ( showDailyRetryButton );
            
            if ( adRestartToCheckpointButton != null )
            {
                adRestartToCheckpointButton.gameObject.SetActive ( showRestartLastCheckpointButton && restartToCheckpointDiamondsCost > 0 );
                // The diamond button is toggled only inside this null check, so it is left alone
                // when the ad button is not assigned.
                diamondRestartToCheckpointButton.gameObject.SetActive ( !showRestartLastCheckpointButton || !( restartToCheckpointDiamondsCost > 0 ) );
            }
        }
    }
    
    private void OnRewardVideoAvailable()
    {
        IsAdAvailable = true;
    }

    private void OnRewardVideoNotAvailable()
    {
        IsAdAvailable = false;
    }
    /// <summary>
    /// Ad callbacks are registered only when rewarded ads are enabled, while the game-failed report
    /// runs on every enable.
    /// </summary>
    private void OnEnable ()
    {
        if(GameController.ShouldShowRewardAds)
        {
            DaltavikAds.RegisterRewardedAdCallbacks(OnRewardVideoAvailable, OnRewardVideoNotAvailable);
        }
        UnityCallSDK.Instance.GameFailed();
    }

    private void OnDisable()
    {
        // Unregisters in every case, including when OnEnable skipped registration because ads were
        // off.
        DaltavikAds.UnregisterRewardedAdCallbacks( OnRewardVideoAvailable, OnRewardVideoNotAvailable );
    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        // Checkpoint restarts are free for the USA game type in Normal mode. Otherwise they are
        // free during the tutorial or while RetriesFromCheckpoint is below the free-restart
        // setting; with setting 2, retries 0 or 1 give price 0 and retries 2 give the configured
        // diamond cost.
        if (Constants.GAME_TYPE == GameType.USA && this.GameController.GameMode == GameMode.Normal)
        {
            restartToCheckpointDiamondsCost = 0;
        }
        else
        {
            var hasFreeRestarts = SingleSceneSingleton<LevelManager>.Instance.RetriesFromCheckpoint < DataSheet.Settings.GetInt("free_restarts_from_checkpoint_per_race");
            restartToCheckpointDiamondsCost = Tutorial.IsActive || hasFreeRestarts ? 0 : DataSheet.Settings.GetInt("restart_from_checkpoint_diamonds_cost");

        }
        
        // Set before the refresh so retry and menu clicks are honoured from now until
        // ViewWillDisappear.
        isShowing = true;

        UpdateVisuals ();
    }

    private void UpdateVisuals ()
    {
        var isUserCreatedMode = GameController.GameMode == GameMode.UserCreated;
        var isDailyScoreChallengeGameMode = GameController.GameMode == GameMode.DailyScoreChallenge;
        var isNormalMode = GameController.GameMode == GameMode.Normal;
        var isLevelEditorLoaded = TSSceneManager.HasSceneLoaded ( "LevelEditor" );

        // Menu is hidden in the daily score challenge, during the tutorial, and for user-created
        // levels played from the loaded level editor, where the back button (shown only in that
        // case) takes its place.
        if ( menuButton != null )
            menuButton.gameObject.SetActive ( !isDailyScoreChallengeGameMode &&
                                              ( !isUserCreatedMode || !isLevelEditorLoaded ) &&
                                              !Tutorial.IsActive );
        
        if ( backButton != null )
            backButton.gameObject.SetActive ( isUserCreatedMode && isLevelEditorLoaded );
        // Checkpoint restart needs a reached checkpoint and is never offered for user-created
        // levels. The ternary then keeps it for Normal mode, keeps it in the daily score challenge
        // unless time ran out, and drops it for every other mode; a true result activates the
        // parent object.
        bool canShowCheckpointRestart = !string.IsNullOrEmpty(SingleSceneSingleton<LevelManager>.Instance.currentCheckpointIdentifier)
            && !isUserCreatedMode;
        bool disableCheckpointRestart = !isNormalMode && (gameoverReason == GameOverReason.TimeUp || !isDailyScoreChallengeGameMode) 
            ? false 
            : canShowCheckpointRestart;

        if (checkpointRestartParentObj != null)
            checkpointRestartParentObj.SetActive ( disableCheckpointRestart );

        // Next-checkpoint branch: Normal mode, LevelManager asks to skip, and the track has a
        // checkpoint after the current one (the lookup returns a different id). Here the ad or
        // diamond choice depends on ad availability alone, not on the price.
        if(isNormalMode && 
           SingleSceneSingleton<LevelManager>.Instance.needToSkipCheckpoint &&
            SingleSceneSingleton<TrackManager>.Instance.GetNextCheckPointIdentifier ( SingleSceneSingleton<LevelManager>.Instance.currentCheckpointIdentifier ) != SingleSceneSingleton<LevelManager>.Instance.currentCheckpointIdentifier)
        {
            restartFromNextCheckpoint.gameObject.SetActive ( true );
            restartFromLastCheckpoint.gameObject.SetActive ( false );

            adRestartToCheckpointButton.gameObject.SetActive ( IsAdAvailable );
            diamondRestartToCheckpointButton.gameObject.SetActive ( !IsAdAvailable );

            // Stored on LevelManager so that RestartLevel(false) can skip to it after payment.
            var nextCheckpointId = SingleSceneSingleton<TrackManager>.Instance.GetNextCheckPointIdentifier ( SingleSceneSingleton<LevelManager>.Instance.currentCheckpointIdentifier );
            SingleSceneSingleton<LevelManager>.Instance.nextCheckpointIdentifier = nextCheckpointId;
        }
        else
        {
            restartFromLastCheckpoint.gameObject.SetActive ( true );
            restartFromNextCheckpoint.gameObject.SetActive ( false );

            // A zero price hides the ad button and shows the diamond button, whose cost text then
            // reads OK, so a free restart needs no ad.
            adRestartToCheckpointButton.gameObject.SetActive ( IsAdAvailable  && restartToCheckpointDiamondsCost > 0);
            diamondRestartToCheckpointButton.gameObject.SetActive ( !IsAdAvailable || restartToCheckpointDiamondsCost == 0);
        }

        if ( nextButton != null )
            nextButton.gameObject.SetActive ( isDailyScoreChallengeGameMode );

        // Full retries are free while RetriesFromStart is below the free-restart setting, or
        // whenever the daily challenge setting grants them; with setting 1 and RetriesFromStart 0,
        // 1 > 0 makes the retry free.
        retryForFree = DataSheet.Settings.GetInt ( "free_full_restarts_per_race" ) > SingleSceneSingleton<LevelManager>.Instance.RetriesFromStart || DataSheet.Settings.GetBool ( "dailychallenge_retry_for_free" );

        // In the daily score challenge the left retry appears only when free; in every other mode
        // the right-side retry is shown instead.
        if ( retryButtonLeftSide != null )
            retryButtonLeftSide.gameObject.SetActive ( retryForFree && isDailyScoreChallengeGameMode );
        if ( retryButtonRightSide != null )
            retryButtonRightSide.gameObject.SetActive ( !isDailyScoreChallengeGameMode );
        // The ad retry button follows the current ad availability. The IsAdAvailable setter
        // updates it when availability changes.
        if ( retryAdButtonLeft != null )
            retryAdButtonLeft.gameObject.SetActive ( IsAdAvailable && !retryForFree && isDailyScoreChallengeGameMode );

        // Rewritten only when the price changed since the last write: a positive price shows the
        // number with the diamond icon, zero shows the localized OK text without it.
        if (restartCheckpointDiamondsCostText != null && lastSetCheckpointDiamondsCost != restartToCheckpointDiamondsCost)
        {
            restartCheckpointDiamondsCostText.text = restartToCheckpointDiamondsCost > 0 ? restartToCheckpointDiamondsCost.ToString() : TSLocalization.GetTranslation("common_ok_btn");
            if (diamondIcon != null)
            {
                diamondIcon.SetActive(restartToCheckpointDiamondsCost > 0);
            }
            lastSetCheckpointDiamondsCost = restartToCheckpointDiamondsCost;
        }

        if ( playerDiamondsAmountText != null )
        {
            // The balance is truncated to int and the text rewritten only when that value changes.
            var diamondAmount = (int)this.PlayerData.Currencies.currencyData.diamondAmount;
            if ( lastSetPlayerDiamondsAmount != diamondAmount )
            {
                playerDiamondsAmountText.text = diamondAmount.ToString();
                lastSetPlayerDiamondsAmount = diamondAmount;    
            }
        }
    }

    /// <summary>
    /// Nothing to do when an ad is already available or rewarded ads are off; otherwise regaining
    /// focus starts a coroutine.
    /// </summary>
    private void OnApplicationFocus( bool isFocused )
    {
        if( IsAdAvailable || false == GameController.ShouldShowRewardAds)
            return;

        if ( isFocused )
        {
            StartCoroutine( ReFocusAdAvailable () );
        }
    }
    
    private IEnumerator ReFocusAdAvailable()
    {
        yield break;
    }

    public override void ViewWillDisappear(bool animated)
    {
        // Cleared before the base call so clicks arriving during the disappearing transition are
        // ignored.
        isShowing = false;
        
        base.ViewWillDisappear(animated);
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        UREvents.SetCurrentScreen("Game Over ( No Lives )");
    }

    /// <summary>
    /// The reason is read by UpdateVisuals and both analytics helpers and stays until set again;
    /// the checkpoint visibility only uses it if it is set before ViewWillAppear runs
    /// UpdateVisuals.
    /// </summary>
    public void SetGameOverReason ( GameOverReason reason )
    {
        gameoverReason = reason;
    }

    /// <summary>
    /// Shared end point of every restart path. A full restart clears the checkpoint with a null id;
    /// a checkpoint restart in Normal mode with a pending skip jumps to the id UpdateVisuals
    /// stored, and otherwise no checkpoint call is made. The reset runs before the view is popped,
    /// and showPowerupScreen is passed through to ResetGame.
    /// </summary>
    private void RestartLevel ( bool restartFromBeginning, bool showPowerupScreen = true)
    {
        if ( restartFromBeginning )
        {
            SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint ( null, new Vector3(), new Quaternion() );
        }
        else
        {
            if ( GameController.GameMode == GameMode.Normal && SingleSceneSingleton<LevelManager>.Instance.needToSkipCheckpoint )
            {
                SingleSceneSingleton<LevelManager>.Instance.SkipToCheckPoint ( SingleSceneSingleton<LevelManager>.Instance.nextCheckpointIdentifier, -1 );   
            }
        }

        // Daily score challenge clicks are logged as Retry for a full restart and Checkpoint
        // otherwise.
        if ( GameController.GameMode == GameMode.DailyScoreChallenge )
        {
            if ( restartFromBeginning )
                HandleGameOverAnalyticsEvent(CLICK_DC_GAMEOVER.Retry);
            else
                HandleGameOverAnalyticsEvent(CLICK_DC_GAMEOVER.Checkpoint);
        }
        
        SingleSceneSingleton<LevelManager>.Instance.ResetGame ( restartFromBeginning, showPowerupScreen, false );
        NavigationController.PopViewController(true);
    }

    /// <summary>
    /// Works only in the daily score challenge; elsewhere it logs an error and stops. A failed or
    /// skipped ad does nothing, and a successful one goes through OnRetryButtonClick, which still
    /// requires the view to be showing.
    /// </summary>
    public void OnRetryUsingAdButtonClick ()
    {
        if ( GameController.GameMode != GameMode.DailyScoreChallenge )
        {
            Debug.LogError("Should not be able to get here");
            return;
        }
        UREvents.TrackShowVideoAdEvent("Retry Daily Challenge Ingame");
        DaltavikAds.ShowRewardedAd ( succes =>
        {
            if ( !succes )
            {
                return;
            }

            OnRetryButtonClick();            
        } );
        
    }

    public void OnRetryButtonClick ()
    {
        if ( !isShowing )
            return;
        
        RestartLevel( true);
    }
    /// <summary>
    /// Restarts from the checkpoint once the ad callback reports the ad was shown; no diamonds are
    /// charged on this path.
    /// </summary>
    public void OnRetryToCheckpointUsingAd()
    {
        DaltavikAds.ShowRewardedAd (
            (bool shownAd) =>
            {
                if ( shownAd )
                {
                    RestartLevel( false);
                }
            } );
    }

    /// <summary>
    /// Charges by adding the negative price, so a price of 5 removes 5 diamonds and a price of 0
    /// removes none. When the call reports failure, the buy-diamonds popup opens for the price and
    /// nothing restarts; on success a wallet event is sent, and during the tutorial the restart
    /// skips the powerup screen.
    /// </summary>
    public void OnRetryToCheckpointUsingDiamonds ()
    {
        var reason = "Retry Game From Last Checkpoint";
        var uiContext = "Game Over Out of Lives";

        if ( !PlayerData.Currencies.AddDiamonds ( -restartToCheckpointDiamondsCost, reason, uiContext,
            string.Empty, true, true, true ) )
        {
            if ( instantBuyCurrencyPopup != null )
                instantBuyCurrencyPopup.ShowBuyDiamondsPopup ( restartToCheckpointDiamondsCost );
            return;
        }

        // Wallet event
        DaltavikWalletUtil.SendWalletEvent(reason);

        
        if (Tutorial.IsActive)
        {
            RestartLevel(false, false);
        }
        else
        {
            RestartLevel(false);
        }
    }

    private void OnPopupToStore ()
    {
        PlayerData.navigateToToken = NavigateToType.Store;
        Singleton<GameController>.Instance.LoadMainMenuScene(false, true);
    }

	/// <summary>
	/// Restores the character and ride on LevelManager before leaving for the main menu; ignored
	/// when the view is not showing.
	/// </summary>
	public void OnMenuButtonClick ()
    {
        if ( !isShowing )
            return;

        SingleSceneSingleton<LevelManager>.Instance.RestoreCharacterAndRide();
		Singleton<GameController>.Instance.NavigateToMainMenuFromGame();
    }

    /// <summary>
    /// Pushes the super prize view only outside the tutorial, when a navigation controller exists
    /// and is not mid-transition.
    /// </summary>
    public void OnSuperPrizeButtonClick ()
    {
        if (Tutorial.IsActive)
        {
            return;
        }

        if ( NavigationController == null || NavigationController.IsInTransition || superPrizeView == null )
            return;

        superPrizeView.Prepare("Game Over ( No Lives )");
        NavigationController.PushViewController ( superPrizeView, true );
    }

    /// <summary>
    /// In the daily score challenge Back ends the run like Next. Otherwise the first Back goes to
    /// the main menu and clears the flag; during the tutorial it retries from the start instead and
    /// keeps the flag set, so every tutorial Back retries. Once cleared, Back falls through to the
    /// base navigation.
    /// </summary>
    public override void Back()
    {
        if ( GameController.GameMode == GameMode.DailyScoreChallenge )
        {
            OnNextButtonClick();
            return;
        }

        if ( backNeedsToGoToMainMenu )
        {
            if (Tutorial.IsActive)
            {
                OnRetryButtonClick();
            }
            else
            {
                OnMenuButtonClick();
                backNeedsToGoToMainMenu = false;
            }

            return;
        }

        base.Back();
    }

    /// <summary>
    /// Clearing the flag first makes Back use the base navigation instead of the main menu; the
    /// level editor is then opened if a LevelManager exists.
    /// </summary>
    public void OnGoBackToLevelEditor ()
    {
        backNeedsToGoToMainMenu = false;
        Back();

        if ( SingleSceneSingleton<LevelManager>.Exists )
        {
            SingleSceneSingleton<LevelManager>.Instance.GoToLevelEditor();
        }
    }

    /// <summary>
    /// Logs the End click and the submit status, submits CurrentTrialScore to the leaderboard, then
    /// navigates to the main menu; outside the daily score challenge it only logs an error.
    /// </summary>
    public void OnNextButtonClick()
    {
        if (GameController.GameMode == GameMode.DailyScoreChallenge)
        {
            HandleGameOverAnalyticsEvent(CLICK_DC_GAMEOVER.End);
            HandleSubmitScoreAnalyticsEvent();
            DailyChallengeController.SubmitLeaderboardScore(SingleSceneSingleton<LevelManager>.Instance.CurrentTrialScore, -1);

            Singleton<GameController>.Instance.NavigateToMainMenuFromGame();
        }
        else
        {
            Debug.LogError("Should not be able to get this call. Check references in Game Over prefab");
        }
    }

    /// <summary>
    /// Time-up takes precedence; otherwise a missing checkpoint id means Fail and a reached
    /// checkpoint means CheckpointFail.
    /// </summary>
    private void HandleSubmitScoreAnalyticsEvent()
    {
        if (GameController.GameMode != GameMode.DailyScoreChallenge)
            return;

        DC_SUBMITSCORE_STATUS value;
        if (gameoverReason == GameOverReason.TimeUp)
        {
            value = DC_SUBMITSCORE_STATUS.Timeout;
        }
        else if (string.IsNullOrEmpty(SingleSceneSingleton<LevelManager>.Instance.currentCheckpointIdentifier))
        {
            value = DC_SUBMITSCORE_STATUS.Fail;
        }
        else
        {
            value = DC_SUBMITSCORE_STATUS.CheckpointFail;
        }

        UREvents.TrackDCSubmitScoreState(value);
    }

    /// <summary>
    /// Unlike the submit helper it also accepts DailyChallenge mode; the click is filed under
    /// timeout, no-checkpoint or after-checkpoint with the same precedence as the submit status.
    /// </summary>
    private void HandleGameOverAnalyticsEvent(CLICK_DC_GAMEOVER gameOverClickReason)
    {
        if (GameController.GameMode != GameMode.DailyScoreChallenge && GameController.GameMode != GameMode.DailyChallenge)
            return;

        if (gameoverReason == GameOverReason.TimeUp)
        {
            UREvents.TrackDCFailTimeoutClick(gameOverClickReason);
        }
        else if (string.IsNullOrEmpty(SingleSceneSingleton<LevelManager>.Instance.currentCheckpointIdentifier))
        {
            UREvents.TrackDCFailNoCheckpointClick(gameOverClickReason);
        }
        else
        {
            UREvents.TrackDCFailAfterCheckpointClick(gameOverClickReason);
        }
    }
}
