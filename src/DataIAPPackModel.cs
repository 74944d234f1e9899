/*
 * Holds the in-app purchase pack table and answers pack queries. It reads player progress from
 * GameController.PlayerData and the reward, character and ride tables from
 * GameController.DataSheet on every access. A pack's packRewardKey resolves through the reward
 * table to its rewards, which drive content counts and material overrides. Active-pack queries
 * filter the table by display flag, offer timer, purchase state and the sex of the player's
 * selected character. They can also narrow the result to categories named by PackTypeToString.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataIAPPackModel
{
    public List<DataIAPPack> data = new List<DataIAPPack>();
    public DataIAPPackModel() { }
    public DataIAPPackModel(List<DataIAPPack> data)
    {
        this.data = data;
    }

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet;} }

    /// <summary>
    /// Recomputed from data on every access. It keeps only packs marked for display that also pass
    /// the gender check, so the content lookups at the end of the class never see hidden packs.
    /// </summary>
    public List<DataIAPPack> filteredData
    {
        get { return data.WhereSafeList((i) => { return i.display && i.GetIsEnabledForPlayerGender() ; });}
    }


    /// <summary>
    /// Produces the lowercase names that GetActivePacksIdsForTypes compares against each pack's
    /// category column; an enum value not listed yields null.
    /// </summary>
    public static string PackTypeToString(PackType type)
    {
        switch (type)
        {
            case PackType.Character:
                return "character";
            case PackType.Ride:
                return "ride";
            case PackType.CharacterRide:
                return "character_ride";
            case PackType.Other:
                return "other";
            default:
                return null;
        }
    }

    /// <summary>
    /// A pack with a null or empty limitedOfferKey is never on cooldown.
    /// </summary>
    public bool PackIsOnCooldown(DataIAPPack pack)
    {
        return !string.IsNullOrEmpty(pack.limitedOfferKey) && this.PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey);
    }
    
    public DataIAPPack GetById(int currentPackId)
    {
        return data.FindSafe(i => i.id == currentPackId);
    }

    public bool TryGetById(int packIndex, out DataIAPPack pack)
    {
        return data.TryFindSafe(i => i.id == packIndex, out pack);
    }

    /// <summary>
    /// Finds the pack by id and resolves its packRewardKey through the reward table. When no pack
    /// has that id it logs an error and returns null, so callers must check for null.
    /// </summary>
    public List<SingleReward> GetPackContents(int packid)
    {
        var pack = GetById(packid);
        if (pack == null)
        {
            Debug.LogError("No pack was found for packid " + packid);
            return null;
        }

        return DataSheet.Rewards.GetSingleRewardCollectionById(pack.packRewardKey);
    }

    /// <summary>
    /// Only the first reward decides the result: a character or ride reward gives that item's
    /// override material. Any other reward type, a missing pack or an empty reward list gives
    /// Default.
    /// </summary>
    public ShadingType GetOverrideMaterialTypeForFirstRideInPack(int packid)
    {
        var packContents = GetPackContents(packid);
        if (packContents == null || packContents.Count < 1)
        {
            return ShadingType.Default;
        }
        
        var firstItem = packContents[0];
        
        if (firstItem.rewardType == "character")
        {
            return DataSheet.Characters.GetOverrideMaterialForIdentfier(firstItem.rewardValue);
        }

        if (firstItem.rewardType == "ride")
        {
            return DataSheet.Rides.GetOverrideMaterialForIdentfier(firstItem.rewardValue);
        }

        return ShadingType.Default;
    }

    /// <summary>
    /// Expands the wildcard values while counting: CH_ALL adds every available character and RI_ALL
    /// every available ride. For example, CH_ALL, RI_ALL and one single item, with 10 characters
    /// and 5 rides available, give 10 + 5 + 1 = 16. A missing pack gives 0.
    /// </summary>
    public int GetPackContentCount(int packId)
    {
        var contents = GetPackContents(packId);
        if (contents == null)
        {
            Debug.Log("No contents have been found for packid " + packId);
            return 0;
        }

        var contentCount = contents.Count;
        
        var ridesCount = 0;
        for (var itemIndex = 0; itemIndex < contentCount; itemIndex++)
        {
            var itemInPack = contents[itemIndex];
            
            if (itemInPack.rewardValue.Equals("CH_ALL"))
            {
                ridesCount += this.DataSheet.Characters.AvailableCharacters.Count;
                continue;
            }

            if (itemInPack.rewardValue.Equals("RI_ALL"))
            {
                ridesCount += this.DataSheet.Rides.AvailableRides.Count;
                continue;
            }

            ridesCount++;
        }

        return ridesCount;
    }

    public List<int> GetAllActivePacksIds()
    {
        var packsIds = new List<int>();
        for (var i = 0; i < data.Count; i++)
        {
            if (!data[i].display) {continue;} //pack not visible
            // A pack with disableIfTimeIsOver and a limited-offer key stays listed only while that
            // key's cooldown is still running; once it ends, the pack is skipped.
            if (data[i].disableIfTimeIsOver && !string.IsNullOrEmpty(data[i].limitedOfferKey) && !this.PlayerData.CooldownTimes.IsOnCooldown(data[i].limitedOfferKey)) {continue;} //packs' time is up

            if (PlayerData.Packs.DidPlayerBuyPackContents(data[i].id))
            {
                continue;
            }   //player bought it already.

            // The player's main selected skin is resolved to a character for each pack, and the
            // pack is kept only if its sexSpecificType allows that character's sex.
            var selectedId = (string)this.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
            var character = this.DataSheet.Characters.GetCharacterByIdentifier(selectedId);
            if (!data[i].sexSpecificType.IsEnabledForSex(character.sex)) {continue;}
            packsIds.Add(data[i].id);
        }

        return packsIds;
    }

    public List<int> GetActivePacksIdsForType(PackType packType)
    {
        var packTypes = new List<PackType>(1);
        packTypes.Add(packType);
        return GetActivePacksIdsForTypes(packTypes);
    }

    /// <summary>
    /// Converts the requested types to category strings once, then applies the same filters plus an
    /// IsValidPack check. It keeps packs whose category is among those strings, in table order;
    /// PackType.CharacterRide, for example, matches "character_ride".
    /// </summary>
    public List<int> GetActivePacksIdsForTypes(List<PackType> packTypes)
    {
        var packTypesString = new List<string>(packTypes.Count);
        for (int i = 0; i < packTypes.Count; i++) { packTypesString.Add(PackTypeToString(packTypes[i]));}
        
        var packsIds = new List<int>();
        for (var i = 0; i < data.Count; i++)
        {
            var pack = data[i];
            if (pack.display == false) {continue;} //pack not visible
            if (pack.disableIfTimeIsOver && !string.IsNullOrEmpty((string)pack.limitedOfferIap) && !this.PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey)) { continue;} //packs' time is up
            if (PlayerData.Packs.DidPlayerBuyPackContents(pack.id)) { continue;} //player bought it already.
            if (PlayerData.Packs.IsValidPack(data[i].id) == false) { continue;} //player is already rewarded with this pack.

            var selectedId = (string)this.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
            var character = this.DataSheet.Characters.GetCharacterByIdentifier(selectedId);
            if (!data[i].sexSpecificType.IsEnabledForSex(character.sex)) { continue;}
            if (packTypesString.Contains(pack.category) == false) { continue;}
            
            packsIds.Add(pack.id);
        }

        return packsIds;
    }

    /// <summary>
    /// For example, id 7 gives "PACK_7".
    /// </summary>
    public static string GetPackRewardString(int packId)
    {
        return "PACK_" + packId;
    }

    /// <summary>
    /// Returns the id of the first non-null pack whose key equals the argument exactly. When
    /// nothing matches, it logs a warning and returns -1.
    /// </summary>
    public int GetPackIdByLimitedOfferKey(string limitedOfferKey)
    {
        for (var i = 0; i < data.Count; i++)
        {
            var pack = data[i];

            if (pack == null)
            {
                continue;
            }

            if (pack.limitedOfferKey == limitedOfferKey)
            {
                return pack.id;
            }
        }
        
        Debug.LogWarningFormat("Tried to get pack with limitedOfferKey '{0}' , however this was not found in the datasheet! Please make sure the limitedOffeyKey collumn has been set correctly!", limitedOfferKey);
        
        return -1;
    }

    /// <summary>
    /// NEON is chosen only by a case-sensitive "neon" substring in the pack's reward key; an
    /// unknown id gives Default.
    /// </summary>
    public ShadingType GetMaterialOverride(int id)
    {
        var pack = this.GetById(id);

        if (pack == null)
        {
            return ShadingType.Default;
        }

        if (pack.packRewardKey.Contains("neon"))
        {
            return ShadingType.NEON;
        }

        return ShadingType.Default;
    }

    /// <summary>
    /// Searches only filteredData, so hidden or gender-excluded packs holding the content are not
    /// found; IsPartOfPack has the same limit.
    /// </summary>
    public bool TryGetPackWithContent(string contentIdentifier, out DataIAPPack pack)
    {
        return filteredData.TryFindSafe(i => i.ContainsContent(contentIdentifier), out pack);
    }

    public bool IsPartOfPack(string contentIdentifier)
    {
        return filteredData.AnySafe(i => i.ContainsContent(contentIdentifier));
    }
}
