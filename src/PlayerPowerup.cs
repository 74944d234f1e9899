/*
 * Stores the player's powerup counts per type string. Each record also keeps a running tracked
 * change and a last-update time. GetById finds records through a one-entry cache and creates a
 * zero record when none exists, and every count lookup and change goes through it. AddPowerupCount
 * checks and applies a change, tracks the difference, and either saves player data or only stamps
 * the time. Merge combines two models by adding the primary model's tracked change to the
 * secondary model's stored amount.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class PlayerPowerupData
{
    public ObscuredString powerupType;
    public ObscuredInt powerupAmount;
    public ObscuredLong latestUpdateTimeUTC;
    /// <summary>
    /// Running net of the changes applied with trackDifference on; Merge adds it onto the other
    /// model's stored amount.
    /// </summary>
    public ObscuredInt diffpowerupSinceUpdate;

    public PlayerPowerupData() { }
    public PlayerPowerupData( ObscuredString powerupType, int powerupAmount )
    {
        this.powerupType = powerupType;
        this.powerupAmount = powerupAmount;
    }

    public bool HasEnoughPowerupForValue( int cost )
    {
        // True when the amount covers the cost: amount 3 covers cost 3 but not 4. A negative cost
        // always passes.
        return this.powerupAmount - cost >= 0;
    }
}

[Serializable]
public class PlayerPowerupModel
{
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public List<PlayerPowerupData> data = new List<PlayerPowerupData>();

    public string selectedPowerup;

    /// <summary>
    /// One-entry cache of the last record GetById returned, so repeated lookups of the same type
    /// skip the list scan.
    /// </summary>
    private PlayerPowerupData latestRetrievedData;

    public PlayerPowerupModel() { }

    public PlayerPowerupData GetById( string identifier )
    {
        if ( latestRetrievedData != null && latestRetrievedData.powerupType == identifier )
        {
            return latestRetrievedData;
        }

        for ( int i = 0; i < data.Count; i++ )
        {
            if ( data[i].powerupType == identifier )
            {
                latestRetrievedData = data[i];
                return latestRetrievedData;
            }
        }

        // An unknown identifier gets a new zero record appended to data. Lookups therefore grow
        // the list and never return null.
        PlayerPowerupData powerupData = new PlayerPowerupData( identifier, 0 );
        data.Add( powerupData );
        latestRetrievedData = powerupData;
        return latestRetrievedData;
    }

    public string GetSelectedPowerupIdentifier()
    {
        return selectedPowerup;
    }

    public void SelectPowerup( string powerupIdentifier )
    {
        this.selectedPowerup = powerupIdentifier;
    }

    public int GetSelectedPowerupCount()
    {
        PlayerPowerupData powerupData = GetById( selectedPowerup );
        if ( powerupData == null )
        {
            return 0;
        }
        return powerupData.powerupAmount;
    }

    /// <summary>
    /// Maps the enum to its identifier string, with Turbo using PU_SuperTurbo. Enum values not
    /// listed return -1, whereas an unknown string identifier yields 0 through the record GetById
    /// creates.
    /// </summary>
    public int GetPowerupCount( PowerupType powerupType )
    {
        switch ( powerupType )
        {
            case PowerupType.Shield:
                return this.GetPowerupCount( "PU_Shield" );
            case PowerupType.CoinDoubler:
                return this.GetPowerupCount( "PU_CoinDoubler" );
            case PowerupType.Turbo:
                return this.GetPowerupCount( "PU_SuperTurbo" );
            case PowerupType.SuperHero:
                return this.GetPowerupCount( "PU_SuperHero" );
        }
        return -1;
    }

    public int GetPowerupCount( string identifier )
    {
        PlayerPowerupData powerupData = GetById( identifier );
        if ( powerupData == null )
        {
            return 0;
        }
        return powerupData.powerupAmount;
    }

    public bool AddPowerupCount( string identifier, int delta, string reason, string location, bool trackDifference = true, bool saveAutomatically = true )
    {
        if ( GameController.debugMessagesActive )
        {
            Debug.LogFormat( "AddPowerupCount '{0}' with delta {1} , reason : {2} , location {3} ",
                identifier,
                delta, reason, location );
        }

        PlayerPowerupData powerupData = GetById( identifier );
        int oldValue = (int)powerupData.powerupAmount;

        // The check is amount + delta >= 0. Amount 3 with delta -5 returns false and changes
        // nothing, while delta -3 is allowed and leaves 0.
        if ( !powerupData.HasEnoughPowerupForValue( -delta ) )
        {
            return false;
        }

        // The result is kept at zero or above, and the tracked difference is measured from the old
        // value to this result.
        int newValue = Mathf.Clamp( oldValue + delta, 0, int.MaxValue );

        if ( trackDifference )
        {
            int diffValue = newValue - oldValue;
            // Records the change as actually applied: amount 3 with delta +2 adds 2 here.
            powerupData.diffpowerupSinceUpdate += diffValue;
        }

        powerupData.powerupAmount = newValue;

        //added in for all powerup currencies
        DaltavikWalletUtil.QueueWalletInventoryEvent( reason, location, identifier, newValue, delta, DaltavikWalletUtil.TrackingItemType.Consumable );

        // With saving on, the update time is stamped and player data is saved with the online flag
        // off. Otherwise only the time is stamped, and the save is left to the caller.
        if ( saveAutomatically )
            OnPowerupAmountChanged( powerupData, false );

        else
            powerupData.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;

        return true;
    }


    private void OnPowerupAmountChanged( PlayerPowerupData currentData, bool saveOnline )
    {
        currentData.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;
        Singleton<GameController>.Instance.SavePlayerData( saveOnline, null );
    }

    public static PlayerPowerupModel Merge( PlayerPowerupModel primary, PlayerPowerupModel secondary )
    {
        // A null side returns the other model itself, and two nulls give a new empty model.
        if ( primary == null && secondary == null )
        {
            return new PlayerPowerupModel();
        }

        if ( primary == null )
        {
            return secondary;
        }

        if ( secondary == null )
        {
            return primary;
        }

        PlayerPowerupModel merged = new PlayerPowerupModel();

        // NOTE : If a new powerup was added, the new powerup may cause issue as it won't be on the saved ones
        // So the records may be different so let's make sure everyone gets the new powerup
        for ( int i = 0; i < secondary.data.Count; i++ )
        {
            // The two padding loops mutate both input models. Each adds a zero record for any type
            // only the other side has, so the matching loop below finds a pair for every type.
            string id = secondary.data[i].powerupType;
            if ( !string.IsNullOrEmpty( id ) && !primary.data.Exists( p => p.powerupType == id ) )
            {
                primary.data.Add( new PlayerPowerupData( id, 0 ));
            }
        }
        for ( int i = 0; i < primary.data.Count; i++ )
        {
            string id = primary.data[i].powerupType;
            if ( !string.IsNullOrEmpty( id ) && !secondary.data.Exists( p => p.powerupType == id ) )
            {
                secondary.data.Add( new PlayerPowerupData( id, 0 ));
            }
        }

        string debugMessage = "Merging powerups. \n";

        for ( int i = 0; i < secondary.data.Count; i++ )
        {
            PlayerPowerupData dataA = secondary.data[i];
            // Records with a null or empty type are left out of the merged model.
            if ( string.IsNullOrEmpty( dataA.powerupType ) )
                continue;
            for ( int j = 0; j < primary.data.Count; j++ )
            {
                PlayerPowerupData dataB = primary.data[j];
                if ( string.IsNullOrEmpty( dataB.powerupType ) )
                    continue;
                if ( dataA.powerupType == dataB.powerupType )
                {
                    debugMessage += dataA.powerupType + " = " + dataA.powerupAmount + " + " + dataB.powerupAmount + "\n";
                    // The result is secondary's stored amount plus primary's tracked change,
                    // floored at 0. Secondary 5 with a primary change of -2 gives 3, and secondary
                    // 1 with -4 gives 0. Primary's amount and secondary's change are not used, and
                    // merged records start with no tracked change.
                    int finalValue = Mathf.Max( 0, (int)dataA.powerupAmount + (int)dataB.diffpowerupSinceUpdate ); // a is saved , b is incoming for new powerup
                    merged.data.Add( new PlayerPowerupData( dataA.powerupType, finalValue ) );
                    DaltavikWalletUtil.QueueWalletInventoryEvent( "Client-Server Merge", "Merge", dataA.powerupType, finalValue, (int)dataB.diffpowerupSinceUpdate, DaltavikWalletUtil.TrackingItemType.Consumable );
                }
            }
        }

        Debug.Log( debugMessage );

        return merged;
    }
}
