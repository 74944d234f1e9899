/*
 * Loads one or more tracks into TrackContainer objects, builds their pieces from resource prefabs,
 * links neighbouring track pieces, rebuilds and static-batches them, and caches revive points for
 * each start, checkpoint and finish. LoadAllASync must finish before InitializeEndlessModeRoutine
 * or InitializeTimeModeRoutine runs, and those must run before EndlessUpdate or TimeTrialUpdate is
 * called each frame. In DailyChallenge mode two active slots are reused and moved end to end in
 * the order given by EndlessIndexOrder. In DailyScoreChallenge mode every container is laid out in
 * sequence once. The editor calls (Delete, Clear, spawning, Save) act on tracks[0] and the global
 * Piece.Blocks list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using URUtils;

public class TrackManager : SingleSceneSingleton<TrackManager>
{
	[HideInInspector]
	public LevelEditorTableViewHandler LevelEditorTableViewHandler;

	private GameController GameController { get { return GameController.Instance; } }
	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

	private DailyChallengeController DailyChallengeController { get { return DailyChallengeController.Instance; } }

	/// <summary>
	/// Indexed by the selected world index minus one in SetTrackPieceInstanceSegmentSet; an index
	/// past the end falls back to entry 0.
	/// </summary>
	[SerializeField]
	private List<TrackSegmentSet> segmentSets;

	/// <summary>
	/// Length of the generated EndlessIndexOrder, and so the number of segments the endless offsets
	/// cover.
	/// </summary>
	[SerializeField]
	private int endlessPoolSize = 256;

	/// <summary>
	/// Number of distinct containers the generated endless order cycles through; it is clamped to
	/// the container count on first use.
	/// </summary>
	[SerializeField]
	private int endlessRepeatQueueSize = 3;

	[SerializeField]
	private float endlessStartingHeight = 50f;

	/// <summary>
	/// Replaced by LoadAllASync; entry i always pairs with trackContainers[i], and the editor
	/// methods work on entry 0 only.
	/// </summary>
	private List<TrackLoadData> tracks = new List<TrackLoadData>();
	[HideInInspector]
	public TrackContainer[] trackContainers;
	/// <summary>
	/// Static so InsertEndlessIndexOrder can be called without an instance; it tells the next
	/// InitializeEndlessModeRoutine to keep the supplied order instead of generating one.
	/// </summary>
	private static bool hasInsertedEndlessIndexOrder = false;

	/// <summary>
	/// Running height sums: entry k is the total heightDelta of the first k segments, so the array
	/// is one longer than EndlessIndexOrder.
	/// </summary>
	private float[] endlessOffsets;
	private TrackPiece endlessStartPiece;

	/// <summary>
	/// Revive data keyed by "containerIndex-pieceID"; the start line uses the empty string as its
	/// key.
	/// </summary>
	private Dictionary<string, Vector3> cachedCheckpointPositions = new Dictionary<string, Vector3>();
	private Dictionary<string, Quaternion> cachedCheckpointRotations = new Dictionary<string, Quaternion>();
	private List<CheckPoint> cachedCheckpoints = new List<CheckPoint>();
	/// <summary>
	/// Containers whose load has not finished; LoadAllTracksRoutine polls until this list is empty.
	/// </summary>
	private List<TrackContainer> loadingTrackContainers;

	/// <summary>
	/// Prefab per resource path; a null value marks a load that is still in progress, so later
	/// requests wait instead of loading again.
	/// </summary>
	private Dictionary<string, Piece> cachedPiecePrefabs = new Dictionary<string, Piece>();

	public static int[] EndlessIndexOrder { get; private set; }
	/// <summary>
	/// In endless mode two slots filled by segment index % 2; in time-trial mode one slot per
	/// container.
	/// </summary>
	private TrackContainer[] activeTrackContainers;

	[SerializeField] private float timeTrialStartingHeight = 100f;
	private TrackPiece timeTrialStartPiece;
	/// <summary>
	/// Same running-sum layout as endlessOffsets, built over timeTrialIndexOrder.
	/// </summary>
	private float[] timeTrialOffsets;
	public int[] timeTrialIndexOrder;
	// Use this for initialization
	protected override void Awake()
	{
		SetInstance(this);
	}

	/// <summary>
	/// Persistent pieces are never deleted; other pieces are removed from tracks[0]'s counters
	/// before the selection is destroyed.
	/// </summary>
	public void Delete()
	{
		if (Piece.Selected.Persistent)
			return;
		tracks[0].RemovePiece(Piece.Selected);
		Piece.DeleteSelected();
	}

	/// <summary>
	/// Removes and destroys every non-persistent block, updating tracks[0]'s counters, so only
	/// persistent blocks remain; then hides the manipulator.
	/// </summary>
	public void Clear()
	{
		// Clear the level
		for (int i = Piece.Blocks.Count - 1; i >= 0; i--)
		{
			// If it is a persisted block. We do not destroy it
			if (!Piece.Blocks[i].Persistent)
			{
				tracks[0].RemovePiece(Piece.Blocks[i]);
				Destroy(Piece.Blocks[i].gameObject);
			}
		}
		// Clear the selected object
		Manipulator.Instance.Hide();
	}

	/// <summary>
	/// Unlike Clear, destroys persistent blocks too and leaves the per-track counters untouched.
	/// </summary>
	public void ResetTrackManager()
	{
		// Clear the level
		for (int i = 0; i < Piece.Blocks.Count; i++)
		{
			Destroy(Piece.Blocks[i].gameObject);
		}

		Piece.Blocks.Clear();
	}

	public Coroutine LoadASync(TrackLoadData track)
	{
		List<TrackLoadData> singleTrackList = new List<TrackLoadData>() { track };

		return LoadAllASync(singleTrackList);
	}

	/// <summary>
	/// Returns the started coroutine, so a caller can yield on it until every track is built and
	/// positioned.
	/// </summary>
	public Coroutine LoadAllASync(List<TrackLoadData> tracks)
	{
		this.tracks = tracks;
		return StartCoroutine(LoadAllTracksRoutine());
	}

	/// <summary>
	/// Sums one source's count over all tracks; a track without that source adds zero. Example:
	/// counts 3 and 2 give 5.
	/// </summary>
	public int GetBuildingBlockUsedAmount(string source)
	{
		int total = 0;
		for (int i = 0; i < tracks.Count; i++)
		{
			int amount = 0;
			if (tracks[i].buildingBlockCounter.TryGetValue(source, out amount))
			{
				total += amount;
			}
		}
		return total;
	}

	public int GetTotalBlocksUsed()
	{
		int total = 0;
		for (int i = 0; i < tracks.Count; i++)
		{
			total += tracks[i].totalBlockCounter;
		}
		return total;
	}

	/// <summary>
	/// Creates every container first, spawns the mode's start piece (which also seeds the empty-key
	/// start revive point), then starts one load per track 0.1 s apart and waits until every load
	/// removes its container from the pending list.
	/// </summary>
	IEnumerator LoadAllTracksRoutine()
	{
		trackContainers = new TrackContainer[tracks.Count];
		// First set up containers and containers data
		for (int i = 0; i < tracks.Count; i++)
		{
			var go = new GameObject();
			trackContainers[i] = go.AddComponent<TrackContainer>();
		}
		loadingTrackContainers = new List<TrackContainer>(tracks.Count);

		// Move start pieces
		if (GameController.GameMode == GameMode.DailyChallenge)
		{
			// The returned start instance replaces the field that held the prefab, so later spawns
			// clone this instance.
			endlessStartPiece = SpawnEndlessStartPiece();
		}
		else if (GameController.GameMode == GameMode.DailyScoreChallenge)
		{
			timeTrialStartPiece = SpawnTimeTrialStartPiece();
		}

		for (int i = 0; i < tracks.Count; i++)
		{
			loadingTrackContainers.Add(trackContainers[i]);
			// Only the final track gets lastTrack = true, which keeps its Finish piece in
			// DailyScoreChallenge.
			StartCoroutine(LoadSingleTrackRoutine(tracks[i], trackContainers[i], (tracks.Count - 1) == i));
			yield return CoroutineUtil.WaitForSeconds(0.1f);
        }

		while (loadingTrackContainers.Count > 0)
			yield return null;

        // Cleared after every load ends, because concurrent spawns rely on the cache; the next
        // load fetches prefabs from resources again.
        cachedPiecePrefabs.Clear();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>
	/// Fetches the track data (falling back to the internal TEMPLATE track when none comes back),
	/// spawns all blocks, links, rebuilds, batches and positions them, caches checkpoints, and
	/// finally signals completion by leaving loadingTrackContainers.
	/// </summary>
	IEnumerator LoadSingleTrackRoutine(TrackLoadData currentTrack, TrackContainer currentContainer, bool lastTrack)
	{
		// Cleared so the polling loop below waits for the callback rather than reading data from
		// an earlier load.
		currentTrack.trackData = null;
		StartCoroutine(Track.LoadASyncRoutine(currentTrack.levelName, currentTrack.trackFileLocation, (trackData) => {

            currentTrack.trackData = trackData;
            // A null result means the named track could not be loaded, so the empty template is
            // used instead.
            if (currentTrack.trackData == null)
			{
				StartCoroutine(Track.LoadASyncRoutine("TEMPLATE", TrackFileLocation.InternalFolder, (trackData2) => {

                    currentTrack.trackData = trackData2;
                }));
            }
        }));

		while (currentTrack.trackData == null)
			yield return null;

		// TRACK CONTAINER
		Coroutine[] buildingRoutines = new Coroutine[currentTrack.trackData.Blocks.Count];
		// All block coroutines start at once so their resource loads overlap; the following loop
		// yields on each in turn, continuing only when all have ended.
		for (int buildingBlockIndex = 0; buildingBlockIndex < currentTrack.trackData.Blocks.Count; buildingBlockIndex++)
		{
			buildingRoutines[buildingBlockIndex] = StartCoroutine(SpawnBuildingBlockRoutine(currentTrack, currentTrack.trackData.Blocks[buildingBlockIndex], currentContainer, lastTrack));
		}
		for (int buildingBlockIndex = 0; buildingBlockIndex < buildingRoutines.Length; buildingBlockIndex++)
		{
			yield return buildingRoutines[buildingBlockIndex];
		}

		yield return null;

		// Neighbours are linked only after every block exists, since a neighbour may be spawned
		// later than the piece that references it.
		InitializeNeighbors(currentTrack.buildingBlocks);
		
		// Rebuild time budget per frame. Example: rebuilds of 0.02 s each give 0.06 s after the
		// third, which exceeds 0.05, so the routine yields one frame and restarts the count.
		float threshold = 0.05f;
		float waitTime = 0f;
		int rebuildCounter = 0;
		int nrOfBlocks = currentTrack.buildingBlocks.Count;

		for (int i = 0; i < nrOfBlocks; i++)
		{
			Piece piece = currentTrack.buildingBlocks[i];
			if (piece != null)
			{
				float timeBeforeRebuild = Time.realtimeSinceStartup;
				piece.Rebuild();
				float timeSpendRebuilding = Time.realtimeSinceStartup - timeBeforeRebuild;
				waitTime += timeSpendRebuilding;
				rebuildCounter++;
				if (waitTime > threshold)
				{
					if (GameController.debugMessagesActive)
						Debug.Log($"waitTime ({waitTime}s) over treshold ({threshold}s) after {rebuildCounter} pieces");
					waitTime = 0;
					rebuildCounter = 0;
					yield return null;
				}
			}
		}
		// Batching runs after rebuilding so the combined static meshes hold the rebuilt geometry.
		Batch(currentTrack.buildingBlocks, currentContainer.gameObject);

		currentContainer.RecalculateBounds();
		currentContainer.name = currentTrack.levelName;

		// In the editor the container and camera are raised by the editor bounds' centre height;
		// in play the container is lifted so its lowest bound sits at y = 0 (min.y of -12 moves it
		// up 12).
		if (SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor)
		{
			currentContainer.transform.Translate(Vector3.up * SingleSceneSingleton<LevelEditorBounds>.Instance.Bounds.center.y);
			SingleSceneSingleton<LevelEditorCamera>.Instance.transform.Translate(Vector3.up * SingleSceneSingleton<LevelEditorBounds>.Instance.Bounds.center.y);
		}
		else
		{
			currentContainer.transform.Translate(Vector3.up * -currentContainer.Bounds.min.y);
		}

		// Cached after positioning, because revive points are read from world transforms.
		CacheCheckPoints(currentTrack, currentContainer);

		loadingTrackContainers.Remove(currentContainer);
	}

	/// <summary>
	/// A missing neighbour ID, or one that is not a TrackPiece, leaves that neighbour slot null.
	/// </summary>
	void InitializeNeighbors(List<Piece> blocks)
	{
		for (int i = 0; i < blocks.Count; i++)
		{
			TrackPiece tp = blocks[i] as TrackPiece;
			if (tp != null)
			{
				// Hook up neighbors
				tp.Neighbors[0] = FindByID(blocks, tp.Data.Neighbors[0]) as TrackPiece;
				tp.Neighbors[1] = FindByID(blocks, tp.Data.Neighbors[1]) as TrackPiece;
			}
		}
	}

	/// <summary>
	/// Null entries are skipped, and only GameObjects marked static are combined under root.
	/// </summary>
	void Batch(List<Piece> blocks, GameObject root)
	{
		List<GameObject> par = new List<GameObject>();
		for (int size = blocks.Count, i = 0; i < size; i++)
		{
			if (blocks[i] == null)
				continue;
			GameObject child = blocks[i].gameObject;
			if (child.isStatic)
				par.Add(child.gameObject);
		}

		StaticBatchingUtility.Combine(par.ToArray(), root);
	}

	/// <summary>
	/// Linear scan returning the first piece whose data ID matches, or null.
	/// </summary>
	static Piece FindByID(List<Piece> blocks, string id)
	{
		for (int i = 0; i < blocks.Count; i++)
		{
			if (blocks[i] != null && blocks[i].Data.ID == id)
				return blocks[i];
		}
		return null;
	}

	public static void InsertEndlessIndexOrder(int[] newEndlessPoolOrder)
    {
		EndlessIndexOrder = newEndlessPoolOrder;
		hasInsertedEndlessIndexOrder = true;
    }

	public void ClearEndlessIndexOrder()
    {
		EndlessIndexOrder = null;
		hasInsertedEndlessIndexOrder = false;
    }

	/// <summary>
	/// Uses identity order 0..n-1, where n comes from the league, so n must not exceed the loaded
	/// container count. Container 0 goes above the start piece and each next container's start node
	/// is placed on the previous container's end node.
	/// </summary>
	public IEnumerator InitializeTimeModeRoutine()
	{
		int n = DailyChallengeModel.GetTrackSize( DailyChallengeController.Instance.league);
		activeTrackContainers = new TrackContainer[n];
		timeTrialIndexOrder = new int[n];
		for (int i = 0; i < n; i++)
		{
			timeTrialIndexOrder[i] = i;
		}
		hasInsertedEndlessIndexOrder = false;

		GameController.ResetRandomSeed();

		// Example: heightDelta 10 then 15 gives offsets 0, 10, 25.
		timeTrialOffsets = new float[n + 1];
		timeTrialOffsets[0] = 0;
		for (int i = 0; i < n; i++)
		{
			timeTrialOffsets[i + 1] = timeTrialOffsets[i] + trackContainers[timeTrialIndexOrder[i]].heightDelta;
		}

		// Deactivates every container but the first, one per frame; the layout loop below
		// reactivates the others.
		for (int i = 0; i < tracks.Count; i++)
		{
			trackContainers[i].gameObject.SetActive(i < 1);
			yield return null;
		}

		//calculate diff point between start piece "Start" node and trackcontainer 0 "Start" node then apply position above start piece
		trackContainers[0].transform.position = timeTrialStartPiece.Nodes[1] - trackContainers[0].Nodes[0] + new Vector3(0f, timeTrialStartingHeight, 0f);

		// Index must be set before caching, since revive keys and IDs are built from it.
		activeTrackContainers[0] = trackContainers[0];
		trackContainers[0].Index = 0;

		CacheCheckPoints(tracks[0], trackContainers[0]);

		//for all other containers, we do not apply any offset to y but place next tracks at the end of each previous ones
		for (int i = 1; i < trackContainers.Length; i++)
		{
			// Position track correctly
			TrackContainer previous = trackContainers[i - 1];
			TrackContainer current = trackContainers[i];

			current.Index = i;
			activeTrackContainers[i] = current;
			activeTrackContainers[i].gameObject.SetActive(true);

			// The previous end node is converted to world space, but current.Nodes[0] is
			// subtracted as a raw offset, so the join is exact only while the container is
			// unrotated and unscaled.
			Vector3 end = previous.transform.localToWorldMatrix.MultiplyPoint3x4(previous.Nodes[1]);

			current.transform.position = end - current.Nodes[0];

			CacheCheckPoints(tracks[i], current);
		}
	}

	/// <summary>
	/// Without an inserted order, the first R entries are 0..R-1 and the rest repeat that cycle
	/// through the queue. Example: R = 3 and pool 8 give 0,1,2,0,1,2,0,1. Only container 0 is
	/// activated; EndlessUpdate fills the second slot later.
	/// </summary>
	public IEnumerator InitializeEndlessModeRoutine()
	{
		activeTrackContainers = new TrackContainer[2];
		if (!hasInsertedEndlessIndexOrder)
		{
			EndlessIndexOrder = new int[endlessPoolSize];
			// Start pieces
			if (endlessRepeatQueueSize > trackContainers.Length)
				endlessRepeatQueueSize = trackContainers.Length;

			List<int> theNumbersThatWeDontChange = new List<int>();
			// Fill up with numbers from 0 to endlessRepeatQueueSize;
			for (int i = 0; i < endlessRepeatQueueSize; i++)
			{
				EndlessIndexOrder[i] = i;
				theNumbersThatWeDontChange.Add(i);
			}
			var randomQueue = new Queue<int>(theNumbersThatWeDontChange);
			for (int i = endlessRepeatQueueSize; i < endlessPoolSize; i++)
			{
				EndlessIndexOrder[i] = randomQueue.Dequeue();
				randomQueue.Enqueue(EndlessIndexOrder[i]);
			}
		}
		// Reset so the next initialisation generates a new order unless one is inserted again.
		hasInsertedEndlessIndexOrder = false;

		GameController.ResetRandomSeed();

		endlessOffsets = new float[EndlessIndexOrder.Length + 1];
		endlessOffsets[0] = 0;
		for (int i = 0; i < EndlessIndexOrder.Length; i++)
		{
			// Every order entry must index an existing container; generated entries are always
			// below endlessRepeatQueueSize, which is at most the container count.
			endlessOffsets[i + 1] = endlessOffsets[i] + trackContainers[EndlessIndexOrder[i]].heightDelta;
		}

		for (int i = 0; i < tracks.Count; i++)
		{
			trackContainers[i].gameObject.SetActive(i < 1);
			yield return null;
		}

		// Position start piece correctly above the start track
		trackContainers[0].transform.position = endlessStartPiece.Nodes[1] - trackContainers[0].Nodes[0] + new Vector3(0f, endlessStartingHeight, 0f);
		trackContainers[0].Index = 0;
		// IsHalfWay false makes the first crossing reported by CheckHalfWay look backward, to
		// index -1, which EndlessUpdate skips.
		trackContainers[0].IsHalfWay = false;
		activeTrackContainers[0] = trackContainers[0];
	}

	/// <summary>
	/// For each active container reporting a delta in [0, 1), sets the background camera height
	/// between that segment's running sums. Example: offsets 10 and 25 with delta 0.4 give 16.
	/// </summary>
	public void TimeTrialUpdate(Vector3 worldPos)
	{
		for (int i = 0; i < this.activeTrackContainers.Length; i++)
		{
			TrackContainer cont = this.activeTrackContainers[i];
			float delta;
			if (cont.CheckHalfWay(worldPos, out delta))
			{
				if (delta >= 0f)
				{
					if (delta < 1f)
					{
						float offset = Mathf.Lerp(this.timeTrialOffsets[cont.Index], this.timeTrialOffsets[cont.Index + 1], delta);
						SingleSceneSingleton<BackgroundCamera>.Instance.Offset = Vector3.up * offset;
					}
				}
			}
		}
	}

	/// <summary>
	/// When a container reports a half-way crossing, the neighbouring segment (forward when
	/// IsHalfWay, else backward) is placed into slot index % 2, reset, and joined to the
	/// container's matching node, with the opposite IsHalfWay flag. Example: Index 4 with IsHalfWay
	/// true gives segment 5 in slot 1, whose Nodes[0] is placed on container 4's world Nodes[1].
	/// </summary>
	public void EndlessUpdate(Vector3 worldPos)
	{
		if (this.activeTrackContainers == null)
			return;
		for (int i = 0; i < this.activeTrackContainers.Length; i++)
		{
			TrackContainer cont = this.activeTrackContainers[i];
			if (cont != null)
			{
				float delta;
				if (cont.CheckHalfWay(worldPos, out delta))
				{
					int index = cont.Index + (cont.IsHalfWay ? 1 : -1);
					// Stepping back from segment 0 has nothing to show.
					if (index < 0)
						continue;
					int modIndex = index % 2;
					// The modulo lets the segment index grow past the pool while the piece choice
					// wraps around the order.
					int pieceIndex = EndlessIndexOrder[index % EndlessIndexOrder.Length];
					int next = cont.IsHalfWay ? 1 : 0;
					int previous = cont.IsHalfWay ? 0 : 1;
					// Set new piece
					if (activeTrackContainers[modIndex] != trackContainers[pieceIndex])
					{
						if (activeTrackContainers[modIndex])
							activeTrackContainers[modIndex].gameObject.SetActive(false);
						activeTrackContainers[modIndex] = trackContainers[pieceIndex];
						activeTrackContainers[modIndex].gameObject.SetActive(true);
					}
					// Reset old track
					ResetTrack(tracks[pieceIndex]);


					// Position track correctly
					Vector3 end = cont.transform.localToWorldMatrix.MultiplyPoint3x4(cont.Nodes[next]);
					activeTrackContainers[modIndex].transform.position = end - activeTrackContainers[modIndex].Nodes[previous];
					activeTrackContainers[modIndex].Index = index;
					activeTrackContainers[modIndex].IsHalfWay = !cont.IsHalfWay;
				}

				if (delta >= 0 && delta < 1)
				{
					float d = Mathf.Lerp(endlessOffsets[cont.Index], endlessOffsets[cont.Index + 1], delta);
					SingleSceneSingleton<BackgroundCamera>.Instance.Offset = Vector3.up * d;
				}
			}
		}
	}

	/// <summary>
	/// In the daily modes, once activeTrackContainers exists, only active containers count;
	/// otherwise every loaded container's bounds are tested.
	/// </summary>
	public bool CheckPlayerInsideBounds(Vector3 worldPos)
	{
		if (this.GameController.GameMode == GameMode.DailyChallenge || this.GameController.GameMode == GameMode.DailyScoreChallenge)
		{
			if (activeTrackContainers != null)
			{
				for (int i = 0; i < activeTrackContainers.Length; i++)
				{
					TrackContainer currentContainer = activeTrackContainers[i];
					if (currentContainer == null)
						continue;
					Bounds b = currentContainer.Bounds;
					if (b.Contains(worldPos))
						return true;
				}
				return false;
			}
		}
		for (int i = 0; i < trackContainers.Length; i++)
		{
			TrackContainer currentContainer = trackContainers[i];
			if (currentContainer == null)
				continue;
			if (currentContainer.Bounds.Contains(worldPos))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Each track's block list is rebuilt from the global Piece.Blocks list, a track loaded from
	/// TEMPLATE gets a new local name, and the selected world index is stored before writing the
	/// file.
	/// </summary>
	public void Save()
	{
		for (int i = 0; i < tracks.Count; i++)
		{
			// The length check sits inside the loop, so with no tracks nothing is checked or
			// saved.
			if (tracks.Count != trackContainers.Length)
				throw new Exception("tracks and trackContainers not of the same length. amount of tracks: " + tracks.Count + ", amount of trackContainers: " + trackContainers.Length);

			TrackLoadData loadData = tracks[i];
			TrackContainer container = trackContainers[i];

			loadData.trackData.Blocks.Clear();
			for (int j = 0; j < Piece.Blocks.Count; j++)
			{
				loadData.trackData.Blocks.Add(Piece.Blocks[j].Data);
			}
			if (loadData.levelName == "TEMPLATE")
			{
				loadData.levelName = GetNewLocalTrackName();
			}
			loadData.trackData.WorldIndex = (int)GameController.PlayerData.SelectedWorldIndex;
			loadData.trackData.SaveAs(loadData.levelName);
		}
	}

	/// <summary>
	/// Returns "local_" plus one more than the highest numeric suffix found. Example: local_2,
	/// local_10 and other names give local_11; no numbered names give local_0.
	/// </summary>
	private string GetNewLocalTrackName()
    {
		var localTrackNames = Track.GetAllLocalTrackNames();
		localTrackNames.Sort();

		if(localTrackNames.Count == 0)
        {
			localTrackNames.Add($"local_0");
		}

		var lastIndex = -1;
		foreach (var localTrackName in localTrackNames)
		{
			int localIndex;
			if (localTrackName.StartsWith("local_") && int.TryParse(localTrackName.Substring("local_".Length), out localIndex) && localIndex > lastIndex)
				lastIndex = localIndex;
		}
		if (lastIndex == -1)
			return $"local_0";

		int lastIndexPlusOne = lastIndex + 1;
		return $"local_{lastIndexPlusOne}";
	}

	/// <summary>
	/// The first request for a path inserts a null placeholder and loads the prefab (trying the Old
	/// folder, then falling back to an empty piece); other requests for that path poll the cache
	/// until the prefab arrives.
	/// </summary>
	public IEnumerator SpawnBuildingBlockRoutine(TrackLoadData track, PieceData bb, TrackContainer container = null, bool lastBlock = false)
	{
		string pieceLocation = "Track Data/Pieces/" + bb.Source;

		Piece loadedPiece = null;
		if (!cachedPiecePrefabs.ContainsKey(pieceLocation))
		{
			cachedPiecePrefabs.Add(pieceLocation, null);

			if (!string.IsNullOrEmpty(bb.Source))
			{
				ResourceRequest request = URResources.LoadAsync<Piece>(ResourceType.IP_SPECIFIC, "Track Data/Pieces/" + bb.Source);
				while (!request.isDone)
					yield return null;

				loadedPiece = request.asset as Piece;
				if (loadedPiece == null)
				{
					if (GameController.debugMessagesActive)
						Debug.LogError("TrackPiece \"" + bb.Source + "\" not found. Looking in old folder");

					request = URResources.LoadAsync<Piece>(ResourceType.IP_SPECIFIC, "Track Data/Pieces/Old/" + bb.Source);
					while (!request.isDone)
						yield return null;

					loadedPiece = request.asset as Piece;
					if (loadedPiece == null)
					{
						// Let player know that the track data seems corrupt
						Debug.LogError("TrackPiece \"" + bb.Source + "\" not found in old folder.");

						loadedPiece = CreateEmptyPiece();
					}
				}
			}
			else
			{
				loadedPiece = CreateEmptyPiece();
			}

			cachedPiecePrefabs[pieceLocation] = loadedPiece;
		}

		// Only a request that found the path already cached enters this loop; the loading request
		// already holds its prefab.
		while (loadedPiece == null)
		{
			cachedPiecePrefabs.TryGetValue(pieceLocation, out loadedPiece);
			yield return null;
		}

		// Compared with the prefab names Start, Finish and Diamond to choose special handling.
		var locationStr = loadedPiece.name;
		if (loadedPiece.gameObject.name == "UnknownPiece")
		{
			// The placeholder itself is recorded in place of an instance, so the block keeps a
			// slot without spawning anything.
			track.buildingBlocks.Add(loadedPiece);
			yield break;
		}
		// Change start and finish
		if (GameController.GameMode == GameMode.DailyChallenge)
		{
			// Start
			if (locationStr == "Start")
			{
				// The Start piece is not spawned; its exit node is stored as the container entry.
				// Example: block at (10,0,0) with prefab Nodes[1] of (4,1,0) gives (14,1,0).
				container.Nodes[0] = bb.Position + ((loadedPiece as TrackPiece).Nodes[1]);
				yield break;
			}
			// Finish
			if (locationStr == "Finish")
			{
				container.Nodes[1] = bb.Position + ((loadedPiece as TrackPiece).Nodes[0]);
				yield break;
			}
		}
		else if (GameController.GameMode == GameMode.DailyScoreChallenge)
		{
			// Start
			if (locationStr == "Start")
			{
				container.Nodes[0] = bb.Position + ((loadedPiece as TrackPiece).Nodes[1]);
				yield break;
			}
			// Finish
			if (locationStr == "Finish" && !lastBlock)
			{
				container.Nodes[1] = bb.Position + ((loadedPiece as TrackPiece).Nodes[0]);
				yield break;
			}
		}
		if (SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor)
		{
			if (locationStr == "Start")
			{
				SingleSceneSingleton<LevelEditorCamera>.Instance.transform.position = bb.Position + Vector3.right * 20;
			}
		}

		// The block's position and rotation are passed as world values while the container is the
		// parent.
		Piece pieceInstance = Instantiate(loadedPiece, bb.Position, bb.Rotation, container.transform);
		pieceInstance.trackContainer = container;

		pieceInstance.transform.localScale = bb.Scale;
		pieceInstance.Data = bb;

		pieceInstance.name = bb.Source;

		TrackPiece tpInstance = pieceInstance as TrackPiece;
		if (tpInstance)
		{
			SetTrackPieceInstanceSegmentSet(ref tpInstance);
		}
		track.AddPiece(pieceInstance);

		// Diamonds are spawned and counted but hidden in both daily modes.
		if (GameController.GameMode == GameMode.DailyChallenge && locationStr == "Diamond")
		{
			pieceInstance.gameObject.SetActive(false);
		}
		else if (GameController.GameMode == GameMode.DailyScoreChallenge && locationStr == "Diamond")
		{
			pieceInstance.gameObject.SetActive(false);
		}

		yield break;
	}

	/// <summary>
	/// A selected world of 0 is written back as 1; the set index is world minus one, reset to 0
	/// when past the list. Example: world 3 with two sets gives index 2, then 0.
	/// </summary>
	private void SetTrackPieceInstanceSegmentSet(ref TrackPiece tpInstance)
	{
		if ((int)GameController.PlayerData.SelectedWorldIndex == 0)
			GameController.PlayerData.SelectedWorldIndex = 1;

		// index is 0 indexed, correct it here
		tpInstance.WorldIndex = (int)GameController.PlayerData.SelectedWorldIndex - 1;
		if (tpInstance.WorldIndex >= segmentSets.Count)
			tpInstance.WorldIndex = 0;

		if (segmentSets.Count > 0)
			tpInstance.SegmentSet = segmentSets[tpInstance.WorldIndex];
	}
	/// <summary>
	/// The "UnknownPiece" name is the marker SpawnBuildingBlockRoutine uses to skip instantiating
	/// the block.
	/// </summary>
	private Piece CreateEmptyPiece()
	{
		var newEmptyPieceGameObject = new GameObject();
		newEmptyPieceGameObject.name = "UnknownPiece";
		newEmptyPieceGameObject.AddComponent<Piece>();

		return newEmptyPieceGameObject.GetComponent<Piece>();
	}

	/// <summary>
	/// Outside the daily modes the caches are cleared first, so only this track's points remain; in
	/// the daily modes points from every container build up.
	/// </summary>
	private void CacheCheckPoints(TrackLoadData track, TrackContainer container)
	{
		if (GameController.GameMode != GameMode.DailyScoreChallenge &&
			GameController.GameMode != GameMode.DailyChallenge)
		{
			cachedCheckpoints.Clear();
			cachedCheckpointPositions.Clear();
            cachedCheckpointRotations.Clear();
        }
        for (int i = 0; i < track.buildingBlocks.Count; i++)
		{
			if (track.buildingBlocks[i] == null)
				continue;

			var data = track.buildingBlocks[i].Data;
			// Example: container Index 2 and piece ID "abc" give the key "2-abc".
			string revivePointIdentifier = string.Format("{0}-{1}", container.Index, data.ID);
			Vector3 Position = data.Position;
			Quaternion Rotation = data.Rotation;
			if (data.IsStart)
			{
				revivePointIdentifier = string.Empty;
				// Position correction
				var startLine = track.buildingBlocks[i].GetComponentInChildren<StartLine>();
				if (startLine != null)
				{
					Position = startLine.transform.position;
					cachedCheckpointPositions[revivePointIdentifier] = Position;
					Rotation = startLine.transform.rotation;
					cachedCheckpointRotations[revivePointIdentifier] = Rotation;
					startLine.Id = string.Format("{0}-{1}", startLine.owner.trackContainer.Index.ToString(), startLine.owner.Data.ID);
					cachedCheckpoints.Add(startLine);
				}
				else
				{
					Debug.LogError("Startline object does not have a startline script!");
				}
			}
			else if (data.IsCheckpoint)
			{
				var checkpoint = track.buildingBlocks[i].GetComponentInChildren<CheckPoint>(true);
				if (checkpoint != null)
				{
					Position = checkpoint.transform.position;
					cachedCheckpointPositions[revivePointIdentifier] = Position;
					Rotation = checkpoint.transform.rotation;
					cachedCheckpointRotations[revivePointIdentifier] = Rotation;
					checkpoint.Id = string.Format("{0}-{1}", checkpoint.owner.trackContainer.Index.ToString(), checkpoint.owner.Data.ID);
					cachedCheckpoints.Add(checkpoint);
				}
				else
				{
					Debug.LogError("Checkpoint object does not have a checkpoint script!");
				}
			}
			else if (data.IsFinish)
			{
				var finish = track.buildingBlocks[i].GetComponentInChildren<FinishLine>(true);
				if (finish != null)
				{
					// The revive point for a finish is 3 units along world -x from the finish
					// line.
					float distanceFromFinish = 3f;
					var offsetLeft = Vector3.left * distanceFromFinish;
					var offsetPosition = finish.transform.position + offsetLeft;
					Position = offsetPosition;
					cachedCheckpointPositions[revivePointIdentifier] = Position;
					Rotation = finish.transform.rotation;
					cachedCheckpointRotations[revivePointIdentifier] = Rotation;
					finish.Id = string.Format("{0}-{1}", finish.owner.trackContainer.Index.ToString(), finish.owner.Data.ID);
					cachedCheckpoints.Add(finish);
				}
				else
				{
					Debug.LogError("Finish object does not have a FinishLine script!");
				}
			}
		}

		// Renumbering is skipped when the orders are already set, meaning they are neither all 0
		// nor all -1. Otherwise orders are reassigned 0, 1, 2... from left to right by world x.
		if (cachedCheckpoints.Exists(x => x.owner.Data.CheckPointOrder != 0) && cachedCheckpoints.Exists(x => x.owner.Data.CheckPointOrder != -1))
			return;
		// Orders are assigned 0, 1, 2... after sorting by world x and written into the piece data,
		// so Save stores them. Example: x values 5, -3, 12 get orders 1, 0, 2.
		cachedCheckpoints.Sort((x,y) =>
		{
			var xPos = x.transform.position;
			return xPos.x.CompareTo(y.transform.position.x);
		});

		for (int i = 0; i < cachedCheckpoints.Count; i++)
		{
			cachedCheckpoints[i].owner.Data.CheckPointOrder = i;
		}
	}

	/// <summary>
	/// Clones the start piece at the time-trial height with default rotation and scale, applies the
	/// world segment set, and records its start line as the empty-key revive point.
	/// </summary>
	private TrackPiece SpawnTimeTrialStartPiece()
	{
		// Store permanent prefab
		if (timeTrialStartPiece == null)
		{
			timeTrialStartPiece = URResources.Load<TrackPiece>(ResourceType.IP_SPECIFIC, "Track Data/Pieces/Start");
		}

		var newtimeTrialStartPiece = Instantiate(timeTrialStartPiece);
		newtimeTrialStartPiece.transform.localPosition = new Vector3(0f, timeTrialStartingHeight, 0f);
		newtimeTrialStartPiece.transform.localRotation = Quaternion.identity;
		newtimeTrialStartPiece.transform.localScale = Vector3.one;
		newtimeTrialStartPiece.Data = timeTrialStartPiece.Data;

		newtimeTrialStartPiece.name = "Start";

		TrackPiece newtimeTrialStartTrackPiece = newtimeTrialStartPiece;
		if (newtimeTrialStartTrackPiece)
		{
			SetTrackPieceInstanceSegmentSet(ref newtimeTrialStartTrackPiece);
		}

		// Position correction
		Vector3 startPosition = newtimeTrialStartPiece.transform.localPosition;
		Quaternion startRotation = newtimeTrialStartPiece.transform.localRotation;
		var startLine = newtimeTrialStartPiece.GetComponentInChildren<StartLine>();
		if (startLine != null)
		{
			startPosition = startLine.transform.position;
			startRotation = startLine.transform.rotation;
		}

		// Existing entries are kept, so a start point already cached is not overwritten.
		if (!cachedCheckpointPositions.ContainsKey(string.Empty))
			cachedCheckpointPositions.Add(string.Empty, startPosition);
		if (!cachedCheckpointRotations.ContainsKey(string.Empty))
			cachedCheckpointRotations.Add(string.Empty, startRotation);

		newtimeTrialStartPiece.Rebuild();

		return newtimeTrialStartPiece;

	}

	/// <summary>
	/// Same steps as SpawnTimeTrialStartPiece, using the endless height and name.
	/// </summary>
	private TrackPiece SpawnEndlessStartPiece()
	{
		// Store permanent prefab
		if (endlessStartPiece == null)
		{
			endlessStartPiece = URResources.Load<TrackPiece>(ResourceType.IP_SPECIFIC, "Track Data/Pieces/Start");
		}

		var newEndlessStartPiece = Instantiate(endlessStartPiece);
		newEndlessStartPiece.transform.localPosition = new Vector3(0f, endlessStartingHeight, 0f);
		newEndlessStartPiece.transform.localRotation = Quaternion.identity;
		newEndlessStartPiece.transform.localScale = Vector3.one;
		newEndlessStartPiece.Data = endlessStartPiece.Data;

		newEndlessStartPiece.name = "Start (Endless)";

		TrackPiece newEndlessStartTrackPiece = newEndlessStartPiece;
		if (newEndlessStartTrackPiece)
		{
			SetTrackPieceInstanceSegmentSet(ref newEndlessStartTrackPiece);
		}

		// Position correction
		Vector3 Position = newEndlessStartPiece.transform.localPosition;
		Quaternion Rotation = newEndlessStartPiece.transform.localRotation;
		var startLine = newEndlessStartPiece.GetComponentInChildren<StartLine>();
		if (startLine != null)
		{
			Position = startLine.transform.position;
			Rotation = startLine.transform.rotation;
		}

		if (!cachedCheckpointPositions.ContainsKey(string.Empty))
			cachedCheckpointPositions.Add(string.Empty, Position);
		if (!cachedCheckpointRotations.ContainsKey(string.Empty))
			cachedCheckpointRotations.Add(string.Empty, Rotation);

		newEndlessStartPiece.Rebuild();

		return newEndlessStartPiece;
	}

	/// <summary>
	/// Calls ResetComponent on every non-null resettable component of every non-null block.
	/// </summary>
	private void ResetTrack(TrackLoadData track)
	{
		for (int i = 0; i < track.buildingBlocks.Count; i++)
		{
			if (track.buildingBlocks[i] == null)
				continue;

			var resettableComponents = track.buildingBlocks[i].ResettableComponents;
			for (int j = 0; j < resettableComponents.Count; j++)
			{
				if (resettableComponents[j] != null)
					resettableComponents[j].ResetComponent();
			}
		}
	}

	/// <summary>
	/// Returns null, so a caller yielding on it resumes on the next frame.
	/// </summary>
	public Coroutine ResetTracks()
	{
		for (int j = 0; j < tracks.Count; j++)
		{
			TrackLoadData track = tracks[j];
			ResetTrack(track);
		}
		return null;
	}

	/// <summary>
	/// Loads the prefab synchronously, applies the data as local transform values under parent, and
	/// rebuilds at once; returns null when the source is missing.
	/// </summary>
	public Piece SpawnBuildingBlockEditor(PieceData bb, Transform parent = null)
	{
		var loadedPiece = URResources.Load<Piece>(ResourceType.IP_SPECIFIC, "Track Data/Pieces/" + bb.Source);
		if (!loadedPiece)
		{
			Debug.LogError("TrackPiece \"" + bb.Source + "\" not found.");
			return null;
		}

		Piece pieceInstance = Instantiate(loadedPiece, parent);
		pieceInstance.transform.localScale = bb.Scale;
		pieceInstance.transform.localPosition = bb.Position;
		pieceInstance.transform.localRotation = bb.Rotation;
		pieceInstance.Data = bb;
		pieceInstance.name = bb.Source;

		pieceInstance.trackContainer = trackContainers[0];

		TrackPiece tpInstance = pieceInstance as TrackPiece;
		if (tpInstance)
		{
			SetTrackPieceInstanceSegmentSet(ref tpInstance);
		}

		tracks[0].AddPiece(pieceInstance);

		pieceInstance.Rebuild();
		return pieceInstance;
	}

	public void SpawnPieceAt(Piece piece, Vector3 pos, bool select = true)
	{
		Transform parent = trackContainers[0].transform;
		// Converting to container 0's local space and subtracting the pivot puts the piece's pivot
		// exactly at pos.
		Vector3 localPosition = parent.worldToLocalMatrix.MultiplyPoint3x4(pos);
		PieceData data = new PieceData(piece.name, localPosition - piece.LocalPivotPosition, Quaternion.identity,
			Vector3.one, -1);

		Piece instance = SpawnBuildingBlockEditor(data, trackContainers[0].transform);
		if (select)
		{
			Piece.Selected = instance;
		}
		else
		{
			Piece.Selected = null;
		}
	}

	/// <summary>
	/// In the daily modes a null identifier becomes the start key. An unknown key falls back to the
	/// first start piece found (its start line if present), then to the origin.
	/// </summary>
	public Vector3 GetStartingPosition(string currentCheckpointIdentifier)
	{
		// refresh list so that start marker is updated.
		if (SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				CacheCheckPoints(tracks[i], trackContainers[i]);
			}
		}

		if (GameController.GameMode == GameMode.DailyChallenge)
		{
			if (currentCheckpointIdentifier == null)
				currentCheckpointIdentifier = string.Empty;
			
		}
		if (GameController.GameMode == GameMode.DailyScoreChallenge)
		{
			if (currentCheckpointIdentifier == null)
				currentCheckpointIdentifier = string.Empty;
		}

		if (currentCheckpointIdentifier != null)
		{
			if (cachedCheckpointPositions.ContainsKey(currentCheckpointIdentifier))
			{
				return cachedCheckpointPositions[currentCheckpointIdentifier];
			}
		}
		
		for (int i = 0; i < tracks.Count; i++)
		{
			TrackLoadData track = tracks[i];
			for (int j = 0; j < track.buildingBlocks.Count; j++)
			{
				Piece bb = track.buildingBlocks[j];
				if (bb == null)
					continue;
				if (bb.Data.IsStart)
				{
					var startLine = bb.GetComponentInChildren<StartLine>();
					if (startLine != null)
						return startLine.transform.position;

					return bb.Data.Position;
				}
			}
		}

		return Vector3.zero;
	}

	// Starting rotation for CheckpointData
	public Quaternion GetStartingRotation(string currentCheckpointIdentifier)
	{

		// A null identifier is not mapped to the start key here, so in the daily modes a null or
		// unknown key yields identity.
		if (currentCheckpointIdentifier != null)
		{
			if (cachedCheckpointRotations.ContainsKey(currentCheckpointIdentifier))
			{
				return cachedCheckpointRotations[currentCheckpointIdentifier];
			}
		}

		if (GameController.GameMode == GameMode.DailyChallenge)
		{
			return Quaternion.identity;
		}
		if (GameController.GameMode == GameMode.DailyScoreChallenge)
		{
			return Quaternion.identity;
		}

		for (int i = 0; i < tracks.Count; i++)
		{
			TrackLoadData track = tracks[i];
			for (int j = 0; j < track.buildingBlocks.Count; j++)
			{
				Piece bb = track.buildingBlocks[j];
				if (bb == null)
					continue;
				if (bb.Data.IsStart)
				{
					var startLine = bb.GetComponentInChildren<StartLine>();
					if (startLine != null)
						return startLine.transform.rotation;

					return bb.Data.Rotation;
				}
			}
		}

		return Quaternion.identity;
	}

	/// <summary>
	/// Finds the current checkpoint's order and returns the ID of the checkpoint with the next
	/// order; null starts at order 1. If no checkpoint has that order the current identifier is
	/// returned unchanged.
	/// </summary>
	public string GetNextCheckPointIdentifier(string currentCheckpointIdentifier)
	{
		string nextCheckPointIdentifier = currentCheckpointIdentifier;
		int nextCheckpointOrder = -1;
		if (currentCheckpointIdentifier == null)
		{
			nextCheckpointOrder = 1;
		}
		else
		{
			foreach (CheckPoint checkPoint in cachedCheckpoints)
			{
				if (checkPoint.Id == currentCheckpointIdentifier)
				{
					var checkPointOrder = checkPoint.owner.Data.CheckPointOrder;
					nextCheckpointOrder = checkPointOrder + 1;
				}
			}
		}
		if (cachedCheckpoints.Exists(x => x.owner.Data.CheckPointOrder == nextCheckpointOrder))
		{
			var nextCheckpoint = cachedCheckpoints.Find(x => x.owner.Data.CheckPointOrder == nextCheckpointOrder);
			nextCheckPointIdentifier = nextCheckpoint.Id;
		}

		return nextCheckPointIdentifier;
	}

	/// <summary>
	/// Reads the stored JSON from disk, not the in-memory data; an index past the end returns null.
	/// </summary>
	public string GetSavedTrackData(int trackIndex)
	{
		if (trackIndex >= tracks.Count)
			return null;
		TrackLoadData track = tracks[trackIndex];
		return Track.LoadJson(track.levelName, track.trackFileLocation);
	}

	/// <summary>
	/// The name the track is saved under; Save gives a track loaded from the template a new one.
	/// </summary>
	public string GetTrackName(int trackIndex)
	{
		if (trackIndex >= tracks.Count)
			return null;
		return tracks[trackIndex].levelName;
	}

	/// <summary>
	/// Renames the file only; the in-memory levelName is left as it was.
	/// </summary>
	public bool RenameTrackFile(int trackIndex, string fileName)
	{
		if (trackIndex >= tracks.Count)
			return false;
		TrackLoadData track = tracks[trackIndex];
		return Track.RenameFile(track.levelName, fileName);
	}
}
