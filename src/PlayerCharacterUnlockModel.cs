/*
 * Tracks which characters the player owns and handles buying, unlocking and upgrading them.
 * GetCharacterById is the central lookup: nearly every other method calls it first, and it can add
 * a character to the owned list as a side effect when a pack purchase grants that character.
 * Purchases take currency through PlayerData.Currencies before unlocking, then report to
 * DaltavikWalletUtil. Unlock objects come from a per-identifier cache, so the same identifier maps
 * to one instance. Merge combines two saved copies of the model, keeping the higher upgrade level
 * for each stat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UR.Data.Player;
using UR.Factories;

using Core = Quavivan.Core;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerCharacterUnlockModel
{
    /// <summary>
    /// The owned characters, in unlock order. This list is what gets stored with the player's data.
    /// </summary>
    public List<PlayerCharacterUnlock> playerCharacterUnlocks = new List<PlayerCharacterUnlock>();

    /// <summary>
    /// Holds one PlayerCharacterUnlock per identifier that GetCachedUnlockObject has created, so
    /// repeated unlocks or VIP lookups return the same instance.
    /// </summary>
    Dictionary<string, PlayerCharacterUnlock> cachedUnlocks = new Dictionary<string, PlayerCharacterUnlock>();

    public PlayerCharacterUnlockModel()
    {
    }

    /// <summary>
    /// Keeps the given list itself rather than a copy, so later changes through this model also
    /// appear in the caller's list.
    /// </summary>
    public PlayerCharacterUnlockModel(List<PlayerCharacterUnlock> data)
    {
        playerCharacterUnlocks = data;
    }

    #region Properties

    ParsedDataSheet DataSheet {
        get { return GameController.DataSheet; }
    }

    PlayerData PlayerData {
        get { return GameController.PlayerData; }
    }

    /// <summary>
    /// Returns the earliest entry in the list, or null when the list is null or empty.
    /// </summary>
    public PlayerCharacterUnlock First {
        get {
            if (playerCharacterUnlocks == null || playerCharacterUnlocks.Count == 0) {
                return null;
            }
            return playerCharacterUnlocks[0];
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Lookups run in this order: the VIP subscription first, then the owned list, then pack
    /// purchases. A null result means the player does not own the character. Empty and null entries
    /// in the list are skipped.
    /// </summary>
    public PlayerCharacterUnlock GetCharacterById(string identifier)
    {
        // VIP characters are special. They must always belong to the VIP subscription.
        if (PlayerData.CurrentVIPSubscriptionUnlocks(identifier)) {
            // A VIP character is returned from the cache without being added to the owned list, so
            // it counts as owned only while the subscription covers it.
            return GetCachedUnlockObject(identifier);
        }

        foreach (var unlock in playerCharacterUnlocks) {
            if (unlock != null && unlock.identifier.Equals(identifier)) {
                return unlock;
            }
        }

        // Characters bought as part of a pack count as unlocked.
        if (PlayerData.Packs.DidBuyOtherPrizeInPack(identifier)) {
            // Adds the character to the owned list on first lookup, so later calls find it in the
            // plain list scan above.
            UnlockCharacterInternal(identifier);

            foreach (var unlock in playerCharacterUnlocks) {
                if (unlock != null && unlock.identifier.Equals(identifier)) {
                    return unlock;
                }
            }
        }

        return null;
    }

    public bool HasUnlocked(string identifier)
    {
        return GetCharacterById(identifier) != null;
    }

    /// <summary>
    /// Returns true without charging when the character is already owned. It returns false for
    /// identifiers missing from the data sheet and when the currency deduction fails. Otherwise it
    /// charges first and then unlocks.
    /// </summary>
    public bool PurchaseCharacterCustomAmount(string identifier, int cost, bool buyWithGold, string reason, string location)
    {
        if (GetCharacterById(identifier) != null) {
            return true;
        }

        DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier(identifier);
        if (character == null) {
            return false;
        }

        bool success;
        if (buyWithGold) {
            // A negative delta spends the currency. AddGold and AddDiamonds return false when the
            // balance is below the cost, and in that case nothing is unlocked.
            success = PlayerData.Currencies.AddGold(-cost, reason, location, character.name);
        }
        else {
            success = PlayerData.Currencies.AddDiamonds(-cost, reason, location, character.name);
        }

        if (success) {
            // If the unlock succeeds, the queued wallet events for this reason are sent. If it
            // fails, ResetWalletQueue is called instead.
            bool unlockAttempt = UnlockCharacter(identifier, reason, location);
            if (unlockAttempt) {
                DaltavikWalletUtil.SendWalletEvent(reason);
            }
            else {
                DaltavikWalletUtil.ResetWalletQueue(reason);
            }
            return unlockAttempt;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Looks up the data sheet price for the chosen currency, truncates it to int, and then follows
    /// the same path as a custom-amount purchase.
    /// </summary>
    public bool PurchaseCharacter(string identifier, bool buyWithGold, string reason, string location)
    {
        DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier(identifier);
        if (character == null) {
            return true;
        }

        if (buyWithGold) {
            return PurchaseCharacterCustomAmount(identifier, (int)character.goldCost, buyWithGold, reason, location);
        }
        else {
            return PurchaseCharacterCustomAmount(identifier, (int)character.diamondCost, buyWithGold, reason, location);
        }
    }

    /// <summary>
    /// Returns false with no side effects when the character is already owned, including when
    /// GetCharacterById has just granted it through a pack. A new unlock also unlocks the
    /// character's fixed ride, if it has one, and queues a permanent inventory event.
    /// </summary>
    public bool UnlockCharacter(string identifier, string reason, string location)
    {
        if (GetCharacterById(identifier) == null) {
            var unlockObj = UnlockCharacterInternal(identifier);

            var character = DataSheet.Characters.GetCharacterByIdentifier(identifier);
            if (character != null && !string.IsNullOrEmpty(character.fixedRide)) {
                PlayerData.RideUnlocks.UnlockRide(character.fixedRide, reason, location);
            }

            DaltavikWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, DaltavikWalletUtil.TrackingItemType.Permanent);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Characters that are already owned are skipped by UnlockCharacter, so calling this again only
    /// adds characters that have become available since.
    /// </summary>
    public void UnlockAllCharacters(string reason, string location)
    {
        List<DataCharacter> allChars = DataSheet.Characters.AvailableCharacters;
        for (int i = 0; i < allChars.Count; ++i) {
            var character = allChars[i];
            UnlockCharacter(character.identifier, reason, location);
        }
    }

    /// <summary>
    /// Appends the cached instance to the owned list. The result is null when the identifier is not
    /// in the data sheet.
    /// </summary>
    PlayerCharacterUnlock UnlockCharacterInternal(string identifier)
    {
        var newUnlock = GetCachedUnlockObject(identifier);
        playerCharacterUnlocks.Add(newUnlock);
        return newUnlock;
    }

    /// <summary>
    /// Unknown identifiers return null and are not cached, so each later call checks the data sheet
    /// again.
    /// </summary>
    PlayerCharacterUnlock GetCachedUnlockObject(string identifier)
    {
        PlayerCharacterUnlock cachedObj = null;
        if (!cachedUnlocks.TryGetValue(identifier, out cachedObj)) {
            if (DataSheet.Characters.GetCharacterByIdentifier(identifier) == null) {
                return null;
            }
            else {
                cachedObj = new PlayerCharacterUnlock()
                {
                    identifier = identifier
                };
                cachedUnlocks.Add(identifier, cachedObj);
            }
        }
        return cachedObj;
    }

    #endregion

    #region Character Unlock Related Methods

    /// <summary>
    /// An owned character reports its current balance record. A character that is not owned falls
    /// back to the starting record named in the data sheet. The boost and special getters below
    /// follow the same pattern.
    /// </summary>
    public BalanceUpgradeRecord GetBalanceRecord(string characterId)
    {
        PlayerCharacterUnlock owned = GetCharacterById(characterId);
        if (owned != null) {
            return owned.GetBalance();
        }

        var recordId = DataSheet.Characters.GetCharacterByIdentifier(characterId).startingBalance;
        return DataSheetManager.BalanceUpgradeModel.GetDataSheetRecord(recordId);
    }

    public BoostUpgradeRecord GetBoostRecord(string characterId)
    {
        PlayerCharacterUnlock owned = GetCharacterById(characterId);
        if (owned != null) {
            return owned.GetBoost();
        }

        var recordId = DataSheet.Characters.GetCharacterByIdentifier(characterId).startingBoost;
        return DataSheetManager.BoostUpgradeModel.GetDataSheetRecord(recordId);
    }

    public SpecialUpgradeRecord GetSpecialRecord(string characterId)
    {
        PlayerCharacterUnlock owned = GetCharacterById(characterId);
        if (owned != null) {
            return owned.GetSpecial();
        }

        var recordId = DataSheet.Characters.GetCharacterByIdentifier(characterId).startingSpecial;
        return DataSheetManager.SpecialUpgradeModel.GetDataSheetRecord(recordId);
    }

    /// <summary>
    /// The cost comes from the unlock's current upgrade cost for that stat. The stat is upgraded
    /// and the wallet events are queued and sent only when AddGold succeeds.
    /// </summary>
    public bool PurchaseStatWithGold(string identifier, CharacterStatType statType, string reason, string location)
    {
        var characterUnlock = GetCharacterById(identifier);

        var cost = characterUnlock.GetUpgradeCostGold(statType);
        bool success = PlayerData.Currencies.AddGold(-cost, reason, location);

        if (success) {
            characterUnlock.UpgradeStat(statType);
            DaltavikWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, DaltavikWalletUtil.TrackingItemType.Permanent);
            DaltavikWalletUtil.SendWalletEvent(reason);
        }

        return success;
    }

    public bool PurchaseStatWithDiamonds(string identifier, CharacterStatType statType, string reason, string location)
    {
        var characterUnlock = GetCharacterById(identifier);

        var cost = characterUnlock.GetUpgradeCostDiamonds(statType);
        bool success = PlayerData.Currencies.AddDiamonds(-cost, reason, location);

        if (success) {
            characterUnlock.UpgradeStat(statType);
            DaltavikWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, DaltavikWalletUtil.TrackingItemType.Permanent);
            DaltavikWalletUtil.SendWalletEvent(reason);
        }

        return success;
    }

    /// <summary>
    /// Upgrades the stat without charging anything. The inventory event is queued but not sent
    /// here.
    /// </summary>
    public void UpgradeStatWithRewardAd(string identifier, CharacterStatType statType, string reason, string location)
    {
        var characterUnlock = GetCharacterById(identifier);

        characterUnlock.UpgradeStat(statType);
        DaltavikWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, DaltavikWalletUtil.TrackingItemType.Permanent);
    }

    #endregion

    #region Merge

    /// <summary>
    /// For each secondary unlock, a matching identifier keeps the higher upgradeLevel for each stat
    /// separately. An unmatched unlock is appended and reported as a merge inventory event.
    /// </summary>
    public static PlayerCharacterUnlockModel Merge(PlayerCharacterUnlockModel primary, PlayerCharacterUnlockModel secondary)
    {
        // The merged model shares primary's list, so appended unlocks and changed records also
        // show up in primary.
        var merged = new PlayerCharacterUnlockModel(primary.playerCharacterUnlocks);
        for (int i = 0; i < secondary.playerCharacterUnlocks.Count; ++i) {
            var secondaryUnlock = secondary.playerCharacterUnlocks[i];
            var existingCharacter = merged.playerCharacterUnlocks.FindSafe(j => j.identifier == secondaryUnlock.identifier);
            if (existingCharacter != null) {
                var mergedBalanceRecord = existingCharacter.GetBalance();
                var mergedBoostRecord = existingCharacter.GetBoost();
                var mergedSpecialRecord = existingCharacter.GetSpecial();

                var localBalanceRecord = secondaryUnlock.GetBalance();
                var localBoostRecord = secondaryUnlock.GetBoost();
                var localSpecialRecord = secondaryUnlock.GetSpecial();

                // A strict greater-than means ties go to the secondary record. For example, both
                // at level 3 gives secondary's record, while primary 4 against secondary 3 keeps
                // primary's record.
                var newBalanceRecord = mergedBalanceRecord.upgradeLevel > localBalanceRecord.upgradeLevel ? mergedBalanceRecord : localBalanceRecord;
                var newBoostRecord = mergedBoostRecord.upgradeLevel > localBoostRecord.upgradeLevel ? mergedBoostRecord : localBoostRecord;
                var newSpecialRecord = mergedSpecialRecord.upgradeLevel > localSpecialRecord.upgradeLevel ? mergedSpecialRecord : localSpecialRecord;

                existingCharacter.SetBalance(newBalanceRecord.identifier);
                existingCharacter.SetBoost(newBoostRecord.identifier);
                existingCharacter.SetSpecial(newSpecialRecord.identifier);
            }
            else {
                merged.playerCharacterUnlocks.Add(secondary.playerCharacterUnlocks[i]);
                var unlockIdentifier = (string)secondary.playerCharacterUnlocks[i].identifier;
                DaltavikWalletUtil.QueueWalletInventoryEvent("Client-Server Merge", "Merge", unlockIdentifier, 1, 1, DaltavikWalletUtil.TrackingItemType.Permanent);
            }
        }
        return merged;
    }
    #endregion

}
