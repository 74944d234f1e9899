/*
 * Tracks which rides the player owns and each owned ride's stat upgrades, and combines two saved
 * copies of that state. Every ownership check goes through GetRideById, which counts a ride as
 * owned when the VIP subscription covers it, when it is in the saved list, or when a bought pack
 * holds it as another prize; the pack case adds the ride to the list on the spot. Purchases take
 * the currency first, then unlock the ride, then send or reset the queued wallet events depending
 * on whether the unlock worked. Unlock objects come from a per-identifier cache, so the VIP path
 * and the list can hand out the same instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class PlayerRideUnlockModel
{
    /// <summary>
    /// Saved list of owned rides, in unlock order; First reads index 0. Entries may be null and
    /// lookups skip them.
    /// </summary>
    public List<PlayerRideUnlock> playerRideUnlocks = new List<PlayerRideUnlock>();

    [SerializeField]
    List<UnlockableRide> unlockableRides = new List<UnlockableRide>();

    /// <summary>
    /// Private and not marked [SerializeField], so Unity's serializer skips it and it is refilled
    /// on demand by GetCachedUnlockObject. Each identifier gets one shared PlayerRideUnlock.
    /// </summary>
    private Dictionary<string, PlayerRideUnlock> cachedUnlocks = new Dictionary<string, PlayerRideUnlock>();

    public PlayerRideUnlockModel()
    {
 
    }

    /// <summary>
    /// Keeps the caller's list reference, so later unlocks also appear in the caller's list.
    /// </summary>
    public PlayerRideUnlockModel(List<PlayerRideUnlock> data)
    {
        playerRideUnlocks = data;
    }

    /// <summary>
    /// Shares both lists with the source model rather than copying them, so changes to this model's
    /// lists show up in the source as well.
    /// </summary>
    public PlayerRideUnlockModel(PlayerRideUnlockModel data)
    {
        playerRideUnlocks = data.playerRideUnlocks;
        unlockableRides = data.unlockableRides;
    }


    [Serializable]
    public class UnlockableRide
    {
        public string unlockableRideIdentifier;

        public UnlockableRide(string unlockableRideIdentifier)
        {
            this.unlockableRideIdentifier = unlockableRideIdentifier;
        }
    }


    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    /// <summary>
    /// Null for a null or empty list, otherwise the first saved unlock.
    /// </summary>
    public PlayerRideUnlock First
    {
        get
        {
            if (playerRideUnlocks == null || playerRideUnlocks.Count == 0)
            {
                return null;
            }

            return playerRideUnlocks[0];
        }
    }

    /// <summary>
    /// Order matters: a VIP-covered ride returns the cached object and is never added to the saved
    /// list; an owned ride comes from a linear scan; a ride won through a pack is added to the list
    /// with no charge or event, then found by a second scan. A call that only looks like a read can
    /// therefore grow playerRideUnlocks. Returns null when none of the three applies.
    /// </summary>
    public PlayerRideUnlock GetRideById(string identifier)
    {
        // IF USER IS A SUBSCRIBER UNLOCK ALL ITEMS
        if (PlayerData.CurrentVIPSubscriptionUnlocks(identifier) == true)
        {
            return GetCachedUnlockObject(identifier);
        }

        // Check if it is already unlocked normally
        for (int index = 0; index < playerRideUnlocks.Count; index++)
        {
            PlayerRideUnlock unlock = playerRideUnlocks[index];
            if (unlock != null && unlock.identifier.Equals(identifier))
            {
                return unlock;
            }
        }

        if (PlayerData.Packs.DidBuyOtherPrizeInPack(identifier))
        {
            UnlockRideInternal(identifier);

            for (int index = 0; index < playerRideUnlocks.Count; index++)
            {
                PlayerRideUnlock unlock = playerRideUnlocks[index];
                if (unlock != null && unlock.identifier.Equals(identifier))
                {
                    return unlock;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Goes through GetRideById, so it can add a pack prize to the saved list as a side effect.
    /// </summary>
    public bool HasUnlocked(string identifier)
    {
        return GetRideById(identifier) != null;
    }

    /// <summary>
    /// Charges by passing a negative amount to AddGold or AddDiamonds; for example, cost 500 with
    /// buyWithGold true calls AddGold(-500, …). An owned ride returns true without charging, and a
    /// ride missing from the data sheet returns false before any charge.
    /// </summary>
    public bool PurchaseRideCustomAmount(string identifier, int cost, bool buyWithGold, string reason, string location)
    {
        if (GetRideById(identifier) != null)
        {
            return true; // Always return true when we already purchased 
        }

        DataRide ride = DataSheet.Rides.GetRideByIdentifier(identifier);
        if (ride == null)
        {
            return false;
        }

        bool purchaseSuccess = false;
        if (buyWithGold == true)
        {
            purchaseSuccess = GameController.PlayerData.Currencies.AddGold(-cost, reason, location, ride.name);
        }
        else
        {
            purchaseSuccess = GameController.PlayerData.Currencies.AddDiamonds(-cost, reason, location, ride.name);
        }

        if (purchaseSuccess == true)
        {
            // UnlockRide queues the inventory event. A successful unlock sends the queued events
            // under the reason, and a failed one resets that queue so nothing stale is sent later.
            bool unlockSuccess = UnlockRide(identifier, reason, location);
            if (unlockSuccess)
            {
                DaltavikWalletUtil.SendWalletEvent(reason);
            }
            else
            {
                DaltavikWalletUtil.ResetWalletQueue(reason);
            }
            return unlockSuccess;
        }

        return false;
    }

    /// <summary>
    /// Takes the sheet cost for the chosen currency, cast to int so any fraction is dropped. Unlike
    /// PurchaseRideCustomAmount, a ride missing from the sheet returns true here.
    /// </summary>
    public bool PurchaseRide(string identifier, bool buyWithGold, string reason, string location)
    {
        DataRide ride = GameController.DataSheet.Rides.GetRideByIdentifier(identifier);
        if (ride == null)
        {
            return true;
        }

        if (buyWithGold == true)
        {
            return PurchaseRideCustomAmount(identifier, (int)ride.goldCost, buyWithGold, reason, location);
        }
        else
        {
            return PurchaseRideCustomAmount(identifier, (int)ride.diamondCost, buyWithGold, reason, location);
        }
    }

    /// <summary>
    /// Returns false for a ride already owned by any of GetRideById's three routes. This includes a
    /// pack prize that the GetRideById call itself just added.
    /// </summary>
    public bool UnlockRide(string identifier, string reason, string location)
    {
        PlayerRideUnlock unlock = GetRideById(identifier);
        if (unlock != null)
        {
            // Is already unlocked
            return false;
        }

        // Adds the cached object to the saved list; the check above keeps the list free of
        // duplicates.
        unlock = UnlockRideInternal(identifier);

        DataRide ride = DataSheet.Rides.GetRideByIdentifier(identifier);
        if (ride != null && string.IsNullOrEmpty(ride.fixedCharacter) == false)
        {
            // Rides tied to a fixed character unlock that character too.
            PlayerData.CharacterUnlocks.UnlockCharacter(ride.fixedCharacter, reason, location);
        }

        // Send events
        // ------------
        // We need to send an event to the Tracking Service now
        DaltavikWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, DaltavikWalletUtil.TrackingItemType.Permanent);
        // The event is only queued here. The caller decides when to send it, as
        // PurchaseRideCustomAmount does.
        return true;
    }

    /// <summary>
    /// Null for an identifier the data sheet doesn't know. Otherwise the first call creates the
    /// object and every later call returns that same instance.
    /// </summary>
    private PlayerRideUnlock GetCachedUnlockObject(string identifier)
    {
        PlayerRideUnlock unlock = null;
        if (cachedUnlocks.TryGetValue(identifier, out unlock) == false)
        {
            if (DataSheet.Rides.GetRideByIdentifier(identifier) == null)
            {
                return null;
            }

            unlock = new PlayerRideUnlock
            {
                identifier = identifier
            };

            cachedUnlocks.Add(identifier, unlock);
        }

        return unlock;
    }

    /// <summary>
    /// No duplicate check of its own, so callers must first confirm through GetRideById that the
    /// ride isn't owned.
    /// </summary>
    private PlayerRideUnlock UnlockRideInternal(string identifier)
    {
        PlayerRideUnlock unlock = GetCachedUnlockObject(identifier);
        playerRideUnlocks.Add(unlock);
        return unlock;
    }

    /// <summary>
    /// Runs through the PlayerData's RideUnlocks model rather than this instance. Rides already
    /// owned return false there and are skipped. Each new unlock queues an event, but nothing is
    /// sent here.
    /// </summary>
    public void UnlockAllRides(string reason, string location)
    {
        List<DataRide> items = GameController.DataSheet.Rides.AvailableRides;
        foreach (DataRide item in items)
        {
            GameController.PlayerData.RideUnlocks.UnlockRide(item.identifier, reason, location);
        }
    }

    /// <summary>
    /// The identifier must resolve to an owned or VIP-covered ride, since the result of GetRideById
    /// is used without a null check. The cost comes from the unlock's current level for that stat,
    /// and the upgrade happens only after the gold is taken.
    /// </summary>
    public bool PurchaseStatWithGold(string identifier, RideStatType statType, string reason, string location)
    {
        PlayerRideUnlock unlock = GetRideById(identifier);
        int costGold = unlock.GetUpgradeCostGold(statType);

        bool success = PlayerData.Currencies.AddGold(-costGold, reason, location, string.Empty);
        if (success == true)
        {
            unlock.UpgradeStat(statType);
            DaltavikWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, DaltavikWalletUtil.TrackingItemType.Permanent);
            DaltavikWalletUtil.SendWalletEvent(reason);
        }

        return success;
    }

    /// <summary>
    /// Same flow as the gold version, but it charges diamonds.
    /// </summary>
    public bool PurchaseStatWithDiamond(string identifier, RideStatType statType, string reason, string location)
    {
        PlayerRideUnlock unlock = GetRideById(identifier);
        int costDiamond = unlock.GetUpgradeCostDiamonds(statType);

        bool success = PlayerData.Currencies.AddDiamonds(-costDiamond, reason, location, string.Empty);
        if (success == true)
        {
            unlock.UpgradeStat(statType);
            DaltavikWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, DaltavikWalletUtil.TrackingItemType.Permanent);
            DaltavikWalletUtil.SendWalletEvent(reason);
        }

        return success;
    }

    /// <summary>
    /// Upgrades with no charge and only queues the event; unlike the paid paths, it doesn't send
    /// it.
    /// </summary>
    public void UpgradeStatWithRewardAd(string identifier, RideStatType statType, string reason, string location)
    {
        PlayerRideUnlock unlock = GetRideById(identifier);
        unlock.UpgradeStat(statType);
        DaltavikWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, DaltavikWalletUtil.TrackingItemType.Permanent);
    }

    /// <summary>
    /// An owned ride reports its upgraded record. Otherwise the starting acceleration from the data
    /// sheet picks the base record, so the ride must exist in the sheet.
    /// </summary>
    public AccelerationUpgradeRecord GetAccelerationRecord(string rideID)
    {
        PlayerRideUnlock unlock = GetRideById(rideID);
        if (unlock != null)
        {
            return unlock.GetAcceleration();
        }

        return DataSheetManager.AccelerationUpgradeModel.GetDataSheetRecord(DataSheet.Rides.GetRideByIdentifier(rideID).startingAcceleration);
    }

    /// <summary>
    /// Same fallback as acceleration, using the ride's starting speed.
    /// </summary>
    public SpeedUpgradeRecord GetSpeedRecord(string rideID)
    {
        PlayerRideUnlock unlock = GetRideById(rideID);
        if (unlock != null)
        {
            return unlock.GetSpeed();
        }

        return DataSheetManager.SpeedUpgradeModel.GetDataSheetRecord(DataSheet.Rides.GetRideByIdentifier(rideID).startingSpeed);
    }

    /// <summary>
    /// Same fallback as acceleration, using the ride's starting strength.
    /// </summary>
    public StrengthUpgradeRecord GetStrengthRecord(string rideID)
    {
        PlayerRideUnlock unlock = GetRideById(rideID);
        if (unlock != null)
        {
            return unlock.GetStrength();
        }

        return DataSheetManager.StrengthUpgradeModel.GetDataSheetRecord(DataSheet.Rides.GetRideByIdentifier(rideID).startingStrength);
    }

    /// <summary>
    /// The result shares primary's lists through the copy constructor, so additions here also land
    /// in primary. For a ride in both, each stat keeps the higher level and ties go to secondary;
    /// for example, acceleration 3 against 3 takes secondary's record, while speed 5 against 2
    /// keeps primary's. A ride only in secondary is appended as the same object and queues a merge
    /// inventory event, which is not sent here.
    /// </summary>
    public static PlayerRideUnlockModel Merge(PlayerRideUnlockModel primary, PlayerRideUnlockModel secondary)
    {
        PlayerRideUnlockModel result = new PlayerRideUnlockModel(primary);

        // For the rides unlocked, take the one with max upgrade level for each skill (category) and use that as the final one
        for (int i = 0; i < secondary.playerRideUnlocks.Count; i++)
        {
            // Declare new addition, to be eventually added or merged
            PlayerRideUnlock secondaryUnlock = secondary.playerRideUnlocks[i];

            // Matches rides by identifier equality.
            PlayerRideUnlock unlockConcence = result.playerRideUnlocks.FindSafe(j => j.identifier == secondaryUnlock.identifier);
            if (unlockConcence != null)
            {
                // Both have this ride, merge by levels
                AccelerationUpgradeRecord firstUnlockUpgradeAcceleration = unlockConcence.GetAcceleration();
                SpeedUpgradeRecord firstUnlockUpgradeSpeed = unlockConcence.GetSpeed();
                StrengthUpgradeRecord firstUnlockUpgradeStrength = unlockConcence.GetStrength();

                AccelerationUpgradeRecord secondUnlockUpgradeAcceleration = secondaryUnlock.GetAcceleration();
                SpeedUpgradeRecord secondUnlockUpgradeSpeed = secondaryUnlock.GetSpeed();
                StrengthUpgradeRecord secondUnlockUpgradeStrength = secondaryUnlock.GetStrength();

                AccelerationUpgradeRecord finalUpgradeAcceleration = ((firstUnlockUpgradeAcceleration.upgradeLevel > secondUnlockUpgradeAcceleration.upgradeLevel) ? (firstUnlockUpgradeAcceleration) : (secondUnlockUpgradeAcceleration));
                SpeedUpgradeRecord finalUpgradeSpeed = ((firstUnlockUpgradeSpeed.upgradeLevel > secondUnlockUpgradeSpeed.upgradeLevel) ? (firstUnlockUpgradeSpeed) : (secondUnlockUpgradeSpeed));
                StrengthUpgradeRecord finalUpgradeStrength = ((firstUnlockUpgradeStrength.upgradeLevel > secondUnlockUpgradeStrength.upgradeLevel) ? (firstUnlockUpgradeStrength) : (secondUnlockUpgradeStrength));

                unlockConcence.SetAcceleration(finalUpgradeAcceleration.identifier);
                unlockConcence.SetSpeed(finalUpgradeSpeed.identifier);
                unlockConcence.SetStrength(finalUpgradeStrength.identifier);
            }
            else
            {
                // Add the unlock
                result.playerRideUnlocks.Add(secondary.playerRideUnlocks[i]);
                string rideIdentifier = (string)secondary.playerRideUnlocks[i].identifier;
                DaltavikWalletUtil.QueueWalletInventoryEvent("Client-Server Merge", "Merge", rideIdentifier, 1, 1, DaltavikWalletUtil.TrackingItemType.Permanent);
            }
        }

        result.unlockableRides = primary.unlockableRides;
        return result;
    }
}
