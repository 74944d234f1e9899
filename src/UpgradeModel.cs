/*
 * Turns one character or ride stat upgrade from the player's unlock data into a common
 * UpgradeRecord. GetUpgradeRecord picks the lookup from the selectable type and a stat number from
 * 1 to 3. Each helper fetches the typed record from GameController.PlayerData and passes it to the
 * matching UpgradeRecord constructor. That constructor copies the level, costs, ad flag and stat
 * values, and builds the chained next level the same way.
 */
using System;
using UR.Player;

public static class UpgradeModel
{
    /// <summary>
    /// Read on every call, so the results follow whatever player data is loaded at that moment.
    /// </summary>
    static PlayerData PlayerData { get { return GameController.PlayerData; } }

    /// <summary>
    /// Characters map 1 to Balance, 2 to Boost and 3 to Special. Rides map 1 to Acceleration, 2 to
    /// Speed and 3 to Strength. For example, (Ride, 2) returns the speed record.
    /// </summary>
    public static UpgradeRecord GetUpgradeRecord(string selectableIdentifier, DataSelectableType selectableType, int statNumber)
    {
        if(selectableType == DataSelectableType.Character)
        {
            if(statNumber == 1)
            {
                return GetUpgradeRecord_Balance(selectableIdentifier);
            }
            else if(statNumber == 2)
            {
                return GetUpgradeRecord_Boost(selectableIdentifier);
            }
            else if(statNumber == 3)
            {
                return GetUpgradeRecord_Special(selectableIdentifier);
            }

        }
        else if(selectableType == DataSelectableType.Ride)
        {
            if(statNumber == 1)
            {
                return GetUpgradeRecord_Acceleration(selectableIdentifier);
            }
            else if(statNumber == 2)
            {
                return GetUpgradeRecord_Speed(selectableIdentifier);
            }
            else if(statNumber == 3)
            {
                return GetUpgradeRecord_Strength(selectableIdentifier);
            }
        }
        // Reached for any other selectable type, or for a stat number outside 1 to 3, such as 0 or
        // 4.
        throw new ArgumentException(string.Format("trying to GetUpgradeRecord with invalid selectableType {0} or statNumber {1}", selectableType, statNumber));
    }

    static UpgradeRecord GetUpgradeRecord_Balance(string selectableIdentifier)
    {
        BalanceUpgradeRecord record = PlayerData.CharacterUnlocks.GetBalanceRecord(selectableIdentifier);
        return new UpgradeRecord(record);
    }

    static UpgradeRecord GetUpgradeRecord_Boost(string selectableIdentifier)
    {
        BoostUpgradeRecord record = PlayerData.CharacterUnlocks.GetBoostRecord(selectableIdentifier);
        return new UpgradeRecord(record);
    }

    static UpgradeRecord GetUpgradeRecord_Special(string selectableIdentifier)
    {
        SpecialUpgradeRecord record = PlayerData.CharacterUnlocks.GetSpecialRecord(selectableIdentifier);
        return new UpgradeRecord(record);
    }

    static UpgradeRecord GetUpgradeRecord_Acceleration(string selectableIdentifier)
    {
        AccelerationUpgradeRecord record = PlayerData.RideUnlocks.GetAccelerationRecord(selectableIdentifier);
        return new UpgradeRecord(record);
    }

    static UpgradeRecord GetUpgradeRecord_Speed(string selectableIdentifier)
    {
        SpeedUpgradeRecord record = PlayerData.RideUnlocks.GetSpeedRecord(selectableIdentifier);
        return new UpgradeRecord(record);
    }

    static UpgradeRecord GetUpgradeRecord_Strength(string selectableIdentifier)
    {
        StrengthUpgradeRecord record = PlayerData.RideUnlocks.GetStrengthRecord(selectableIdentifier);
        return new UpgradeRecord(record);
    }

}

/// <summary>
/// One shape for all six stat kinds. Character constructors set characterStatType and ride
/// constructors set rideStatType; the other stat type keeps its default enum value.
/// </summary>
public class UpgradeRecord
{
    public int upgradeLevel;
    public int goldCost;
    public int diamondCost;
    public bool isAdUpgradeable;
    public int statValueOne;
    /// <summary>
    /// Only the Boost constructor fills this, with boostChain; every other kind leaves it at 0.
    /// </summary>
    public int statValueTwo;
    public CharacterStatType characterStatType;
    public RideStatType rideStatType;
    /// <summary>
    /// Holds the next level, or null at the end of the chain. Building a record converts the whole
    /// remaining chain, one constructor call per level.
    /// </summary>
    public UpgradeRecord nextUpgradeRecord;


    public UpgradeRecord(BalanceUpgradeRecord record)
    {
        upgradeLevel = record.upgradeLevel;
        goldCost = record.goldCost;
        diamondCost = record.diamondCost;
        isAdUpgradeable = record.allowAdVideo;
        statValueOne = record.balance;
        characterStatType = CharacterStatType.Balance;
        // The recursion stops at the first level whose upgradeRecord is null.
        if(record.upgradeRecord != null)
        {
            nextUpgradeRecord = new UpgradeRecord(record.upgradeRecord);
        }
    }

    public UpgradeRecord(BoostUpgradeRecord record)
    {
        upgradeLevel = record.upgradeLevel;
        goldCost = record.goldCost;
        diamondCost = record.diamondCost;
        isAdUpgradeable = record.allowAdVideo;
        statValueOne = record.boost;
        statValueTwo = record.boostChain;
        characterStatType = CharacterStatType.Boost;
        if(record.upgradeRecord != null)
        {
            nextUpgradeRecord = new UpgradeRecord(record.upgradeRecord);
        }
    }

    public UpgradeRecord(SpecialUpgradeRecord record)
    {
        upgradeLevel = record.upgradeLevel;
        goldCost = record.goldCost;
        diamondCost = record.diamondCost;
        isAdUpgradeable = record.allowAdVideo;
        statValueOne = record.special;
        characterStatType = CharacterStatType.Special;
        if(record.upgradeRecord != null)
        {
            nextUpgradeRecord = new UpgradeRecord(record.upgradeRecord);
        }
    }

    public UpgradeRecord(AccelerationUpgradeRecord record)
    {
        upgradeLevel = record.upgradeLevel;
        goldCost = record.goldCost;
        diamondCost = record.diamondCost;
        isAdUpgradeable = record.allowAdVideo;
        statValueOne = record.acceleration;
        rideStatType = RideStatType.Acceleration;
        if(record.upgradeRecord != null)
        {
            nextUpgradeRecord = new UpgradeRecord(record.upgradeRecord);
        }
    }

    public UpgradeRecord(SpeedUpgradeRecord record)
    {
        upgradeLevel = record.upgradeLevel;
        goldCost = record.goldCost;
        diamondCost = record.diamondCost;
        isAdUpgradeable = record.allowAdVideo;
        statValueOne = record.speed;
        rideStatType = RideStatType.Speed;
        if(record.upgradeRecord != null)
        {
            nextUpgradeRecord = new UpgradeRecord(record.upgradeRecord);
        }
    }

    public UpgradeRecord(StrengthUpgradeRecord record)
    {
        upgradeLevel = record.upgradeLevel;
        goldCost = record.goldCost;
        diamondCost = record.diamondCost;
        isAdUpgradeable = record.allowAdVideo;
        statValueOne = record.strength;
        rideStatType = RideStatType.Strength;
        if(record.upgradeRecord != null)
        {
            nextUpgradeRecord = new UpgradeRecord(record.upgradeRecord);
        }
    }

}
