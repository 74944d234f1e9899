using UnityEngine;

public static class FillAmountUtil
{
	/// <summary>
	/// The fill amount of a bar whose image keeps its first (1 - visibleRange) part always
	/// filled: progress 0 gives that offset and progress 1 a full bar. For example with a range
	/// of 0.868, progress 0.5 gives 0.566.
	/// </summary>
	public static float OffsetFillAmount(float progress, float visibleRange)
	{
		float range = Mathf.Clamp01(visibleRange);
		return (1f - range) + Mathf.Clamp01(progress) * range;
	}
}
