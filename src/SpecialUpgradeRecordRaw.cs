/*
 * Holds one special-upgrade row as read from the sheet; SpecialUpgradeRecord.ParseDataRaw turns it
 * into typed values.
 */
using System;
using UnityEngine;

[Serializable]
public class SpecialUpgradeRecordRaw : DataSheetRecordRaw
{
    public int diamondcost;
    public int goldcost;
    public string allowadvideo;

    public string upgradeidentifier;
    public int upgradelevel;

    public int special;
}
