/// <summary>
/// Typed form of one boost upgrade row. ParseDataRaw copies costs, level, boost and boost chain
/// from the raw record, converts the ad-video flag from text, and links upgradeRecord to the record
/// named by upgradeidentifier when the boost upgrade model holds one, otherwise leaving it null.
/// </summary>
public class BoostUpgradeRecord : DataSheetRecord<BoostUpgradeRecordRaw, BoostUpgradeIdentifier>
{
    public BoostUpgradeRecord(BoostUpgradeRecordRaw recordRaw)
        : base(recordRaw)
    {
    }
    public int diamondCost { get; private set; }
    public int goldCost { get; private set; }
    public bool allowAdVideo { get; private set; }
    public int upgradeLevel { get; private set; }
    public int boost { get; private set; }
    public int boostChain { get; private set; }
    public BoostUpgradeRecord upgradeRecord { get; private set; }

    public override void ParseDataRaw()
    {
        diamondCost = recordRaw.diamondcost;
        goldCost = recordRaw.goldcost;
        allowAdVideo = recordRaw.allowadvideo.ConvertToBool();
        upgradeLevel = recordRaw.upgradelevel;
        boost = recordRaw.boost;
        boostChain = recordRaw.boostchain;

        BoostUpgradeRecord record;
        if (DataSheetManager.BoostUpgradeModel.TryGetDataSheetRecord(recordRaw.upgradeidentifier, out record))
        {
            upgradeRecord = record;
        }
    }
}
