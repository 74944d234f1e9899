using System;
using System.Collections.Generic;
using SelriNex.Unity.Base.SDK;
using UnityEngine;

/// <summary>
/// Controls how push notification's rewards are claimed.
/// </summary>
public class DaltavikPushNotifications : Singleton<DaltavikPushNotifications>
{
    // Purchase status for push notification's rewards will be tracked here - an alternative to adding this in the PlayerData file.
    private List<string> notificationRewardsCache = new List<string>();
    private List<string> poppedRewardsCache = new List<string>();

    // ***** Events ***** //
    void Start()
    {
        Debug.LogError("Unable to subscribe to push notification reward!");
    }

    public override void OnDestroy()
    {

    }

    // ***** Callbacks ***** //
    private void OnDaltavikPushNotificationReward(PushNotificationRewardResponse rewardResponse)
    {
        // The tag and the log both read data.eventData, so a response missing any layer is dropped
        // here.
        if (rewardResponse == null || rewardResponse.data == null || rewardResponse.data.eventData == null)
        {
            Debug.LogError("OnDaltavikPushNotificationReward has invalidresponse!");
            return;
        }

        // Only "reward" actions queue anything; any other action is logged and ignored.
        if (rewardResponse.action != "reward")
        {
            Debug.LogError("OnDaltavikPushNotificationReward got action response that wasn't reward! " + rewardResponse.action);
            return;
        }

        // Logging runs only after validation, because it dereferences data.eventData.
        LogReponse(rewardResponse);

        // The tag is built from the currency id alone, e.g. currencyId 5 gives
        // "push_notification_5", so two rewards with the same id share one tag.
        string tag = rewardResponse.data.eventData.currencyId.ToString();
        tag = "push_notification_" + tag;

        // Ignore this request if we already read this tag
        if(poppedRewardsCache.Contains(tag))
        {
            // A tag already handed out by PopReward stays blocked until the game loses focus.
            return;
        }

        // Prevent already existing tag from being registered
        if(notificationRewardsCache.Contains(tag) == false)
        {
            // A tag waiting in the queue is kept once, so repeated responses give a single pending
            // reward.
            notificationRewardsCache.Add(tag);
        }
    }

    /// <summary>
    /// Takes the next pending push notification reward tag.
    /// </summary>
    /// <returns><c>Tag String</c> if a push notification reward is pending, <c>null</c> otherwise.</returns>
    public string PopReward()
    {
        // Callers must handle null when nothing is pending.
        if(notificationRewardsCache.Count == 0)
        {
            return null;
        }

        // Tags leave in arrival order, first in first out.
        string convertedTag = notificationRewardsCache[0];
        notificationRewardsCache.RemoveAt(0);

        // Track current read rewards - this is because the push notification reward response
        // can be fired again when minimizing the game after using this method.
        // We clear this cache when the game loses focus to close this loop correctly.
        poppedRewardsCache.Add(convertedTag);
        return convertedTag;
    }

    /// <summary>
    /// Event called when focus state changes.
    /// </summary>
    void OnApplicationFocus(bool isFocused)
    {
        // After this clear, a repeated response for an already claimed tag can be queued again.
        if(isFocused == false)
        {
            // When minimizing the game, clear the current read rewards
            poppedRewardsCache.Clear();
        }
    }

    // **** Testing **** //
    /// <summary>
    /// Calls the <c>OnDaltavikPushNotificationReward</c> method with a dummy PushNotificationRewardResponse value. Used for testing.
    /// </summary>
    public void SendTestPushNotificationReward(int id)
    {
        // Only the fields that validation and the tag need are filled; name, message and type stay
        // unset in the log.
        PushNotificationRewardResponse testRewardResponse = new PushNotificationRewardResponse();
        testRewardResponse.data = new PushRewardEventData();
        testRewardResponse.data.eventData = new NotificationRewardData();
        testRewardResponse.data.eventData.currencyId = id;
        testRewardResponse.action = "reward";

        OnDaltavikPushNotificationReward(testRewardResponse);
    }

    /// <summary>
    /// Logs the PushNotificationRewardResponse details.
    /// </summary>
    private void LogReponse(PushNotificationRewardResponse rewardResponse)
    {
        string log = "RewardResponse: ";
        log += "Name = " + rewardResponse.name;
        log += ". Message = " + rewardResponse.message;
        log += ". Type = " + rewardResponse.type;
        log += ". Action = " + rewardResponse.action;
        log += ". EventData = { " + rewardResponse.data.eventData.currencyId + ", " + rewardResponse.data.eventData.currencyName + ", " + rewardResponse.data.eventData.reward + " } ";
        Debug.Log(log);
    }
}
