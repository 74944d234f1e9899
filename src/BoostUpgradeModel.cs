/// <summary>
/// Data-sheet model for boost upgrade records keyed by BoostUpgradeIdentifier, using the enum value
/// as the int key. GetDataSheetRecord returns the record whose upgradeLevel equals the request;
/// when none does, it falls back to the record with the highest upgradeLevel, so with levels 1 to 4
/// a request for 7 yields level 4. Among records tied for the highest level, the first enumerated
/// is kept.
/// </summary>
public class BoostUpgradeModel : DataSheetModel<BoostUpgradeRecord, BoostUpgradeRecordRaw, BoostUpgradeIdentifier>
{

    public override BoostUpgradeRecord CreateDataSheetRecordInstance(BoostUpgradeRecordRaw recordRaw)
    {
        return new BoostUpgradeRecord(recordRaw);
    }

    public override DataSheetType GetDataSheetType()
    {
        return DataSheetType.BoostUpgrade;
    }

    protected override int IdentifierToInt(BoostUpgradeIdentifier identifier)
    {
        return (int)identifier;
    }

    public BoostUpgradeRecord GetDataSheetRecord(int upgradeLevel)
    {
        BoostUpgradeRecord upgradeRecord = dataSheetRecords.Values.FindSafe(i => i.upgradeLevel == upgradeLevel);
        if (upgradeRecord != null)
        {
            return upgradeRecord;
        }
        else
        {
            foreach (BoostUpgradeRecord level in dataSheetRecords.Values)
            {
                if (upgradeRecord == null)
                {
                    upgradeRecord = level;
                }
                else
                {
                    //override if the new one has a higher level
                    if (upgradeRecord.upgradeLevel < level.upgradeLevel)
                    {
                        upgradeRecord = level;
                    }
                }
            }
        }
        return upgradeRecord;
    }
}
