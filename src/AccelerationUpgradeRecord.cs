/// <summary>
/// Typed acceleration upgrade row. ParseDataRaw copies the costs, level and acceleration, and
/// converts the ad-video text flag to bool. It then links upgradeRecord to the row named by
/// upgradeidentifier through the shared AccelerationUpgradeModel. When that lookup fails,
/// upgradeRecord is left unchanged.
/// </summary>
public class AccelerationUpgradeRecord : DataSheetRecord<AccelerationUpgradeRecordRaw, AccelerationUpgradeIdentifier>
{
    public AccelerationUpgradeRecord(AccelerationUpgradeRecordRaw recordRaw) : base(recordRaw)
    {
    }

    public int diamondCost { get; private set; }

    public int goldCost { get; private set; }

    public bool allowAdVideo { get; private set; }

    public int upgradeLevel { get; private set; }

    public int acceleration { get; private set; }

    public AccelerationUpgradeRecord upgradeRecord { get; private set; }

    public override void ParseDataRaw()
    {
        diamondCost = recordRaw.diamondcost;
        goldCost = recordRaw.goldcost;
        allowAdVideo = recordRaw.allowadvideo.ConvertToBool();
        upgradeLevel = recordRaw.upgradelevel;
        acceleration = recordRaw.acceleration;
        if (DataSheetManager.AccelerationUpgradeModel.TryGetDataSheetRecord(recordRaw.upgradeidentifier, out AccelerationUpgradeRecord nextUpgradeRecord))
        {
            upgradeRecord = nextUpgradeRecord;
        }
    }
}
