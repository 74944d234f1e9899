/*
 * Picks a special-offer reward for a tier. Tier1 makes a weighted random draw from the sheet rows.
 * Tier2 and Tier3 instead offer the next locked character or ride, priced in diamonds. The
 * constructors collect every row with a non-zero chanceTier1 into giftRewards once, guarded by
 * didInitGiftData; if the row list is empty at that point, InitGiftData runs again on the next
 * draw. Row weights are read through GetChanceForType at every draw, so rows for characters or
 * rides the player already owns drop out without rebuilding the pool.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class DataSpecialOfferModel
{
    /// <summary>
    /// Sheet rows; when null or empty, every draw returns an empty DataSpecialOffer.
    /// </summary>
    public List<DataSpecialOfferRow> data;

    /// <summary>
    /// Weighted-draw pool per tier; only the Tier1 key is ever created, and GetRandomGiftRow is
    /// only reached with Tier1.
    /// </summary>
    private Dictionary<SpecialOfferTier, List<DataSpecialOfferRow>> giftRewards;

    /// <summary>
    /// Set only after a non-empty row list has been scanned, so a model that starts empty can still
    /// fill its pool later.
    /// </summary>
    private bool didInitGiftData;

    public DataSpecialOfferModel()
    {
        data = new List<DataSpecialOfferRow>();
        Dictionary<SpecialOfferTier, List<DataSpecialOfferRow>> dictionary = new Dictionary<SpecialOfferTier, List<DataSpecialOfferRow>>();
        dictionary.Add(SpecialOfferTier.Tier1, new List<DataSpecialOfferRow>());
        giftRewards = dictionary;
        InitGiftData();
    }

    public DataSpecialOfferModel(List<DataSpecialOfferRow> data)
    {
        this.data = new List<DataSpecialOfferRow>();
        Dictionary<SpecialOfferTier, List<DataSpecialOfferRow>> dictionary = new Dictionary<SpecialOfferTier, List<DataSpecialOfferRow>>();
        dictionary.Add(SpecialOfferTier.Tier1, new List<DataSpecialOfferRow>());
        giftRewards = dictionary;
        this.data = data;
        InitGiftData();
    }

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    /// <summary>
    /// Leaves didInitGiftData false on null or empty data, so the calls in
    /// GenerateRandomGiftBasedOnTier and GetRandomGiftRow retry the scan.
    /// </summary>
    private void InitGiftData()
    {
        if (didInitGiftData)
        {
            return;
        }

        if (data == null || data.Count == 0)
        {
            return;
        }

        didInitGiftData = true;
        for (int i = 0; i < data.Count; i++)
        {
            DataSpecialOfferRow dataSpecialOfferRow = data[i];
            // Null rows and rows with a zero Tier1 chance never enter the pool, so they can never
            // be drawn.
            if (dataSpecialOfferRow != null && dataSpecialOfferRow.chanceTier1 != 0)
            {
                giftRewards[SpecialOfferTier.Tier1].Add(dataSpecialOfferRow);
            }
        }
    }

    /// <summary>
    /// Returns an empty offer when there are no rows, when no Tier1 row wins, or for a tier outside
    /// 1–3; Tier2 and Tier3 return null when nothing is left to unlock.
    /// </summary>
    public DataSpecialOffer GenerateRandomGiftBasedOnTier(SpecialOfferTier giftTierType)
    {
        if (!didInitGiftData)
        {
            InitGiftData();
        }

        if (data == null || data.Count == 0)
        {
            return new DataSpecialOffer();
        }

        DataSpecialOfferRow dataSpecialOfferRow = null;
        if (giftTierType == SpecialOfferTier.Tier1)
        {
            dataSpecialOfferRow = GetRandomGiftRow(giftTierType);
        }
        else if (giftTierType == SpecialOfferTier.Tier2 || giftTierType == SpecialOfferTier.Tier3)
        {
            return GetRandomCharacterOrRide(giftTierType);
        }

        return dataSpecialOfferRow != null ? new DataSpecialOffer(dataSpecialOfferRow) : new DataSpecialOffer();
    }

    /// <summary>
    /// Builds an offer whose reward is the locked item's identifier and whose no-ads price is a
    /// percentage of that item's diamond cost.
    /// </summary>
    private DataSpecialOffer GetRandomCharacterOrRide(SpecialOfferTier tierType)
    {
        DataSpecialOffer dataSpecialOffer = new DataSpecialOffer();
        string identifier = string.Empty;
        // Diamonds price for character or ride
        int diamondCost = 0;
        // Percentage of the price going to be displayed as diamonds when special offer is claimed
        float diamondShare = 1f;
        switch (tierType)
        {
            case SpecialOfferTier.Tier2:
                identifier = DataSheet.Characters.GetNextLockedCharacterIdentifierForChest();
                if (!string.IsNullOrEmpty(identifier))
                {
                    diamondCost = DataSheet.Characters.GetDiamondCost(identifier);
                    diamondShare = DataSheet.Settings.GetInt("character_offer_diamonds_percentage") / 100f;
                }
                break;
            case SpecialOfferTier.Tier3:
                identifier = DataSheet.Rides.GetNextLockedRideIdentifierForChestReward();
                if (!string.IsNullOrEmpty(identifier))
                {
                    diamondCost = DataSheet.Rides.GetDiamondCost(identifier);
                    diamondShare = DataSheet.Settings.GetInt("ride_offer_diamonds_percentage") / 100f;
                }
                break;
        }
        // No locked character or ride remains, so there is nothing to offer.
        if (string.IsNullOrEmpty(identifier))
        {
            return null;
        }
        DataReward rewardData = new DataReward
        {
            otherPrizes = identifier
        };
        // Example: diamondCost 200 and a percentage setting of 45 give 200 × 0.45 = 90 diamonds.
        int amount = Mathf.RoundToInt(diamondCost * diamondShare);
        dataSpecialOffer.RewardData = rewardData;
        dataSpecialOffer.NoAdsCost = new URCurrency(CurrencyType.Diamonds, amount);
        return dataSpecialOffer;
    }

    /// <summary>
    /// Cumulative-weight draw: with weights 10, 30 and 60 the sum is 100; a roll of 35 passes the
    /// first row (10 ≤ 35) and stops at the second (40 &gt; 35).
    /// </summary>
    private DataSpecialOfferRow GetRandomGiftRow(SpecialOfferTier giftTierType)
    {
        if (!didInitGiftData)
        {
            InitGiftData();
        }
        List<DataSpecialOfferRow> rows = giftRewards[giftTierType];
        if (rows == null || rows.Count == 0)
        {
            Debug.LogError("Gift not found!");
            return null;
        }
        int chanceSum = 0;
        for (int i = 0; i < rows.Count; i++)
        {
            chanceSum += rows[i].GetChanceForType(giftTierType);
        }
        // The integer Range excludes its maximum, so rolls run 0 to chanceSum−1; when every weight
        // is 0 the roll is 0, no running sum exceeds it, and the method returns null.
        int roll = UnityEngine.Random.Range(0, chanceSum);
        chanceSum = 0;
        for (int j = 0; j < rows.Count; j++)
        {
            DataSpecialOfferRow row = rows[j];
            chanceSum += row.GetChanceForType(giftTierType);
            if (chanceSum > roll)
            {
                return row;
            }
        }
        return null;
    }
}

[Serializable]
public class DataSpecialOfferRow
{
    public string type;
    public int amount;
    public int chanceTier1;
    public URCurrency noAdsCost;

    public DataSpecialOfferRow(RawDataSheet.RawDataSpecialOfferRow data)
    {
        type = data.type;
        amount = data.amount;
        chanceTier1 = data.tier1;
        noAdsCost = new URCurrency(EnumExtensions.ParseIdentifierEnum<CurrencyType>(data.costType), data.costAmount);
    }

    /// <summary>
    /// Returns 0 for a character or ride the player already has, so owned items are skipped in the
    /// draw without being removed from the pool.
    /// </summary>
    public int GetChanceForType(SpecialOfferTier giftTierType)
    {
        if (IdentifierUtil.IsCharacterId(type))
        {
            if (GameController.PlayerData.CharacterUnlocks.GetCharacterById(type) != null)
            {
                return 0;
            }
        }
        else if (IdentifierUtil.IsRideId(type) && GameController.PlayerData.RideUnlocks.GetRideById(type) != null)
        {
            return 0;
        }

        // Only Tier1 has a weight column; Tier2 and Tier3 log a warning and weigh 0.
        if (giftTierType != SpecialOfferTier.Tier2 && giftTierType != SpecialOfferTier.Tier3)
        {
            return chanceTier1;
        }

        Debug.LogWarning("This method shouldn't be called with Tier 2 & 3 anymore since they will always return a locked ride or character!");
        return 0;
    }
}
