/*
 * Ties the reward data sheet to its record type: each raw row becomes a RewardDataRecord, and each
 * identifier is keyed by its integer value.
 */
using UnityEngine;

public class RewardDataModel : DataSheetModel<RewardDataRecord, RewardDataRecordRaw, RewardDataIdentifier>
{
    public RewardDataModel()
    {
    }


    public override RewardDataRecord CreateDataSheetRecordInstance(RewardDataRecordRaw recordRaw)
    {
        return new RewardDataRecord(recordRaw);
    }


    public override DataSheetType GetDataSheetType()
    {
        return DataSheetType.RewardData;
    }


    protected override int IdentifierToInt(RewardDataIdentifier identifier)
    {
        // The cast goes through short before widening to int, so an identifier value outside the
        // short range would wrap instead of keeping its value.
        return (short) identifier;
    }
}
