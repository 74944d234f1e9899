/*
 * Shows a cross-promotion screen. A shared, lazily built looping VideoPlayer renders the chosen
 * game's clip into a render texture, and a timer blocks Back until a countdown from the settings
 * sheet ends. SetCrossGameType comes before appearing, since the clip path and advert use
 * crossGameType. On appear, the clip is loaded, prepared and played, either at once or on
 * prepareCompleted. On disappear, the clip is unloaded and the player destroyed.
 */
using TSGUI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

public class AppPromoViewController : TSViewController
{
    private static VideoPlayer videoPlayer;

    [SerializeField]
    private RenderTexture renderTextureForVideo;
    [SerializeField]
    private AppPromoTimerView timerView;
    [SerializeField]
    private CrossPromoAdvertisementView advertisementButton;

    private CrossGameType crossGameType;
    private int countdownTime;
    private bool waitForCountdown;

    public static VideoPlayer VideoPlayer
    {
        get
        {
            // Unity's null check is also true once the player's GameObject was destroyed on
            // disappear, so a fresh player is built on the next use.
            if (videoPlayer == null)
            {
                videoPlayer = new GameObject("VideoPlayer").AddComponent<VideoPlayer>();
                videoPlayer.source = VideoSource.VideoClip;
                videoPlayer.isLooping = true;
                videoPlayer.playOnAwake = false;
                videoPlayer.Stop();
            }

            return videoPlayer;
        }
    }


    public void SetCrossGameType(CrossGameType gameType)
    {
        this.crossGameType = gameType;
        // A deadline of time zero already lies in the past, so the timer counts as finished until
        // ViewWillAppear sets the real deadline.
        timerView.SetData(0);

        advertisementButton.SetData(gameType);
    }

    public override void ViewWillAppear(bool animated)
    {
        if (renderTextureForVideo != null)
        {
            VideoPlayer.targetTexture = renderTextureForVideo;

            VideoClip clip = URResources.Load<VideoClip>(
                ResourceType.IP_SPECIFIC,
                crossGameType.GetVideoPath()
            );

            VideoPlayer.clip = clip;
            VideoPlayer.Prepare();

            if (GameController.debugMessagesActive)
            {
                Debug.Log("Attempting to prepare video for: " + crossGameType.ToString());
            }
        }
        
        var countDownTime = 0;
        GameController.DataSheet.Settings.TryGetInt("crosspromo_video_countdown", out countDownTime);

        // The deadline is absolute: a setting of 5 read at unscaledTime 100 keeps Back blocked
        // until 105.
        float timerViewCompletionTime = Time.unscaledTime + countDownTime;
        this.timerView.SetData(timerViewCompletionTime);

        PackHighlightEffect.SetHighlightEffect(false);
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        if (renderTextureForVideo != null)
        {
            if (VideoPlayer.isPrepared)
            {
                if (GameController.debugMessagesActive)
                {
                    Debug.Log("Attempting to play video: " + crossGameType.ToString());
                }

                VideoPlayer.Play();
            }
            else
            {
                // When preparation begun in ViewWillAppear has not finished, playback starts from
                // the completion event instead.
                VideoPlayer.prepareCompleted += VideoPlayer_PrepareCompleted;
                VideoPlayer.Prepare();
            }
        }

        UREvents.SetCurrentScreen("App Promo");
    }

    private void VideoPlayer_PrepareCompleted(VideoPlayer source)
    {
        if (GameController.debugMessagesActive)
        {
            Debug.Log("Attempting to play video after preparing video for: " + crossGameType.ToString());
        }
        VideoPlayer.Play();
    }

    public override void ViewDidDisappear(bool animated)
    {
        base.ViewDidDisappear(animated);

        if (renderTextureForVideo != null)
        {
            // The clip is read before being detached so it can still be unloaded.
            VideoClip c = AppPromoViewController.VideoPlayer.clip;

            VideoPlayer.clip = null;
            Resources.UnloadAsset(c);
            Destroy(AppPromoViewController.VideoPlayer.gameObject);
        }
        
        PackHighlightEffect.SetHighlightEffect(true);
    }

    public override void Back()
    {
        // Back is ignored while the countdown is running.
        if (!timerView.IsFinished)
        {
            return;
        }
        base.Back();
    }
}
