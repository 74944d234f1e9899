/*
 * Sheet model for strength upgrade records. It builds each record from its raw row and reports its
 * sheet type. Lookup is by upgrade level, falling back to the highest level present.
 */
using System;

public class StrengthUpgradeModel : DataSheetModel<StrengthUpgradeRecord, StrengthUpgradeRecordRaw, StrengthUpgradeIdentifier>
{

	public override StrengthUpgradeRecord CreateDataSheetRecordInstance(StrengthUpgradeRecordRaw recordRaw)
	{
		return new StrengthUpgradeRecord(recordRaw);
	}

	public override DataSheetType GetDataSheetType()
	{
		return DataSheetType.StrengthUpgrade;
	}

	protected override int IdentifierToInt(StrengthUpgradeIdentifier identifier)
	{
		// The identifier enum is cast through Int16 before it widens to int.
		return (Int16)identifier;
	}

	/// <summary>
	/// Returns the record with exactly this level if one exists. Otherwise it returns the
	/// highest-level record, for example level 5 when levels 1 to 5 exist and 9 is asked. It
	/// returns null when the model has no records.
	/// </summary>
	public StrengthUpgradeRecord GetDataSheetRecord(int upgradeLevel)
	{
		// try to find based on level
		StrengthUpgradeRecord lvlRecord = this.dataSheetRecords.Values.FindSafe(i => i.upgradeLevel == upgradeLevel);
		if (lvlRecord != null)
		{
			return lvlRecord;
		}

		// find last upgrade level if cannot find specific level

		foreach (StrengthUpgradeRecord record in dataSheetRecords.Values)
		{
			if (lvlRecord == null)
				lvlRecord = record;
			else if (lvlRecord.upgradeLevel < record.upgradeLevel)
				lvlRecord = record;
		}

		return lvlRecord;
	}
}
