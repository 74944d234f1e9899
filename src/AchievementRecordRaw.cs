/// <summary>
/// Serializable raw achievement row: name, reward identifier text, and one Game Center and one
/// Google Play identifier for each of three prefixed game types.
/// </summary>
[System.Serializable]
public class AchievementRecordRaw : DataSheetRecordRaw
{
    public string name;
    public string rewarddataidentifier;
    public string oggamecenteridentifier;
    public string oggoogleplayidentifier;
    public string usagamecenteridentifier;
    public string usagoogleplayidentifier;
    public string thrillgamecenteridentifier;
    public string thrillgoogleplayidentifier;
}
