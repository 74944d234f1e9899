/*
 * Shows a watch-ad button that doubles rewards. While enabled, it listens to DaltavikAds for
 * rewarded-ad availability, which toggles the reward container and fades the button in or out.
 * Pressing the button sends two tracking events and shows a rewarded ad; only a successful view
 * raises onRewardsDoubled. watchAdEffectEnd records whether the button is currently shown, so
 * repeated availability notices don't replay the effect.
 */
using System;
using TSGUI;
using UnityEngine;

public class DoubleRewardsView : MonoBehaviour
{
    public event Action onRewardsDoubled;

    private void TriggerOnRewardsDoubled()
    {
        if (this.onRewardsDoubled != null)
        {
            this.onRewardsDoubled();
        }
    }

    [SerializeField]
    private GameObject rewardContainer;

    [SerializeField]
    private TSEffectsGroup watchRewardAdEffectsGroup;

    [SerializeField]
    private CanvasGroup watchRewardAdCanvasGroup;

    private bool watchAdEffectEnd;

    private void OnEnable()
    {
        // Each enable starts hidden and non-interactive, and the flag is reset to match, so the
        // first availability notice plays the show effect.
        this.watchRewardAdCanvasGroup.alpha = 0f;
        this.watchRewardAdCanvasGroup.blocksRaycasts = false;
        this.watchRewardAdCanvasGroup.interactable = false;
        this.watchAdEffectEnd = false;
        DaltavikAds.RegisterRewardedAdCallbacks(new Action(this.OnVideoAdAvailable), new Action(this.OnVideoAdNotAvailable));
    }

    private void OnDisable()
    {
        DaltavikAds.UnregisterRewardedAdCallbacks(new Action(this.OnVideoAdAvailable), new Action(this.OnVideoAdNotAvailable));
    }

    private void OnVideoAdAvailable()
    {
        this.AdjustShownContainer(true);
    }

    private void OnVideoAdNotAvailable()
    {
        this.AdjustShownContainer(false);
    }

    private void AdjustShownContainer(bool adAvailable)
    {
        this.rewardContainer.SetActive(adAvailable);
        if (adAvailable)
        {
            // Availability notices can repeat, so the show effect and interactivity only switch on
            // once per hidden-to-shown change.
            if (!this.watchAdEffectEnd)
            {
                this.watchRewardAdEffectsGroup.Play(true);
                this.watchRewardAdCanvasGroup.blocksRaycasts = true;
                this.watchRewardAdCanvasGroup.interactable = true;
                this.watchAdEffectEnd = true;
            }
        }
        else if (this.watchAdEffectEnd)
        {
            // Hides only a button that was shown, so an unavailable notice for an already hidden
            // button does nothing.
            this.watchRewardAdEffectsGroup.Play(false);
            this.watchRewardAdCanvasGroup.blocksRaycasts = false;
            this.watchRewardAdCanvasGroup.interactable = false;
            this.watchAdEffectEnd = false;
        }
    }

    public void OnPress_WatchRewardAd()
    {
        UREvents.TrackClickedMainMenuButton("Double Reward");
        UREvents.TrackShowVideoAdEvent("Reward Doubler");
        DaltavikAds.ShowRewardedAd(new Action<bool>(this.OnWatchedVideoAd));
    }

    private void OnWatchedVideoAd(bool succes)
    {
        // A skipped or failed ad grants nothing and raises no event.
        if (!succes)
        {
            return;
        }
        this.TriggerOnRewardsDoubled();
    }
}
