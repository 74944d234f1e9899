/// <summary>
/// The 1-based stat slots that UpgradeModel.GetUpgradeRecord takes: Balance, Boost and Special for
/// a character; Acceleration, Speed and Strength for a ride.
/// </summary>
public static class StatIndex
{
	public const int One = 1;
	public const int Two = 2;
	public const int Three = 3;
}
