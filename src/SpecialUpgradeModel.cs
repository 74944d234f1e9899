/// <summary>
/// Builds a SpecialUpgradeRecord from each raw special-upgrade row of the data sheet, and finds
/// records by upgrade level. When no record has the level asked for, the lookup falls back to the
/// record with the highest level, and it gives null only when the sheet is empty.
/// </summary>
public class SpecialUpgradeModel : DataSheetModel<SpecialUpgradeRecord, SpecialUpgradeRecordRaw, SpecialUpgradeIdentifier>
{
    public override SpecialUpgradeRecord CreateDataSheetRecordInstance(SpecialUpgradeRecordRaw recordRaw)
    {
        return new SpecialUpgradeRecord(recordRaw);
    }

    public override DataSheetType GetDataSheetType()
    {
        return DataSheetType.SpecialUpgrade;
    }

    protected override int IdentifierToInt(SpecialUpgradeIdentifier identifier)
    {
        // The cast to short keeps only the low 16 bits of the enum value before it widens back to
        // int.
        return (short) identifier;
    }

    /// <summary>
    /// With records at levels 1 to 5, asking for 3 returns level 3, and asking for 7 returns level
    /// 5.
    /// </summary>
    public SpecialUpgradeRecord GetDataSheetRecord(int upgradeLevel)
    {
        SpecialUpgradeRecord result = dataSheetRecords.Values.FindSafe(i => i.upgradeLevel == upgradeLevel);
        if (result != null)
            return result;

        foreach (SpecialUpgradeRecord item in dataSheetRecords.Values)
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
