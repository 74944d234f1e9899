/*
 * Collects wallet changes for analytics into batches, one per reason, and sends each batch as a
 * single wallet inventory event. Callers add currency or item changes with
 * QueueWalletCurrencyEvent or QueueWalletInventoryEvent. Both use one static dictionary keyed by
 * reason string, where each reason holds a TrackingData. The first queue call fixes that
 * TrackingData's location, and its lists grow with every later call. SendWalletEvent passes a
 * reason's lists to DaltavikEvents and removes the entry, while ResetWalletQueue drops an entry
 * without sending it. The reason and location strings below are the labels callers pass in, and
 * LogQueues reports batches that are still waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelriNex.Unity.Helpers.GameData;
using SelriNex.Unity.Helpers.PlayerData;
using UnityEngine;

/// <summary>
/// This script offers a cleaner solution for searching / processing wallet currency and item events.
/// Writing strings to update items and charcaters is a terrible and inefficient way of doing this, so we're defining virtual classes
/// to handle these values in a more flexible way.
/// </summary>
public class DaltavikWalletUtil
{
    // ***** Tracking ***** //
    const string C_GOLD = "Gold";
    const string C_DIAMOND = "Diamond";
    const string C_TICKET = "Ticket";

    // Reasons as defined by the SDK
    public static string Reason_RewardAds = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.RewardAds;
    /// <summary>
    /// Like Reason_RewardAds above, these are static fields read from the SDK's
    /// PlayerDataUpdateReasons when the class is initialized. They are not compile-time constants,
    /// so, unlike the const reasons below, they cannot be used as switch case labels.
    /// </summary>
    public static string Reason_ItemBought = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought;
    public static string Reason_ItemSold = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemSold;
    public static string Reason_EventReward = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.EventReward;
    public static string Reason_LoginReward = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.LoginReward;
    public static string Reason_IAP = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.IAP;
    public static string Reason_ItemUpgrade = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemUpgrade;
    public static string Reason_BonusFeatures = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.BonusFeatures;
    public static string Reason_Trade = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.Trade;
    public static string Reason_ClientServerMismatch = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ClientServerMismatch;
    public static string Reason_ItemPickedUp = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemPickedUp;
    public static string Reason_ServerUpdate = SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ServerUpdate;

    /// <summary>
    /// These const reasons are sent verbatim as the event's reason. Reason_Merge is handled
    /// differently by SendWalletEvent, which removes a batch under it without forwarding it to
    /// DaltavikEvents.
    /// </summary>
    public const string Reason_FreePowerup = "Free Powerup";
    public const string Reason_Merge = "Client-Server Merge";
    public const string Reason_Cheat = "Cheat";

    /// <summary>
    /// Game-flow reasons. Which batch a change joins depends only on the exact reason string, so
    /// two callers that use the same constant add to the same pending batch.
    /// </summary>
    public const string Reason_StartNormalGame = "Start Normal Game";
    public const string Reason_StartEndlessGame = "Start Endless Game";
    public const string Reason_StartUserCreatedGame = "Start User Created Game";
    public const string Reason_RetryGame = "Retry Game";
    public const string Reason_RetryGameLastCheckpoint = "Retry Game From Last Checkpoint";
    public const string Reason_RetryGameDailyChallenge = "Retry Daily Challenge Ingame";
    public const string Reason_LevelShare = "Shared Level";
    public const string Reason_DailyLogin = "Daily Login";
    public const string Reason_DailyChallengeRaceGhost = "Daily Challenge Race Ghost";
    public const string Reason_DailyChallengeAnte = "Daily Challenge Ante";
    public const string Reason_DailyChallengeObserveGhost = "Daily Challenge Observe Ghost";
    public const string Reason_AutomaticTicketRefill = "Automatic Ticket Refill";
    public const string Reason_PowerupUsed = "Powerup Used";
    public const string Reason_ChestOpen = "Chest Open";
    public const string Reason_StartDailyChallenge = "Start Daily Challenge Race";
    public const string Reason_TryOutPurchase = "Try-out Purchase";
    public const string Reason_TicketPurchase = "Ticket Purchase";
    public const string Reason_UnlockNextLevel = "Unlock Next Level";
    public const string Reason_DoubleRewards = "Double Reward Button";
    public const string Reason_RewatchObserverMatchDailyChallenge = "Rewatch Observer Match ( Daily Challenge )";
    public const string Reason_DiamondsButtonSelection = "Diamonds Button ( Selection Screen )";
    public const string Reason_DiamondsButtonStore = "Diamonds Button ( Store Screen )";
    public const string Reason_DiamondsButtonMainMenu = "Diamonds Button ( Main Menu Screen )";
    public const string Reason_OfferWallButtonSelection = "Offer Wall Button ( Selection Screen )";
    public const string Reason_OfferWallButtonStore = "Offer Wall Button ( Store Screen )";
    public const string Reason_OfferWallButtonInstantBuyPopup = "Offer Wall Button ( Instant Buy Currency )";
    public const string Reason_TryOutSelectionScreen = "Try-out Button ( Selection Screen )";
    public const string Reason_TryOutRecommended = "Try-out Button ( Recommended Popup )";
    public const string Reason_TryOutGameFailed = "Try-out Button ( Game Failed Screen )";
    public const string Reason_NotEnoughTickets = "Not Enough Tickets";
    public const string Reason_SpinAgain = "Spin Again Button";
    public const string Reason_CoinDoublerResultsScreen = "Coin Doubler ( Results screen )";
    public const string Reason_MultiplayerRetry = "Multiplayer Retry Button";
    public const string Reason_UpgradeStat = "Stat Upgrade";
    public const string Reason_PromoComingFromGameplay = "Promo Popup ( Coming from gameplay )";
    public const string Reason_SpecialOffer = "Special Offer";
    public const string Reason_WatchedAd = "Watched Ad";
    public const string Reason_TapjoyOfferReward = "Tapjoy Offer Reward"; // Tracking Tapjoy offer wall rewards

    /// <summary>
    /// Location strings are stored in TrackingData.Location and are logged and sent with the batch.
    /// They are not part of the dictionary key, so the reason alone decides which batch a change
    /// joins.
    /// </summary>
    public const string Location_Merge = "Merge";
    public const string Location_Cheat = "Cheat";

    public const string Location_Menu = "Menu";
    public const string Location_GameOverOutOfLives = "Game Over Out of Lives";
    public const string Location_Store = "Store";
    public const string Location_InitialUnlock = "Default Unlock";
    public const string Location_IAPPackUnlock = "IAP Pack Unlock";
    public const string Location_TestComplete = "Level Test Complete";
    public const string Location_Ingame = "Ingame";
    public const string Location_DailyChallenge = "DailyChallenge";
    public const string Location_CharacterSelect = "Character Selection";
    /// <summary>
    /// This has the same text as Location_CharacterSelect, so events tagged with either constant
    /// carry an identical location.
    /// </summary>
    public const string Location_SelectionScreen = "Character Selection";
    public const string Location_RideSelect = "Ride Selection";
    public const string Location_PackSelect = "Pack Selection";
    public const string Location_Paused = "Game Paused";
    public const string Location_Results = "Game Results";
    public const string Location_DailyChallenge_Results = "Game Daily Challenge Results";
    public const string Location_ChestScreenAfterResults = "Game Chest Screen After Results";
    public const string Location_LevelSelect = "Level Select";
    public const string Location_Powerup = "Powerup";
    public const string Location_IAPPackView = "IAP Pack Popup";
    public const string Location_IAPStoreView = "IAP Store Popup";
    public const string Location_PushNotification = "Push Notification";
    public const string Location_PackPreview = "Pack Preview";
    public const string Location_TryOutOffer = "Try Out Offer";
    public const string Location_SpecialOfferResults = "Special Offer Results";
    public const string Location_DoubleReward = "Reward Doubler";
    public const string Location_AddCurrencyViaPopup = "Add Currency Via Popup";
    public const string Location_BottomLimitedOfferButtons = "Bottom Limited Offer Buttons";
    public const string Location_UnlockAllWorldsPopup = "Unlock All Worlds Popup";
    public const string Location_LimitedTimeOfferOneHour = "Limited time offer ( 1 Hour promotion )";
    public const string Location_OfferWall = "Offer Wall";

    /// <summary>
    /// TrackCurrency forwards the numeric value as the type field of each currency entry, e.g.
    /// Diamond becomes 1.
    /// </summary>
    public enum CurrencyType
    {
        Gold = 0,
        Diamond = 1,
        Ticket = 2
    }

    /// <summary>
    /// Numbering starts at 1, so no member is zero; a default TrackingItemType holds 0, which
    /// matches none of these names.
    /// </summary>
    public enum TrackingItemType
    {
        Consumable = 1,
        Booster = 2,
        Permanent = 3
    }

    /// <summary>
    /// Converts a CurrencyType to a readable string.
    /// </summary>
    public static string CurrencyTypeToString(CurrencyType currencyType)
    {
        // Maps each member to its fixed label. A value cast from an int outside 0 to 2 falls to
        // default and gives the currency entry an empty name.
        switch (currencyType)
        {
            case CurrencyType.Gold:
                return C_GOLD;
            case CurrencyType.Diamond:
                return C_DIAMOND;
            case CurrencyType.Ticket:
                return C_TICKET;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Sets a Wallet update event for items based on reason and location.
    /// </summary>
    public static void QueueWalletInventoryEvent(string reason, string location, string identifier, int amount, int delta, TrackingItemType type)
    {
        // The first call for a reason creates the batch and fixes its location. Later calls for
        // the same reason reuse it and ignore their own location argument, e.g. queueing at Store
        // and then at Menu under one reason sends Store. The reason must not be null, since
        // Dictionary throws ArgumentNullException for a null key.
        TrackingData trackingData;

        // If no queue exists with for the reason with, start a new queue!
        if (!trackingQueue.ContainsKey(reason))
        {
            trackingData = new TrackingData(location);
            trackingQueue.Add(reason, trackingData);

        }
        else    // If queue exists, find it for further updates.
        {
            trackingData = trackingQueue[reason];
        }

        // Adding new data to this queue
        trackingData.TrackItem(identifier, amount, delta, type);
    }

    /// <summary>
    /// Sets a Wallet update event for currency based on reason and location.
    /// </summary>
    public static void QueueWalletCurrencyEvent(string reason, string location, CurrencyType currencyType, int amount, int delta)
    {
        // Works like QueueWalletInventoryEvent. Each call appends a separate entry, so two Gold
        // changes under one reason send two Gold entries rather than one summed entry.
        TrackingData trackingData;

        // If no queue exists with for the reason with, start a new queue!
        if (!trackingQueue.ContainsKey(reason))
        {
            trackingData = new TrackingData(location);
            trackingQueue.Add(reason, trackingData);

        }
        else    // If queue exists, find it for further updates.
        {
            trackingData = trackingQueue[reason];
        }

        // Adding new data to this queue
        trackingData.TrackCurrency(currencyType, amount, delta);
    }

    /// <summary>
    /// Checks if a queue exists by a certain reason, and sends a Wallet Inventory event.
    /// </summary>
    public static void SendWalletEvent(string reason)
    {
        // Check if this queue exists
        if (!trackingQueue.ContainsKey(reason))
        {
            // Sending a reason that was never queued, or was already sent or reset, does nothing,
            // so queue calls must come before this one.
            return;
        }

        TrackingData trackingData = trackingQueue[reason];
        // The batch is logged only when DaltavikEvents.LogEvents is set; sending does not depend
        // on it.
        if (DaltavikEvents.LogEvents)
        {
            Debug.Log("[WALLET EVENT] Sending Reason = " + reason + ", Location = " + trackingData.Location);
        }

        // Do NOT call DaltavikEvents.TrackWalletInventoryEvent with reason "Client-Server Merge" because it's pointless and will crash!
        // Every player will merge sooner or later.
        if (reason != Reason_Merge)
        {
            // The tracked lists are passed as they are. The TrackingData is then removed from the
            // dictionary, so a later queue call under the same reason starts a new batch with a
            // possibly different location.
            DaltavikEvents.TrackWalletInventoryEvent(reason, trackingData.Location, trackingData.TrackingCurrencies, trackingData.TrackingItems);
        }

        // Clean up the queue, we've sent it off.
        trackingQueue.Remove(reason);
    }

    /// <summary>
    /// Removes a queue from the dictionary.
    /// </summary>
    public static void ResetWalletQueue(string reason)
    {
        // Discards a pending batch without sending it, so the changes it holds are never reported.
        // A reason with no batch is ignored.
        if (trackingQueue.ContainsKey(reason))
        {
            trackingQueue.Remove(reason);
        }
    }

    /// <summary>
    /// Builds the reason label for a reward. The location argument is used only by the two doubler
    /// cases: with location "Game Results", RewardDoubler returns Reason_RewardAds followed by " -
    /// Double Rewards - Game Results". Any source without a case here returns "Reward".
    /// </summary>
    public static string GetRewardReasonString(RewardSource source, string location)
    {
        switch (source)
        {
            case RewardSource.FacebookConnect:
                return "Facebook Connect";

            case RewardSource.Video:
                return Reason_RewardAds;

            case RewardSource.DailyBonus:
                return Reason_DailyLogin;

            case RewardSource.PrizeWheel:
                return "Prize Wheel";
            
            case RewardSource.LevelUp:
                return "Level Up";
            
            case RewardSource.DailyChallenge:
                return "Daily Challenge";

            case RewardSource.IAP:
                return Reason_IAP;
            
            case RewardSource.Purchase:
                return Reason_ItemBought;
            
            case RewardSource.Achievement:
                return "Achievement Unlocked";

            case RewardSource.RewardDoubler:
            case RewardSource.CoinRewardDoubler:
                return $"{Reason_RewardAds} - Double Rewards - {location}";

            case RewardSource.SpinAgainPrizeWheel:
                return $"{Reason_RewardAds} - Spin Again";

            case RewardSource.DailyQuest:
                return "Daily Quest";

            case RewardSource.DailyQuestGrandPrizeChest:
                // The label depends on RewardManager.activeRewardChestType at the time of the
                // call, so that value must already hold the chest being rewarded. An unlisted
                // chest type gives "DQ Chest".
                switch (RewardManager.activeRewardChestType)
                {
                    case DailyQuestGrandPrizeChestType.BRONZE:
                        return "DQ Chest Bronze";

                    case DailyQuestGrandPrizeChestType.SILVER:
                        return "DQ Chest Silver";

                    case DailyQuestGrandPrizeChestType.GOLD:
                        return "DQ Chest Gold";

                    case DailyQuestGrandPrizeChestType.PLATINUM:
                        return "DQ Chest Platinum";

                    default:
                        return "DQ Chest";
                }

            case RewardSource.SpecialOffer:
                return Reason_SpecialOffer;

            case RewardSource.OfferWall:
                // The reason returned here is the text of Location_OfferWall, "Offer Wall", not a
                // Reason_ constant.
                return Location_OfferWall;
        }
        return "Reward";

    }

    #region Queues

    /// <summary>
    /// Keyed by reason, so at most one pending batch exists per reason. Being static, batches stay
    /// here across every caller until they are sent or reset.
    /// </summary>
    private static Dictionary<string, TrackingData> trackingQueue = new Dictionary<string, TrackingData>();
    private static float queueLogTimestamp = 0f;
    /// <summary>
    /// Throttle state for LogQueues. The counter grows by one for each logged entry; once it passes
    /// maxQueueLogCount, logging pauses until queueResetDuration seconds of unscaled time have
    /// passed since the last logged entry.
    /// </summary>
    private static float queueResetDuration = 300f;
    private static int queueLogCounter = 0;
    private static int maxQueueLogCount = 50;

    /// <summary>
    /// Logs the current recorded queues in the class. This is to check if we have any half-initialized queues still without further events and send times.
    /// </summary>
    public static void LogQueues()
    {
        // This method gets called from Update - using some logic to avoid it getting called all the time as there will be "ghost" events ongoing during the session.
        if (queueLogCounter > maxQueueLogCount)
        {
            // E.g. if an entry was logged at 10 s of unscaled time and the counter is now 51,
            // which is above 50, every call returns here until unscaledTime exceeds 310 s.
            // Unscaled time keeps counting while Time.timeScale is 0.
            if (Time.unscaledTime <= queueLogTimestamp + queueResetDuration)
            {
                return;
            }

            // After the pause both values reset and logging resumes. The timestamp is set again by
            // the next entry that is logged.
            queueLogCounter = 0;
            queueLogTimestamp = 0f;
        }

        if (trackingQueue.Count > 0)
        {
            foreach (KeyValuePair<string, TrackingData> entry in trackingQueue)
            {
                Debug.Log("Queue exists! " + "Reason = " + entry.Key + ", Location = " + entry.Value.Location);

                // The counter grows per entry, not per call, and the limit is checked only at the
                // start of a call. One call can therefore log every pending batch and push the
                // counter past the limit, e.g. from 50 to 53 with three batches.
                queueLogCounter++;
                queueLogTimestamp = Time.unscaledTime;
            }
        }
    }

    /// <summary>
    /// A container for a data we track regarding a change by specified reason.
    /// </summary>
    class TrackingData
    {
        /// <summary>
        /// Set once in the constructor and exposed only through the read-only Location property.
        /// </summary>
        private string location;
        private List<TrackingItem> trackingItems = new List<TrackingItem>();
        private List<TrackingCurrency> trackingCurrencies = new List<TrackingCurrency>();

        public TrackingData(string location)
        {
            this.location = location;
        }

        public string Location
        {
            get
            {
                return location;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so the list handed to DaltavikEvents is the
        /// same object that the queue calls filled.
        /// </summary>
        public List<TrackingItem> TrackingItems
        {
            get
            {
                return trackingItems;
            }
        }

        public List<TrackingCurrency> TrackingCurrencies
        {
            get
            {
                return trackingCurrencies;
            }
        }

        public void TrackCurrency(CurrencyType currencyType, int amount, int delta)
        {
            // The amount argument is stored as currentBalance and delta as the change. The name
            // comes from CurrencyTypeToString, so an out-of-range type gives an empty name with
            // its raw int as type.
            TrackingCurrency trackingCurrency = new TrackingCurrency()
            {
                name = CurrencyTypeToString(currencyType),
                currentBalance = amount,
                delta = delta,
                type = (int)currencyType
            };
            trackingCurrencies.Add(trackingCurrency);
        }

        public void TrackItem(string identifier, int amount, int delta, TrackingItemType type)
        {
            // The identifier string becomes the item name unchanged, so the same item queued twice
            // appears as two entries with the same name.
            TrackingItem trackingItem = new TrackingItem()
            {
                name = identifier,
                amount = amount,
                delta = delta,
                type = -1 // yep, in this project this seems right.
            };
            trackingItems.Add(trackingItem);
        }
    }
    #endregion
}
