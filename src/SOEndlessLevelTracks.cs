using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "Endless_Level_", menuName = "Uphill Rush/Endless Level")]
public class SOEndlessLevelTracks : ScriptableObject
{
	[System.Serializable]
	public class EndlessLevelTrackPool
	{
		public string visualName = "Pool1";
		public string[] tracks;
	}

	public EndlessLevelTrackPool[] pools;

	/// <summary>
	/// Picks up to tracksToReturn distinct track names, with an equal share from each pool in pool order.
	/// For example, 10 tracks over 3 pools takes 3, 3 and 4. Pools must not be empty.
	/// </summary>
	public string[] GetPoolsTracksInRandomOrder(int tracksToReturn)
	{
		List<string> outputVictory = new List<string>(tracksToReturn);

		int poolsCount = pools.Length;
		int baseTracksCountPerPool = tracksToReturn / poolsCount;
		int restCount = tracksToReturn % poolsCount; // these count will be returned by last pool

		for (int poolI = 0; poolI < poolsCount; poolI++)
		{
			var pool = pools[poolI];
			int wantedToGetFromPoolCount = 0;
			int allowedFromPoolCount = baseTracksCountPerPool;

			if (poolI == poolsCount - 1) // if this is last pool, we should get more tracks
				allowedFromPoolCount += restCount;

			// a pool cannot give more new names than it holds
			List<string> newInPool = new List<string>();
			foreach (string poolTrack in pool.tracks)
				if (!outputVictory.Contains(poolTrack) && !newInPool.Contains(poolTrack))
					newInPool.Add(poolTrack);
			allowedFromPoolCount = Mathf.Min(allowedFromPoolCount, newInPool.Count);

			// if we didn't get wanted count of tracks from pool, continue trying
			while (wantedToGetFromPoolCount < allowedFromPoolCount)
			{
				// try to get a random track
				int randomInPoolI = Random.Range(0, pool.tracks.Length);
				string track = pool.tracks[randomInPoolI];
				// Distinctness is checked across all pools, so a name listed in two pools is taken
				// only once.
				if (!outputVictory.Contains(track))
				{
					// if it's not yet in output victory list, add it
					outputVictory.Add(track);

					wantedToGetFromPoolCount++;
				}
			}
		}

		// Tracks are grouped by pool in pool order. Order is random only within each pool.
		return outputVictory.ToArray();
	}

	[ContextMenu("Test random pools tracks code")]
	void TestGetPoolsTracksInRandomOrder()
	{
		var tracks = GetPoolsTracksInRandomOrder(10);

		for (int i = 0; i < tracks.Length; i++)
		{
			Debug.Log($"{i} track: {tracks[i]}");
		}
	}
}
