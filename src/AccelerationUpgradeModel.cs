/*
 * Looks up acceleration upgrade rows by their upgrade level. GetDataSheetRecord(int) returns the
 * row whose upgradeLevel equals the request. When no row matches, it falls back to the row with
 * the highest level, and it returns null when the sheet is empty. Identifiers are keyed through a
 * short cast of the enum.
 */
using UnityEngine;

public class AccelerationUpgradeModel : DataSheetModel<AccelerationUpgradeRecord, AccelerationUpgradeRecordRaw, AccelerationUpgradeIdentifier>
{
    public override AccelerationUpgradeRecord CreateDataSheetRecordInstance(AccelerationUpgradeRecordRaw recordRaw)
    {
        return new AccelerationUpgradeRecord(recordRaw);
    }

    public override DataSheetType GetDataSheetType()
    {
        return DataSheetType.AccelerationUpgrade;
    }

    protected override int IdentifierToInt(AccelerationUpgradeIdentifier identifier)
    {
        return (short) identifier;
    }

    public AccelerationUpgradeRecord GetDataSheetRecord(int upgradeLevel)
    {
        AccelerationUpgradeRecord nextUpgradeRecord;
        nextUpgradeRecord = dataSheetRecords.Values.FindSafe(i => i.upgradeLevel == upgradeLevel);

        if (nextUpgradeRecord != null)
        {
            return nextUpgradeRecord;
        }
        else
        {
            // Scans for the highest upgradeLevel, keeping the first row seen among equal levels.
            // With levels 1, 2 and 3, a request for level 5 returns the level 3 row.
            foreach (AccelerationUpgradeRecord datasheetRecord in dataSheetRecords.Values)
            {
                if (nextUpgradeRecord == null)
                {
                    nextUpgradeRecord = datasheetRecord;
                    continue;
                }
                if (nextUpgradeRecord.upgradeLevel < datasheetRecord.upgradeLevel)
                {
                    nextUpgradeRecord = datasheetRecord;
                }
            }

            return nextUpgradeRecord;
        }
    }
}
