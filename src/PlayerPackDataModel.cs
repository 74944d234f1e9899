/*
 * Keeps the list of packs the player bought and answers questions about them against the pack data
 * sheet. PurchasePack records a pack once and then grants its rewards to the player's currencies,
 * experience, unlocks and powerups. The query methods read that same list, and Merge joins two
 * lists by pack id. Player and sheet data are fetched through GameController's static properties
 * on each use, so the model keeps no copy of them.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class PlayerPackDataModel
{
    /// <summary>
    /// Read through on every access rather than stored, so the model sees whatever player data
    /// GameController holds at that moment.
    /// </summary>
    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public List<PlayerPackData> playerBoughtPacks = new List<PlayerPackData>();

    public PlayerPackDataModel() { }

    public PlayerPackDataModel( List<PlayerPackData> data )
    {
        // The given list is kept as is, not copied, so later additions through this model also
        // change the caller's list.
        this.playerBoughtPacks = data;
    }

    public bool DidBuyPack( int packId )
    {
        // Matches by pack id only; the stored timestamp plays no part.
        return playerBoughtPacks.AnySafe( i => (int)i.identifier == packId );
    }

    /// <summary>
    /// Whether the pack has nothing left to sell: it was bought, or every ride and character it
    /// holds is owned already. A pack of consumables only counts once it was bought.
    /// </summary>
    public bool DidPlayerBuyPackContents( int packId )
    {
        if ( DidBuyPack( packId ) )
            return true;

        List<SingleReward> packContents = DataSheet.IAPPacks.GetPackContents( packId );
        bool holdsItems = false;
        // A null content list counts as empty. Only character and ride rewards are checked; gold,
        // xp, powerups and other types are skipped.
        for ( int i = 0; packContents != null && i < packContents.Count; i++ )
        {
            SingleReward reward = packContents[i];
            if ( reward.rewardType != "character" && reward.rewardType != "ride" )
                continue;

            holdsItems = true;
            if ( !PackContentsLineData.IsOwned( reward ) )
                return false;
        }
        // False when the pack holds no ride or character. For example, a gold-and-xp pack that was
        // never bought gives false, while an unbought pack of gold plus one owned ride gives true.
        return holdsItems;
    }

    /// <summary>
    /// Whether a pack the player bought holds the ride or character.
    /// </summary>
    public bool DidBuyOtherPrizeInPack( string identifier )
    {
        // Each bought pack is looked up in the sheet; an id the sheet lacks gives null and is
        // skipped.
        for ( int i = 0; i < playerBoughtPacks.Count; i++ )
        {
            DataIAPPack pack = DataSheet.IAPPacks.GetById( playerBoughtPacks[i].identifier );
            if ( pack != null && pack.ContainsContent( identifier ) )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Any index other than the two starter packs is valid. A starter pack is valid only while the
    /// starter pack is available and it matches the sex of the first chosen character.
    /// </summary>
    public bool IsValidPack( int index )
    {
        // this checks for starter pack - so large pack and extended offer will still appear in the UI.
        if ( index == (int)PackType.StarterPackM )
        {
            if ( !Singleton<GameController>.Instance.StarterPackIsAvailable() )
                return false;
            else if ( this.PlayerData.FirstChosenCharacterSex != Sex.Male )
                return false;
        }

        if ( index == (int)PackType.StarterPackF )
        {
            if ( !Singleton<GameController>.Instance.StarterPackIsAvailable() )
                return false;
            else if ( this.PlayerData.FirstChosenCharacterSex != Sex.Female )
                return false;
        }

        return true;
    }

    public int StarterPackIndex()
    {
        // Returns -1 when the first chosen character's sex is neither Female nor Male.
        switch ( this.PlayerData.FirstChosenCharacterSex )
        {
            case Sex.Female:
                return (int)PackType.StarterPackF;
            case Sex.Male:
                return (int)PackType.StarterPackM;
        }
        return -1;
    }

    public void PurchasePack( int identifier, DateTime timestamp, string reason, string location, bool saveAutomatically = true )
    {
        DataIAPPack dataPack = DataSheet.IAPPacks.GetById( identifier );
        // An id missing from the sheet logs an error and returns before anything is recorded or
        // granted.
        if ( dataPack == null )
        {
            Debug.LogErrorFormat( "Unable to find pack with identifier '{0}'!", identifier );
            return;
        }

        PlayerPackData updatedPack = new PlayerPackData( identifier, timestamp.Ticks );

        // A repeat purchase keeps the first record and its timestamp, yet the rewards below are
        // still granted again.
        if ( !DidBuyPack( identifier ) )
        {
            playerBoughtPacks.Add( updatedPack );
        }

        List<SingleReward> packContents = DataSheet.IAPPacks.GetPackContents( identifier );
        // Rewards are granted in list order. Reward values go through int.Parse, which throws on
        // text that is not a whole number.
        for ( int i = 0; i < packContents.Count; i++ )
        {
            SingleReward reward = packContents[i];
            switch ( reward.rewardType )
            {
                case "gold":
                    // When consumables should not be awarded, this returns from the whole method
                    // rather than the switch. Every reward after this one in the list, including
                    // rides and characters, is then left ungranted.
                    if ( !PlayerData.ShouldAwardConsumables ) return;
                    PlayerData.Currencies.AddGold( int.Parse( reward.rewardValue ), reason, location, string.Empty, true, false, true );
                    break;
                case "xp":
                    if ( !PlayerData.ShouldAwardConsumables ) return;
                    PlayerData.Experience.AddExperience( int.Parse( reward.rewardValue ), true, true );
                    break;
                case "character":
                    // CH_ALL unlocks every character instead of looking one up; RI_ALL does the
                    // same for rides below.
                    if ( reward.rewardValue == "CH_ALL" )
                    {
                        PlayerData.CharacterUnlocks.UnlockAllCharacters( reason, location );
                    }
                    else
                    {
                        DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier( reward.rewardValue );
                        PlayerData.CharacterUnlocks.UnlockCharacter( character.identifier, reason, location );
                    }
                    break;
                case "ride":
                    if ( reward.rewardValue == "RI_ALL" )
                    {
                        PlayerData.RideUnlocks.UnlockAllRides( reason, location );
                    }
                    else
                    {
                        DataRide ride = DataSheet.Rides.GetRideByIdentifier( reward.rewardValue );
                        PlayerData.RideUnlocks.UnlockRide( ride.identifier, reason, location );
                    }
                    break;
                case "PU_CoinDoubler":
                    if ( !PlayerData.ShouldAwardConsumables ) return;
                    PlayerData.Powerups.AddPowerupCount( PowerupType.CoinDoubler.GetIdentifier(), int.Parse( reward.rewardValue ), reason, location, true, false );
                    break;
                case "PU_Shield":
                    if ( !PlayerData.ShouldAwardConsumables ) return;
                    PlayerData.Powerups.AddPowerupCount( PowerupType.Shield.GetIdentifier(), int.Parse( reward.rewardValue ), reason, location, true, false );
                    break;
                case "PU_SuperHero":
                    if ( !PlayerData.ShouldAwardConsumables ) return;
                    PlayerData.Powerups.AddPowerupCount( PowerupType.SuperHero.GetIdentifier(), int.Parse( reward.rewardValue ), reason, location, true, false );
                    break;
                case "diamond":
                // The default case shares this branch, so any reward type not matched above is
                // granted as that many diamonds.
                default:
                    if ( !PlayerData.ShouldAwardConsumables ) return;
                    PlayerData.Currencies.AddDiamonds( int.Parse( reward.rewardValue ), reason, location, string.Empty, true, false, true );
                    break;
            }
        }
    }

    public static PlayerPackDataModel Merge( PlayerPackDataModel primary, PlayerPackDataModel secondary )
    {
        // The merged model holds primary's own list, so entries added from secondary also appear
        // in primary. Primary wins on duplicates: primary {1,2} and secondary {2,3} give {1,2,3},
        // keeping primary's record for 2.
        PlayerPackDataModel merged = new PlayerPackDataModel( primary.playerBoughtPacks );
        for ( int i = 0; i < secondary.playerBoughtPacks.Count; i++ )
        {
            ObscuredInt id = secondary.playerBoughtPacks[i].identifier;
            if ( !merged.DidBuyPack( id ) )
            {
                merged.playerBoughtPacks.Add( secondary.playerBoughtPacks[i] );
            }
        }

        return merged;
    }
}
