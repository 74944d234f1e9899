/*
 * Holds the player's gold and diamond balances and applies every change through AddGold and
 * AddDiamonds. Each change checks the balance, clamps the result at zero, records the net change
 * since the last sync, and queues a wallet event. It then either saves the player data, which
 * notifies listeners of onUserCurrencyDataUpdated, or only stamps the update time. Merge rebuilds
 * the balances by applying one copy's unsynced difference to the other copy's amounts.
 */
using System;
using UR.Data.Player;
using UnityEngine;

using Core = Quavivan.Core;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerCurrencyModel
{
    /// <summary>
    /// Receives the gold and diamond totals after a change.
    /// </summary>
    public delegate void OnUserCurrencyUpdateHandler(int playerGold, int playerDiamonds);

    public PlayerCurrencyData currencyData = new PlayerCurrencyData();

    #region Properties

    ParsedDataSheet DataSheet {
        get { return GameController.DataSheet; }
    }

    PlayerData PlayerData {
        get { return GameController.PlayerData; }
    }

    URQuestManager QuestManager {
        get { return GameController.QuestManager; }
    }

    #endregion

    public static event OnUserCurrencyUpdateHandler onUserCurrencyDataUpdated;

    /// <summary>
    /// Compares against the balance truncated to int. A zero or negative cost always passes when
    /// the balance is zero or above.
    /// </summary>
    public bool HasEnoughGoldForValue(int goldCost)
    {
        return ((int)currencyData.goldAmount) >= goldCost;
    }

    public bool HasEnoughDiamondsForValue(int diamondCost)
    {
        return ((int)currencyData.diamondAmount) >= diamondCost;
    }

    /// <summary>
    /// delta is signed: positive adds gold, negative spends it. A spend larger than the balance
    /// returns false and changes nothing. For example, with 100 gold, a delta of -150 fails, while
    /// a delta of -40 leaves 60.
    /// </summary>
    public bool AddGold(int delta,
                        string reason,
                        string location,
                        string itemId = "",
                        bool trackDifference = true,
                        bool saveAutomatically = true,
                        bool trackEarnedCurrency = true)
    {
        int prevGold = (int)currencyData.goldAmount;
        // For a positive delta this checks against a negative cost, so adding gold does not fail
        // here.
        if (!HasEnoughGoldForValue(-delta)) {
            return false;
        }

        int clampedNewAmount = UnityEngine.Mathf.Clamp(prevGold + delta, 0, int.MaxValue);

        if (trackDifference) {
            // Accumulates the net change that Merge later applies to the other copy's balance.
            // With trackDifference false, the change is left out of that total.
            int diff = clampedNewAmount - prevGold;
            currencyData.diffGoldSinceUpdate += diff;
        }

        currencyData.goldAmount = clampedNewAmount;

        DaltavikWalletUtil.QueueWalletCurrencyEvent(reason,
                                                location,
                                                DaltavikWalletUtil.CurrencyType.Gold,
                                                clampedNewAmount,
                                                delta);

        // With saveAutomatically false, nothing is saved and no listener is notified. Only the
        // update time is recorded.
        if (saveAutomatically) {
            OnCurrencyChanged();
        }
        else {
            currencyData.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;
        }

        // The earn event fires only for positive deltas when trackEarnedCurrency is set. The spend
        // event fires for every negative delta. Earned gold counts for the daily quests.
        if (trackEarnedCurrency && delta > 0) {
            UREvents.AddGoldEvent(delta, reason, location);
            QuestManager.AddProgressForType(QuestType.GOLD, delta);
        }

        if (delta < 0) {
            UREvents.SpendGoldEvent(delta, reason, location, itemId);
        }

        return true;
    }

    /// <summary>
    /// Follows the same rules as AddGold for diamonds. The difference is that earned diamonds
    /// report an event but add no quest progress.
    /// </summary>
    public bool AddDiamonds(int delta,
                            string reason,
                            string location,
                            string itemId = "",
                            bool trackDifference = true,
                            bool saveAutomatically = true,
                            bool trackEarnedCurrency = true)
    {
        int prevDiamonds = (int)currencyData.diamondAmount;
        if (!HasEnoughDiamondsForValue(-delta)) {
            return false;
        }

        int clampedNewAmount = UnityEngine.Mathf.Clamp(prevDiamonds + delta, 0, int.MaxValue);

        if (trackDifference) {
            int diff = clampedNewAmount - prevDiamonds;
            currencyData.diffDiamondsSinceUpdate += diff;
        }

        currencyData.diamondAmount = clampedNewAmount;

        DaltavikWalletUtil.QueueWalletCurrencyEvent(reason,
                                                location,
                                                DaltavikWalletUtil.CurrencyType.Diamond,
                                                clampedNewAmount,
                                                delta);

        if (saveAutomatically) {
            OnCurrencyChanged();
        }
        else {
            currencyData.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;
        }

        if (trackEarnedCurrency && delta > 0) {
            UREvents.AddDiamondEvent(delta, reason, location);
        }

        if (delta < 0) {
            UREvents.SpendDiamondEvent(delta, reason, itemId, string.Empty);
        }

        return true;
    }

    /// <summary>
    /// Stamps the update time and saves. Listeners are notified from the save callback, whatever
    /// the success flag is.
    /// </summary>
    private void OnCurrencyChanged()
    {
        currencyData.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;
        GameController.Instance.SavePlayerData(true, 
                                               (bool success) => 
                                               {
            if (onUserCurrencyDataUpdated != null) {
                onUserCurrencyDataUpdated(((int)currencyData.goldAmount), ((int)currencyData.diamondAmount));
            }
        });
    }

    /// <summary>
    /// Notifies listeners with the current totals without saving.
    /// </summary>
    public void RaiseUpdateCurrencyEventManually()
    {
        if (onUserCurrencyDataUpdated != null) {
            onUserCurrencyDataUpdated(((int)currencyData.goldAmount), ((int)currencyData.diamondAmount));
        }
    }

    /// <summary>
    /// The merged balance is secondary's balance plus the gold or diamonds primary gained or spent
    /// since its last sync, floored at zero. For example, secondary gold 500 with primary
    /// diffGoldSinceUpdate -120 gives 380. The wallet event then reports 380 minus primary's own
    /// gold as the change.
    /// </summary>
    public static PlayerCurrencyModel Merge(PlayerCurrencyModel primary, PlayerCurrencyModel secondary)
    {
        var merged = new PlayerCurrencyModel();

        string currencyMergedLog = "Merging currency. \n";
        currencyMergedLog += "Gold = " + secondary.currencyData.goldAmount + " + " + primary.currencyData.diffGoldSinceUpdate + "\n";
        currencyMergedLog += "Diamonds = " + secondary.currencyData.diamondAmount + " + " + primary.currencyData.diffDiamondsSinceUpdate + "\n";
        UnityEngine.Debug.Log(currencyMergedLog);

        int mergedGoldAmount = Mathf.Max(0, secondary.currencyData.goldAmount + primary.currencyData.diffGoldSinceUpdate);
        int mergedDiamondsAmount = Mathf.Max(0, secondary.currencyData.diamondAmount + primary.currencyData.diffDiamondsSinceUpdate);

        merged.currencyData.goldAmount = mergedGoldAmount;
        merged.currencyData.diamondAmount = mergedDiamondsAmount;

        int goldDiff = (mergedGoldAmount - primary.currencyData.goldAmount);
        int diamondDiff = (mergedDiamondsAmount - primary.currencyData.diamondAmount);
        DaltavikWalletUtil.QueueWalletCurrencyEvent("Client-Server Merge",
                                                "Merge",
                                                DaltavikWalletUtil.CurrencyType.Gold,
                                                mergedGoldAmount,
                                                goldDiff);
        DaltavikWalletUtil.QueueWalletCurrencyEvent("Client-Server Merge",
                                                "Merge",
                                                DaltavikWalletUtil.CurrencyType.Diamond,
                                                mergedDiamondsAmount,
                                                diamondDiff);

        if (onUserCurrencyDataUpdated != null) {
            onUserCurrencyDataUpdated(((int)merged.currencyData.goldAmount), ((int)merged.currencyData.diamondAmount));
        }
        return merged;
    }

}
