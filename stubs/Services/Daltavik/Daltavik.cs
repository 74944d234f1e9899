// Stand-in for the publisher's SDK component (SelriNex.Unity.Daltavik): it is started once and keeps that state; nothing is sent anywhere.
using UnityEngine;

namespace SelriNex.Unity
{
	/// <summary>
	/// The SDK's scene component. Its parts (ads, events, wallet) are the static classes beside it.
	/// </summary>
	public class Daltavik : MonoBehaviour
	{
		/// <summary>
		/// Whether Initialize has run on any instance.
		/// </summary>
		public static bool IsInitialized { get; private set; }

		/// <summary>
		/// Starts the SDK. A second call only logs that it has already started.
		/// </summary>
		public void Initialize()
		{
			if (IsInitialized)
			{
				Debug.Log("[Daltavik] Initialize: already initialized");
				return;
			}
			IsInitialized = true;
			Debug.Log("[Daltavik] Initialized (local SDK: no network, events kept in memory)");
		}
	}
}
