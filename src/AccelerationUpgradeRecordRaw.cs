/// <summary>
/// Serializable raw acceleration upgrade row; allowadvideo and upgradeidentifier stay text until
/// the record parses them.
/// </summary>
[System.Serializable]
public class AccelerationUpgradeRecordRaw : DataSheetRecordRaw
{
    public int diamondcost;
    public int goldcost;
    public string allowadvideo;
    public string upgradeidentifier;
    public int upgradelevel;
    public int acceleration;
}
