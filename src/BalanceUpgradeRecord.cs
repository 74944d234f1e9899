/// <summary>
/// Typed form of one balance upgrade row. ParseDataRaw copies costs, level and balance from the raw
/// record, converts the ad-video flag from text, and links upgradeRecord to the record named by
/// upgradeidentifier when the balance upgrade model holds one, otherwise leaving it null.
/// </summary>
public class BalanceUpgradeRecord : DataSheetRecord<BalanceUpgradeRecordRaw, BalanceUpgradeIdentifier>
{
    public BalanceUpgradeRecord(BalanceUpgradeRecordRaw recordRaw)
        : base(recordRaw)
    {
    }
    public int diamondCost { get; private set; }
    public int goldCost { get; private set; }
    public bool allowAdVideo { get; private set; }
    public int upgradeLevel { get; private set; }
    public int balance { get; private set; }
    public BalanceUpgradeRecord upgradeRecord { get; private set; }

    public override void ParseDataRaw()
    {
        diamondCost = recordRaw.diamondcost;
        goldCost = recordRaw.goldcost;
        allowAdVideo = recordRaw.allowadvideo.ConvertToBool();
        upgradeLevel = recordRaw.upgradelevel;
        balance = recordRaw.balance;

        BalanceUpgradeRecord record;
        if (DataSheetManager.BalanceUpgradeModel.TryGetDataSheetRecord(recordRaw.upgradeidentifier, out record))
        {
            upgradeRecord = record;
        }
    }
}
