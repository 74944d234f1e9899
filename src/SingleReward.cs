/// <summary>
/// Pairs a reward type string with a reward value string, both stored as given.
/// </summary>
public struct SingleReward
{
	public string rewardType;

	public string rewardValue;

	public SingleReward(string type, string value)
	{
		rewardType = type;
		rewardValue = value;
	}
}
