/// <summary>
/// Typed achievement row. ParseDataRaw picks one social identifier column from two build constants:
/// GAME_TYPE selects the column pair, Android takes the Google Play column, and any other platform
/// takes the Game Center one. An Android build of the USA type, for example, reads
/// usagoogleplayidentifier. For a game type not listed, socialIdentifier is left unset.
/// achievementEnabled is true only when the chosen value is non-empty, so a blank cell turns the
/// achievement off for that build. The reward comes from the shared reward model. ValidateData
/// returns only whether the reward identifier text passes ValidateIdentifierEnum for
/// RewardDataIdentifier.
/// </summary>
public class AchievementRecord : DataSheetRecord<AchievementRecordRaw, AchievementIdentifier>
{
    public AchievementRecord(AchievementRecordRaw recordRaw) : base(recordRaw)
    {
    }

    public string socialIdentifier { get; private set; }

    public bool achievementEnabled
    {
        get
        {
            return false == string.IsNullOrEmpty(socialIdentifier);
        }
    }

    public string name { get; private set; }

    public RewardDataRecord rewardData { get; private set; }

    public override void ParseDataRaw()
    {
        switch (Constants.GAME_TYPE)
        {
            case GameType.Original:
                if (Constants.OPERATING_TYPE == OperatingType.Android)
                {
                    socialIdentifier = recordRaw.oggoogleplayidentifier;
                }
                else
                {
                    socialIdentifier = recordRaw.oggamecenteridentifier;
                }
                break;
            case GameType.USA:
                if (Constants.OPERATING_TYPE == OperatingType.Android)
                {
                    socialIdentifier = recordRaw.usagoogleplayidentifier;
                }
                else
                {
                    socialIdentifier = recordRaw.usagamecenteridentifier;
                }
                break;
            case GameType.ThrillRush:
                if (Constants.OPERATING_TYPE == OperatingType.Android)
                {
                    socialIdentifier = recordRaw.thrillgoogleplayidentifier;
                }
                else
                {
                    socialIdentifier = recordRaw.thrillgamecenteridentifier;
                }
                break;
        }

        name = recordRaw.name;

        // A row whose reward is "None" has no reward record.
        RewardDataRecord reward;
        DataSheetManager.RewardDataModel.TryGetDataSheetRecord(recordRaw.rewarddataidentifier, out reward);
        rewardData = reward;
    }

    public override bool ValidateData()
    {
        bool isRewardDataValidation = recordRaw.rewarddataidentifier.ValidateIdentifierEnum<RewardDataIdentifier>();

        return isRewardDataValidation;
    }
}
