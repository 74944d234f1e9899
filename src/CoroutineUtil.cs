/*
 * Hands out shared yield instructions for coroutines and can run a coroutine on a new GameObject
 * of its own. Waits in scaled time are cached by their duration. Realtime waits are made fresh on
 * every call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineUtil
{
	private static WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
	private static WaitForFixedUpdate fixedUpdate = new WaitForFixedUpdate();

	public static WaitForEndOfFrame WaitForEndOfFrame
	{
		get { return endOfFrame; }
	}

	public static WaitForFixedUpdate WaitForFixedUpdate
	{
		get { return fixedUpdate; }
	}

	private static Dictionary<int, WaitForSeconds> WaitForSecondsICache = new Dictionary<int, WaitForSeconds>();
	public static WaitForSeconds WaitForSeconds(int seconds)
	{
		// The first request for a given number of seconds creates the wait; later requests return
		// the same instance.
		if (WaitForSecondsICache.ContainsKey(seconds))
			return WaitForSecondsICache[seconds];

		WaitForSeconds wait = new WaitForSeconds(seconds);
		WaitForSecondsICache.Add(seconds, wait);

		return wait;
	}

	private static Dictionary<float, WaitForSeconds> WaitForSecondsFCache = new Dictionary<float, WaitForSeconds>();
	public static WaitForSeconds WaitForSeconds(float seconds)
	{
		// Float keys must match exactly, so 0.5 and 0.50001 get separate cache entries. The int
		// cache is a separate dictionary, so WaitForSeconds(1) and WaitForSeconds(1f) are two
		// different objects.
		if (WaitForSecondsFCache.ContainsKey(seconds))
			return WaitForSecondsFCache[seconds];

		WaitForSeconds wait = new WaitForSeconds(seconds);
		WaitForSecondsFCache.Add(seconds, wait);

		return wait;
	}

	public static WaitForSecondsRealtime WaitForSecondsRealtime(int seconds)
	{
		// Not cached; each call returns a new instance.
		return new WaitForSecondsRealtime(seconds);
	}

	public static WaitForSecondsRealtime WaitForSecondsRealtime(float seconds)
	{
		return new WaitForSecondsRealtime(seconds);
	}

	public static Carrier StartRoutineOnCarrier(IEnumerator routine, string carrierName = null)
	{
		// With no name given, the object is named "RoutineCarrier - " plus the routine's ToString.
		// The object stays in the scene until the caller destroys the returned Carrier.
		var newCarrier = new GameObject(carrierName ?? $"RoutineCarrier - {routine}").AddComponent<Carrier>();
		newCarrier.StartCoroutine(routine);

		return newCarrier;
	}

	public class Carrier : MonoBehaviour { }
}
