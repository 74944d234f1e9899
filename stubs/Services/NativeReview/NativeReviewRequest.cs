// Stand-in for the native store review prompt (NativeReviewRequest): a request is logged; no prompt is shown.
using UnityEngine;

/// <summary>
/// Asks the platform to show its in-app review prompt.
/// </summary>
public static class NativeReviewRequest
{
	public static void RequestReview()
	{
		Debug.Log("[NativeReview] Review requested");
	}
}
