using UnityEngine;

/// <summary>
/// Builds a SpeedUpgradeRecord from each raw speed-upgrade row of the data sheet, and finds records
/// by upgrade level. When no record has the level asked for, the lookup falls back to the record
/// with the highest level, and it gives null only when the sheet is empty.
/// </summary>
public class SpeedUpgradeModel : DataSheetModel<SpeedUpgradeRecord, SpeedUpgradeRecordRaw, SpeedUpgradeIdentifier>
{
    public override SpeedUpgradeRecord CreateDataSheetRecordInstance(SpeedUpgradeRecordRaw recordRaw)
    {
        return new SpeedUpgradeRecord(recordRaw);
    }

    public override DataSheetType GetDataSheetType()
    {
        return DataSheetType.SpeedUpgrade;
    }

    protected override int IdentifierToInt(SpeedUpgradeIdentifier identifier)
    {
        // The cast to short keeps only the low 16 bits of the enum value before it widens back to
        // int.
        return (short) identifier;
    }

    /// <summary>
    /// With records at levels 1 to 5, asking for 3 returns level 3, and asking for 7 returns level
    /// 5.
    /// </summary>
    public SpeedUpgradeRecord GetDataSheetRecord(int upgradeLevel)
    {
        SpeedUpgradeRecord result = dataSheetRecords.Values.FindSafe(i => i.upgradeLevel == upgradeLevel);
        if (result != null)
            return result;

        foreach (SpeedUpgradeRecord item in dataSheetRecords.Values)
        {
            if (result == null)
            {
                result = item;
            }
            else
            {
                if (result.upgradeLevel < item.upgradeLevel)
                    result = item;
            }
        }

        return result;
    }
}
