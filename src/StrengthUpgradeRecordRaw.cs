/*
 * Serializable raw strength upgrade row whose fields StrengthUpgradeRecord parses; allowadvideo is
 * text converted with ConvertToBool.
 */
using System;

[Serializable]
public class StrengthUpgradeRecordRaw : DataSheetRecordRaw
{
	public int diamondcost;
	public int goldcost;
	public string allowadvideo;
	public string upgradeidentifier;
	public int upgradelevel;
	public int strength;
}
