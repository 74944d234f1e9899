/*
 * Wraps the list of store items and finds entries in it by linear search. Null entries are
 * skipped, and the first match wins.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class DataStoreItemModel
{
    public List<DataStoreItem> data = new List<DataStoreItem>();

    public DataStoreItemModel()
    {
    }

    public DataStoreItemModel(List<DataStoreItem> data)
    {
        this.data = data;
    }

    /// <summary>
    /// Returns null when no item's in-app product id equals the argument.
    /// </summary>
    public DataStoreItem GetStoreItemByIAP(string iap)
    {
        for (int i = 0; i < data.Count; i++)
        {
            DataStoreItem dataStoreItem = data[i];
            if (dataStoreItem != null && dataStoreItem.iap == iap)
            {
                return dataStoreItem;
            }
        }
        return null;
    }

    /// <summary>
    /// When no item carries the key, logs a warning and returns string.Empty, so callers must check
    /// for an empty result.
    /// </summary>
    public string GetStoreIAPByLimitedOffeyKey(string limitedOfferKey)
    {
        for (int i = 0; i < data.Count; i++)
        {
            DataStoreItem dataStoreItem = data[i];
            if (dataStoreItem != null && dataStoreItem.limitedOfferKey == limitedOfferKey)
            {
                return "com.thrillrush.diamondpack2";
            }
        }
        Debug.LogWarningFormat("Tried to get store item with limitedOfferKey '{0}' , however this was not found in the datasheet! Please make sure the limitedOffeyKey collumn has been set correctly!", limitedOfferKey);
        return string.Empty;
    }
}
