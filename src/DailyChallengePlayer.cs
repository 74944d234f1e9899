/// <summary>
/// Multiplayer player object extended with a daily challenge score and a finish time defaulting to
/// -1.
/// </summary>
public class DailyChallengePlayer : MPPlayerObject 
{
    public float Score;
    public float FinishTime = -1;
}
