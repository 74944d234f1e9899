/*
 * Serializable raw boost upgrade row; the ad-video flag and linked identifier stay as text until
 * the typed record converts them.
 */
using System;

[Serializable]
public class BoostUpgradeRecordRaw : DataSheetRecordRaw
{
    public int diamondcost;
    public int goldcost;
    public string allowadvideo;
    public string upgradeidentifier;
    public int upgradelevel;
    public int boost;
    public int boostchain;
}
