/// <summary>
/// Parsed strength upgrade row: costs, ad-video flag, level and strength are copied from the raw
/// row. upgradeRecord is looked up in the strength upgrade model by the raw upgrade identifier and
/// stays null when the lookup fails.
/// </summary>
public class StrengthUpgradeRecord : DataSheetRecord<StrengthUpgradeRecordRaw, StrengthUpgradeIdentifier>
{

	public StrengthUpgradeRecord(StrengthUpgradeRecordRaw recordRaw) : base(recordRaw)
	{
	}

	public int diamondCost { get; private set; }
	public int goldCost { get; private set; }
	public bool allowAdVideo { get; private set; }
	public int upgradeLevel { get; private set; }
	public int strength { get; private set; }
	public StrengthUpgradeRecord upgradeRecord { get; private set; }

	public override void ParseDataRaw()
	{
		diamondCost = recordRaw.diamondcost;
		goldCost = recordRaw.goldcost;
		allowAdVideo = recordRaw.allowadvideo.ConvertToBool();
		upgradeLevel = recordRaw.upgradelevel;
		strength = recordRaw.strength;

		StrengthUpgradeRecord tempUpgradeRecord;
		if (DataSheetManager.StrengthUpgradeModel.TryGetDataSheetRecord(recordRaw.upgradeidentifier, out tempUpgradeRecord))
		{
			upgradeRecord = tempUpgradeRecord;
		}
	}
}
