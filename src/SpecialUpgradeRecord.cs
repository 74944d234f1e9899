/*
 * Fills typed fields from one raw special-upgrade row and links it to another record of the same
 * sheet. The link is found through DataSheetManager.SpecialUpgradeModel by the raw
 * upgradeidentifier, and it stays null when that lookup fails.
 */
using UnityEngine;

public class SpecialUpgradeRecord : DataSheetRecord<SpecialUpgradeRecordRaw, SpecialUpgradeIdentifier>
{
    public int diamondCost { get; private set; }
    public int goldCost { get; private set; }
    public bool allowAdVideo { get; private set; }

    public int upgradeLevel { get; private set; }
    public int special { get; private set; }

    public SpecialUpgradeRecord upgradeRecord { get; private set; }

    public SpecialUpgradeRecord(SpecialUpgradeRecordRaw recordRaw) : base(recordRaw)
    {
    }

    public override void ParseDataRaw()
    {
        diamondCost = recordRaw.diamondcost;
        goldCost = recordRaw.goldcost;
        // allowadvideo is stored as text in the raw row and is turned into a bool here.
        allowAdVideo = recordRaw.allowadvideo.ConvertToBool();
        upgradeLevel = recordRaw.upgradelevel;
        special = recordRaw.special;

        SpecialUpgradeRecord upgradeRecord;
        // This lookup needs the target record to be in the model by the time this record is
        // parsed; otherwise upgradeRecord is left null.
        if (DataSheetManager.SpecialUpgradeModel.TryGetDataSheetRecord(recordRaw.upgradeidentifier, out upgradeRecord))
        {
            this.upgradeRecord = upgradeRecord;
        }
    }
}
