/*
 * Holds one daily score challenge row in typed form: unlock level, league, score targets,
 * experience for winner and loser, the winner's reward and a timer duration, each filled from the
 * raw row.
 */
using UnityEngine;
using Newtonsoft.Json;

public class DailyScoreChallengeRecord : DataSheetRecord<DailyScoreChallengeRecordRaw, DailyScoreChallengeIdentifier>
{
    public DailyScoreChallengeRecord(DailyScoreChallengeRecordRaw recordRaw) : base(recordRaw)
    {
    }


    public int unlockLevel { get; private set; }
    public DailyChallengeLeague league { get; private set; }
    public int maxscoredifference { get; private set; }
    public int targetScore { get; private set; }
    public int experienceWinner { get; private set; }
    public int experienceLoser { get; private set; }
    public RewardDataRecord rewardDataWinner { get; private set; }
    public float timerDuration { get; private set; }

    /// <summary>
    /// The league comes from parsing the row's identifier as a DailyChallengeLeague, and the
    /// winner's reward is looked up in the reward data model by its identifier.
    /// </summary>
    public override void ParseDataRaw()
    {
        unlockLevel = recordRaw.unlocklevel;
        league = recordRaw.identifier.ParseIdentifierEnum<DailyChallengeLeague>();
        maxscoredifference = recordRaw.maxscoredifference;
        targetScore = recordRaw.targetscore;

        rewardDataWinner = DataSheetManager.RewardDataModel.GetDataSheetRecord(recordRaw.rewarddataidentifierwinner);
        experienceWinner = recordRaw.experiencewinner;
        experienceLoser = recordRaw.experienceloser;
        
        timerDuration = recordRaw.timerduration;
    }

    /// <summary>
    /// Checks only that the winner reward identifier parses as a RewardDataIdentifier.
    /// </summary>
    public override bool ValidateData()
    {
        return recordRaw.rewarddataidentifierwinner.ValidateIdentifierEnum<RewardDataIdentifier>();
    }
}
