/// <summary>
/// Builds AchievementRecord rows for the achievement sheet and keys them by the identifier enum
/// cast through short. GetReward wraps a record's rewardData in a new DataReward.
/// TryGetSocialIdentifier gives an empty string and false when the record's chosen platform
/// identifier is blank; otherwise it gives that identifier and true.
/// </summary>
public class AchievementModel : DataSheetModel<AchievementRecord, AchievementRecordRaw, AchievementIdentifier>
{
    public override AchievementRecord CreateDataSheetRecordInstance(AchievementRecordRaw recordRaw)
    {
        return new AchievementRecord(recordRaw);
    }

    public override DataSheetType GetDataSheetType()
    {
        return DataSheetType.Achievement;
    }

    protected override int IdentifierToInt(AchievementIdentifier identifier)
    {
        return (short) identifier;
    }

    public DataReward GetReward(AchievementIdentifier identifier)
    {
        AchievementRecord record = GetDataSheetRecord(identifier);

        return new DataReward(record.rewardData);
    }

    public bool TryGetSocialIdentifier(AchievementIdentifier identifier, out string socialIdentifier)
    {
        AchievementRecord record = GetDataSheetRecord(identifier);

        if (!record.achievementEnabled)
        {
            socialIdentifier = string.Empty;
            return false;
        }

        socialIdentifier = record.socialIdentifier;
        return true;
    }
}
