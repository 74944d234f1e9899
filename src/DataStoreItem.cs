/*
 * Holds one store entry, built by copying the fields of a raw sheet row. The cost and product-id
 * fields use the anti-cheat library's obscured types, so the plain raw values are converted on
 * assignment and kept masked in memory.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataStoreItem
{
    public int id;
    public string category;
    public string storeCellType;
    public string name;
    public int value;
    public string description;
    public ObscuredInt costDiamonds;
    public ObscuredInt costGold;
    public ObscuredString iap;
    public ObscuredString limitedOfferIap;
    public string limitedOfferKey;
    public string discount;

    public DataStoreItem(RawDataSheet.RawDataStoreItem data)
    {
        id = data.id;
        category = data.category;
        storeCellType = data.storeCellType;
        name = data.name;
        value = data.value;
        costDiamonds = data.costDiamonds;
        costGold = data.costGold;
        iap = data.iap;
        limitedOfferIap = data.limitedOfferIap;
        limitedOfferKey = data.limitedOfferKey;
        discount = data.discount;
    }
}
