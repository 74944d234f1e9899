// Stand-in for the native store review prompt (NativeReviewRequest): a request is logged and counted; no prompt is shown.
using UnityEngine;

/// <summary>
/// Asks the platform to show its in-app review prompt.
/// </summary>
public static class NativeReviewRequest
{
	/// <summary>
	/// How many times a review was requested this session.
	/// </summary>
	public static int RequestCount { get; private set; }

	public static void RequestReview()
	{
		RequestCount++;
		Debug.Log("[NativeReview] Review requested");
	}

	/// <summary>
	/// Stand-in's own, for tests: forgets the requests.
	/// </summary>
	public static void StandInReset()
	{
		RequestCount = 0;
	}
}
