/*
 * Holds a player's upgrade state for one ride as three counters, one per stat. Each counter is
 * stored as an offset from that ride's starting value in the ride sheet. Each getter adds the
 * ride's starting value to its counter and fetches the upgrade record for that sum. Each setter
 * takes a record's upgradeLevel and subtracts the starting value, so getter and setter are
 * inverses. The per-stat queries for level, gold cost, diamond cost and ad eligibility all read
 * the current record, and UpgradeStat moves a stat on by incrementing its counter.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

[Serializable]
public class PlayerRideUnlock : PlayerSelectableUnlock
{
    [SerializeField]
    private ObscuredInt statOneUpgradeCounter;
    [SerializeField]
    private ObscuredInt statTwoUpgradeCounter;
    [SerializeField]
    private ObscuredInt statThreeUpgradeCounter;

    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public AccelerationUpgradeRecord GetAcceleration()
    {
        DataRide rideData = DataSheet.Rides.GetRideByIdentifier( identifier );
        // The ride is looked up by the inherited identifier. A ride starting at acceleration 2
        // with counter 3 asks for record 5.
        return DataSheetManager.AccelerationUpgradeModel.GetDataSheetRecord( statOneUpgradeCounter + rideData.startingAcceleration );
    }

    public void SetAcceleration( AccelerationUpgradeIdentifier accelerationIdentifier )
    {
        int accelerationValue = DataSheetManager.AccelerationUpgradeModel.GetDataSheetRecord( accelerationIdentifier ).upgradeLevel;
        DataRide rideData = DataSheet.Rides.GetRideByIdentifier( identifier );
        // Inverse of GetAcceleration: a record of level 5 on a ride starting at 2 stores 3, and a
        // record equal to the start stores 0.
        statOneUpgradeCounter = accelerationValue - rideData.startingAcceleration;
    }

    public SpeedUpgradeRecord GetSpeed()
    {
        DataRide rideData = DataSheet.Rides.GetRideByIdentifier( identifier );
        return DataSheetManager.SpeedUpgradeModel.GetDataSheetRecord( statTwoUpgradeCounter + rideData.startingSpeed );
    }

    public void SetSpeed( SpeedUpgradeIdentifier speedIdentifier )
    {
        int speedValue = DataSheetManager.SpeedUpgradeModel.GetDataSheetRecord( speedIdentifier ).upgradeLevel;
        DataRide rideData = DataSheet.Rides.GetRideByIdentifier( identifier );
        statTwoUpgradeCounter = speedValue - rideData.startingSpeed;
    }

    public StrengthUpgradeRecord GetStrength()
    {
        DataRide rideData = DataSheet.Rides.GetRideByIdentifier( identifier );
        return DataSheetManager.StrengthUpgradeModel.GetDataSheetRecord( statThreeUpgradeCounter + rideData.startingStrength );
    }

    public void SetStrength( StrengthUpgradeIdentifier strengthIdentifier )
    {
        int strengthValue = DataSheetManager.StrengthUpgradeModel.GetDataSheetRecord( strengthIdentifier ).upgradeLevel;
        DataRide rideData = DataSheet.Rides.GetRideByIdentifier( identifier );
        statThreeUpgradeCounter = strengthValue - rideData.startingStrength;
    }

    public int GetUpgradeLevel( RideStatType statType )
    {
        switch ( statType )
        {
            case RideStatType.Acceleration:
                return GetAcceleration().upgradeLevel;
            case RideStatType.Speed:
                return GetSpeed().upgradeLevel;
            case RideStatType.Strength:
                return GetStrength().upgradeLevel;
            default:
                // Any statType other than the three handled values throws ArgumentException; the
                // cost, ad and upgrade methods below do the same.
                throw new System.ArgumentException( string.Format( "trying to get GetUpgradeLevel with invalid statType {0}", statType ) );
        }
    }

    public int GetUpgradeCostGold( RideStatType statType )
    {
        switch ( statType )
        {
            case RideStatType.Acceleration:
                return GetAcceleration().goldCost;
            case RideStatType.Speed:
                return GetSpeed().goldCost;
            case RideStatType.Strength:
                return GetStrength().goldCost;
            default:
                throw new System.ArgumentException( string.Format( "trying to get GetUpgradeCostGold with invalid statType {0}", statType ) );
        }
    }

    public int GetUpgradeCostDiamonds( RideStatType statType )
    {
        switch ( statType )
        {
            case RideStatType.Acceleration:
                return GetAcceleration().diamondCost;
            case RideStatType.Speed:
                return GetSpeed().diamondCost;
            case RideStatType.Strength:
                return GetStrength().diamondCost;
            default:
                throw new System.ArgumentException( string.Format( "trying to get GetUpgradeCostGold with invalid statType {0}", statType ) );
        }
    }

    public bool CanUpgradeWithAd( RideStatType statType )
    {
        switch ( statType )
        {
            case RideStatType.Acceleration:
                return GetAcceleration().allowAdVideo;
            case RideStatType.Speed:
                return GetSpeed().allowAdVideo;
            case RideStatType.Strength:
                return GetStrength().allowAdVideo;
            default:
                throw new System.ArgumentException( string.Format( "trying to get GetUpgradeCostGold with invalid statType {0}", statType ) );
        }
    }

    public void UpgradeStat( RideStatType statType )
    {
        switch ( statType )
        {
            case RideStatType.Acceleration:
                // Only raises the counter; no cost is checked or charged here. The next
                // GetAcceleration then asks for the record one key higher.
                statOneUpgradeCounter = ++statOneUpgradeCounter;
                break;
            case RideStatType.Speed:
                statTwoUpgradeCounter = ++statTwoUpgradeCounter;
                break;
            case RideStatType.Strength:
                statThreeUpgradeCounter = ++statThreeUpgradeCounter;
                break;
            default:
                throw new System.ArgumentException( string.Format( "trying to get GetUpgradeCostGold with invalid statType {0}", statType ) );
        }
    }
}
