/*
 * Holds one powerup's sheet values copied from its raw form, plus a collection of them with lookup
 * by identifier. The collection's constructor fills a dictionary cache from the list; lookups
 * check that cache first, otherwise scan the list and cache the match, and the name and cost
 * helpers both resolve through that lookup.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

[Serializable]
public class DataPowerup {
	////////////////////
	/// Properties
	
	// Identification.
	public string identifier;
	
	// Data
	public string type;

	// Name
	public string nameTranslationKey;

	// basic stuff :)
	public ObscuredInt diamondCost;
    
    public bool isConsumable;
	public int amount;
	public string saleBanner;

	////////////////////
	/// Functions
    
	public DataPowerup(RawDataSheet.RawDataPowerup data){
		this.identifier = data.identifier;
		this.type = data.type;
		this.nameTranslationKey = data.nameTranslationKey;
		
		// The cost is kept as an ObscuredInt from the anti-cheat library rather than a plain int.
		this.diamondCost = (ObscuredInt) data.diamondCost;
		this.isConsumable = data.isConsumable;
        this.amount = data.amount;
        
		this.saleBanner = data.saleBanner;
	}
}

[Serializable]
public class DataPowerupsModel {

	public List<DataPowerup> powerups = new List<DataPowerup>();

    /// <summary>
    /// Private and a Dictionary, so JsonUtility does not serialize it; a deserialized model starts
    /// with an empty cache that the list scan refills.
    /// </summary>
    private Dictionary<string, DataPowerup> cachedPowerupsDictionary = new Dictionary<string, DataPowerup>();
    
	public DataPowerupsModel() {
	}
	public DataPowerupsModel(List<DataPowerup> powerups) {
		this.powerups = powerups;
        
        cachedPowerupsDictionary.Clear();
        foreach(DataPowerup powerup in powerups) {
            // Dictionary.Add throws if two powerups share an identifier.
            cachedPowerupsDictionary.Add(powerup.identifier, powerup);
        }
	}
    
    public DataPowerup GetPowerupByIdentifier(string identifier) {
        if(string.IsNullOrEmpty(identifier)) {
            if(GameController.debugMessagesActive)
                Debug.LogError("Powerup Identifier == null");
            return null;
        }
        
		DataPowerup iPowerup = null;
		// Search cache first
        if(cachedPowerupsDictionary.ContainsKey(identifier) && cachedPowerupsDictionary[identifier] != null) {
			iPowerup = cachedPowerupsDictionary[identifier];
        } else {
            // Cache miss: a linear scan finds the first powerup with this identifier and caches
            // it; no match returns null.
            for(int i = 0; i < powerups.Count; i++) {
                DataPowerup powerup = powerups[i];
                if(powerup.identifier == identifier) {
					iPowerup = powerup;
                    // cache
                    cachedPowerupsDictionary.Add(identifier, powerup);
                    break;
                }
            }
        }

        return iPowerup;
    }

	public string GetPowerupNameById(string identifier)
    {
        DataPowerup powerup = GetPowerupByIdentifier(identifier);
        return TSLocalization.GetTranslation(powerup.nameTranslationKey);
    }

    public int GetPowerupDiamondCostById(string identifier)
    {
        DataPowerup powerup = GetPowerupByIdentifier(identifier);
        // Converts the obscured cost back to a plain int.
        return (int)powerup.diamondCost;
    }

}
