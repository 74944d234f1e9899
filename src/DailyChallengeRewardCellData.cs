/// <summary>
/// One reward table row: rank range and prize amounts, with -1 meaning none.
/// </summary>
public class DailyChallengeRewardCellData
{
	public int MinimumRank = -1;
	public int MaximumRank = -1;
	public int DiamondAmount = -1;
	public int GoldAmount = -1;
	public int XPAmount = -1;
	public string Other = string.Empty;
}
