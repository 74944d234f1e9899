/// <summary>
/// Data-sheet model for balance upgrade records keyed by BalanceUpgradeIdentifier, using the enum
/// value as the int key. GetDataSheetRecord returns the record whose upgradeLevel equals the
/// request; when none does, it falls back to the record with the highest upgradeLevel, so with
/// levels 1 to 5 a request for 9 yields level 5. Among records that tie for the highest level, the
/// first one enumerated is kept.
/// </summary>
public class BalanceUpgradeModel : DataSheetModel<BalanceUpgradeRecord, BalanceUpgradeRecordRaw, BalanceUpgradeIdentifier>
{
    public override BalanceUpgradeRecord CreateDataSheetRecordInstance(BalanceUpgradeRecordRaw recordRaw)
    {
        return new BalanceUpgradeRecord(recordRaw);
    }

    public override DataSheetType GetDataSheetType()
    {
        return DataSheetType.BalanceUpgrade;
    }

    protected override int IdentifierToInt(BalanceUpgradeIdentifier identifier)
    {
        return (int)identifier;
    }

    public BalanceUpgradeRecord GetDataSheetRecord(int upgradeLevel)
    {
        BalanceUpgradeRecord upgradeRecord = dataSheetRecords.Values.FindSafe(i => i.upgradeLevel == upgradeLevel);
        if (upgradeRecord != null)
        {
            return upgradeRecord;
        }
        else
        {
            foreach (BalanceUpgradeRecord level in dataSheetRecords.Values)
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
