/*
 * Turns a raw reward row into the values for the running game variant: ParseDataRaw reads
 * Constants.GAME_TYPE and copies the diamonds, gold and experience columns of that variant into
 * the public properties.
 */
using UnityEngine;

public class RewardDataRecord : DataSheetRecord<RewardDataRecordRaw, RewardDataIdentifier>
{
    public int diamonds { get; private set; }
    public int gold { get; private set; }
    public int experience { get; private set; }
    public string rides { get; private set; }
    public string characters { get; private set; }

    public RewardDataRecord(RewardDataRecordRaw recordRaw) : base(recordRaw) {}
    
    /// <summary>
    /// Parse raw data into usable data.
    /// </summary>
    public override void ParseDataRaw()
    {
        // A game type that matches no case leaves all three amounts unchanged.
        switch (Constants.GAME_TYPE)
        {
            case GameType.Original:
                diamonds = recordRaw.ogdiamonds;
                gold = recordRaw.oggold;
                experience = recordRaw.ogexperience;
                break;
            // For example, with GAME_TYPE set to ThrillRush, a row with trgold 500 and oggold 100
            // yields gold 500.
            case GameType.ThrillRush:
                diamonds = recordRaw.trdiamonds;
                gold = recordRaw.trgold;
                experience = recordRaw.trexperience;
                break;
            case GameType.USA:
                diamonds = recordRaw.usadiamonds;
                gold = recordRaw.usagold;
                experience = recordRaw.usaexperience;
                break;
        }
    }
}
