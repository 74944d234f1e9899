/*
 * Runs the level-selection world map. It gathers level nodes from up to three world containers,
 * numbers them from 1 in list order, and links the last node of one world to the first node of the
 * next. It keeps each node's lock and star visuals in step with player data, and Init has to run
 * before nodes carry their numbers. Start waits for player data and a non-empty node list, then
 * selects the saved level. Selecting a node moves the shared SelectedNode, the world camera and
 * the avatar, then reports to the level selection view. Arrow keys step between neighbours, and
 * drags pan the camera, which keeps gliding after release with decaying speed.
 */
using System.Collections;
using System.Collections.Generic;
using ExtensionMethods;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class WorldController : SingleSceneSingleton<WorldController>, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Not serialized; Select looks this up by its scene reference name. Until Select has found it,
	/// the popup checks in Update are skipped.
	/// </summary>
	private LevelSelectionViewController levelSelectionViewController;
	[SerializeField]
	private LevelGateViewController levelGatePopup;
	[SerializeField]
	private WorldLevelNode SelectedNode;

	/// <summary>
	/// World point under the pointer when a drag began, found by raycast. If the raycast misses, it
	/// keeps its previous value.
	/// </summary>
	private Vector3 beginDragPosition;
	/// <summary>
	/// Drag motion scaled to a per-second rate by OnDrag. SlideAfterRelease decays it and uses it
	/// to glide the camera.
	/// </summary>
	private Vector3 dragVelocity;
	private bool isDragging;
	/// <summary>
	/// Set by each OnDrag and cleared by Update. If a drag is active but no OnDrag set it since the
	/// last Update, the velocity is zeroed, so a pointer held still before release does not glide.
	/// </summary>
	private bool draggedFrame;
	/// <summary>
	/// Kept so that a new drag can stop a glide still running.
	/// </summary>
	private Coroutine slideCoroutine;
	/// <summary>
	/// Assigned in Start once player data exists; the drag handlers do nothing while it is null.
	/// </summary>
	private Camera cachedCamera;

	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private RewardManager RewardManager { get { return SingleSceneSingleton<RewardManager>.Instance; } }
	private DataManager DataManager { get { return Singleton<DataManager>.Instance; } }

	public int PlayerLevel { get; private set; }
	/// <summary>
	/// False until Init finishes. While false, Select ignores a target's lock state.
	/// </summary>
	public bool IsInitialised { get; private set; }


	//
	// Init
	//

    protected override void Awake()
	{
		IsInitialised	= false;	
		SetInstance(this);
    }

	public void Init()
	{
		// Filling must come first, because numbering and edge linking walk the Nodes list.
		FillNodesList();
		InitializeWorldNodes();

		IsInitialised	= true;
	}

	/// <summary>
	/// Runs as a coroutine, polling once per frame until player data exists.
	/// </summary>
	private IEnumerator Start()
	{
		while (PlayerData == null)
		{
			yield return null;
		}

		DataManager.OnUpdatedPlayerData += OnUpdatedPlayerData;

		cachedCamera = Camera.main;

		// The saved index is one-based, since node n holds Identifier n + 1, so it is decremented
		// to a list position. For example, a saved 5 gives Nodes[4], which has Identifier 5.
		int playerLevelIndex	= (int) PlayerData.selectedLevelIndex;

		playerLevelIndex--;

		while (Nodes.Count < 1)
		{
			yield return null;
		}

		// Lock states are refreshed from current data before selecting, because Select reads
		// Locked once Init has run.
		CheckIfAllNodesNeedToBeLocked();

		// If IsInRange rejects the position, for example -1 from a saved index of 0, the first
		// node is used instead.
		if (!Nodes.IsInRange(playerLevelIndex))
		{
			playerLevelIndex	= 0;
		}

		// An instant selection plays no sound and snaps the camera and avatar.
		Select(Nodes[playerLevelIndex], instant: true);
	}

	//IAP
	void OnEnable()
	{
		// A VIP subscription change re-evaluates every node's lock. OnDisable removes this
		// handler.
		UnityIAP.OnVIPSubscriptionUpdated += CheckIfAllNodesNeedToBeLocked;
	}

    void OnDisable()
    {
		UnityIAP.OnVIPSubscriptionUpdated -= CheckIfAllNodesNeedToBeLocked;
	}

    protected override void OnDestroy()
	{
		// Removes the handler added in Start, guarded in case the DataManager instance is gone.
		if (DataManager != null)
		{
			DataManager.OnUpdatedPlayerData -= OnUpdatedPlayerData;
		}

		base.OnDestroy();
	}

	private void OnUpdatedPlayerData()
	{
		CheckIfAllNodesNeedToBeLocked();
	}


	//
	// Level Node Stuff
	//

	public void OnLevelNodeClicked(WorldLevelNode node)
	{
		// Node clicks are ignored while the reward screen is up.
		if (RewardManager.RewardScreenIsShowing)
		{
			return;
		}

		Select(target: node, instant: false, showStart: true);
	}

	/// <summary>
	/// Finds the node whose Identifier is the saved index plus one, refreshes its lock, saves
	/// player data and selects it. It does not change selectedLevelIndex itself. For example, saved
	/// index 20 with 20 nodes gives 21, which exceeds Count, so the method returns.
	/// </summary>
	public void SelectAndUnlockNextNode(bool useAnimation)
	{
		int nextLevelIndex	= (int) PlayerData.selectedLevelIndex + 1;

		if (nextLevelIndex > Nodes.Count)
		{
			return;
		}

		WorldLevelNode node	= null;

		// Searches by Identifier and skips null entries; if no node matches, nothing happens.
		for (int n = 0; n < Nodes.Count; n++)
		{
			WorldLevelNode testNode	= Nodes[n];

			if (testNode == null)
			{
				continue;
			}

			if (testNode.Identifier == nextLevelIndex)
			{
				node	= testNode;
				break;
			}
		}

		if (node == null)
		{
			return;
		}

		// The refresh may call Unlock, which records the unlock in player data. The save right
		// after persists that record.
		node.CheckIfNodeNeedsToBeLockedAndDoVisuals();
		Singleton<GameController>.Instance.SavePlayerData(false, null);

		// Select still refuses the node if it stays locked after Init.
		Select(target: node, instant: !useAnimation);
	}

	/// <summary>
	/// For every node with a matching Identifier, records an unlock (with sound) and then
	/// recomputes Locked and the visuals. Locked itself comes from the data sheet during the
	/// refresh, not from the unlock call.
	/// </summary>
	public void UnlockLevel(int levelIdentifier)
	{
		for (int n = 0; n < Nodes.Count; n++)
		{
			WorldLevelNode node	= Nodes[n];

			if (node == null)
			{
				continue;
			}

			if (node.Identifier == levelIdentifier)
			{
				node.Unlock();
				node.CheckIfNodeNeedsToBeLockedAndDoVisuals();
			}
		}
	}


	//
	// Select Node
	//

	public void Select(WorldLevelNode target, bool instant = false, bool showStart = false)
	{
		// The lookup repeats on every call until it succeeds.
		if (levelSelectionViewController == null)
		{
			GameObject go = SceneContainerObject.GetReference("LevelSelectionViewController");		
			if(go != null)
			{
				levelSelectionViewController = go.GetComponent<LevelSelectionViewController>();
			}
		}

		// While the view shows a popup, selection does not change and the view is not notified.
		if (levelSelectionViewController != null &&
			levelSelectionViewController.IsShowingPopup)
		{
			return;
		}

		// The flag sent to the view starts equal to instant. It is forced true when the target is
		// already selected, or is locked after Init. So only a non-instant move to a new node
		// sends false.
		bool showError					= instant;

		if (target != SelectedNode)
		{
			// Before Init, locked nodes can still be selected.
			if (!target.Locked || !IsInitialised)
			{
				if (SelectedNode)
				{
					SelectedNode.Selected	= false;
				}

				target.Selected		= true;
				SelectedNode		= target;

				if (!instant)
				{
					AudioController.Play( "sfx_gui_levelselect" );
				}

				// The camera and avatar both head to the node's position, snapping when instant.
				SingleSceneSingleton<WorldCamera>.Instance.SetTarget(SelectedNode.transform.position, instant);
				SingleSceneSingleton<WorldAvatar>.Instance.JumpTo(SelectedNode.transform.position, instant);
			}
			else
			{
				showError	= true;
			}
		}
		else
		{
			showError	= true;
		}

		// The view is told about every attempt, including refused ones, together with the flag.
		if (levelSelectionViewController != null)
		{
			levelSelectionViewController.OnLevelNodeSelected(target, showError, showStart);
		}
	}

	/// <summary>
	/// Resets every node to locked, unselected and not new, then numbers them 1, 2, … in list order
	/// and links the world edges. If the data sheet or player data is missing, it stops after the
	/// reset, leaving nodes unnumbered and unlinked.
	/// </summary>
	private void InitializeWorldNodes()
	{
		for (int n = 0; n < Nodes.Count; n++)
		{
			Nodes[n].Reset();
		}

		if (DataSheet == null || PlayerData == null)
		{
			Debug.LogError("Unable to refresh, data not yet loaded!");
			return;
		}

		for (int n = 0; n < Nodes.Count; n++)
		{
			WorldLevelNode node	= Nodes[n];

			if (node == null)
			{
				continue;
			}

			// Null entries still use up a number, so a node's Identifier always equals its list
			// position plus one. For example, 20 nodes in world 1 get 1 to 20, and world 2 starts
			// at 21.
			node.Identifier		= n + 1;
		}

		// Edge linking relies on the numbers just assigned.
		ReconnectEdgeWorldNodes();
	}

	/// <summary>
	/// Called from Start, on player data updates and on VIP changes. It recomputes lock, unlock
	/// record, stars and glow for each non-null node.
	/// </summary>
	public void CheckIfAllNodesNeedToBeLocked()
	{
		for (int n = 0; n < Nodes.Count; n++)
		{
			WorldLevelNode node	= Nodes[n];

			if (node == null)
			{
				continue;
			}

			node.CheckIfNodeNeedsToBeLockedAndDoVisuals();
		}
	}


	public void ShowLevelGatePopup(int playerLevel, int requiredLevel)
	{
		// Opens the gate popup only if it is not already showing.
		if (!levelGatePopup.IsShowing)
		{
			levelGatePopup.StartTransitionIn(playerLevel, requiredLevel);
		}
	}


	//
	// Update
	//

	public void Update()
	{
		// This bookkeeping runs before the popup and reward checks below, so drag velocity is
		// handled every frame.
		if (isDragging && !draggedFrame)
		{
			dragVelocity = Vector3.zero;
		}

		draggedFrame		= false;

		if (levelSelectionViewController != null && levelSelectionViewController.IsShowingPopup)
		{
			return;
		}

		// Exists is checked first, so the RewardManager property is only read when an instance is
		// present.
		if (SingleSceneSingleton<RewardManager>.Exists && RewardManager.RewardScreenIsShowing)
		{
			return;
		}

		// Direction values index Neighbors as Left 0, Up 1, Right 2, Down 3. When several arrows
		// go down in the same frame, the later check wins: Down over Right over Up over Left.
		int direction	= -1;

		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			direction	= 0;
		}

		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			direction	= 1;
		}

		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			direction	= 2;
		}

		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			direction	= 3;
		}

		if (direction != -1 && SelectedNode != null)
		{
			// Neighbors needs four entries for this indexing.
			WorldLevelNode neighbour	= SelectedNode.Neighbors[direction];

			if (neighbour != null)
			{
				if (!neighbour.Locked)
				{
					// A keyboard step is animated and does not ask the view to show start.
					Select(neighbour);
				}
				else
				{
					PopupUtil.Show("PopupPlayLevelBefore");
				}
			}
		}
	}

	//
	// Dragging
	//

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Drags are ignored until Start has cached the camera. Beginning a drag stops any glide in
		// progress.
		if (cachedCamera == null)
		{
			return;
		}

		isDragging	= true;

		if (slideCoroutine != null)
		{
			StopCoroutine(slideCoroutine);
			slideCoroutine	= null;
		}

		RaycastHit raycastHit;

		if (Physics.Raycast(cachedCamera.ScreenPointToRay(eventData.position), out raycastHit))
		{
			beginDragPosition	= raycastHit.point;
		}
	}

	/// <summary>
	/// Does nothing during the tutorial or before the camera is cached.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
		if (Tutorial.IsActive)
		{
			return;
		}

		if (cachedCamera == null)
		{
			return;
		}

		Vector3 current			= eventData.position;
		// The screen point is given the anchor's depth in camera space. View space looks down
		// negative z, hence the negation. ScreenToWorldPoint then returns the point under the
		// pointer at the same distance as the anchor.
		current.z				= -cachedCamera.worldToCameraMatrix.MultiplyPoint3x4(beginDragPosition).z;

		Vector3 worldCoordinate	= cachedCamera.ScreenToWorldPoint(current);
		// The offset from the pointer's current world point back to the anchor is passed to the
		// camera as a move.
		dragVelocity			= beginDragPosition - worldCoordinate;

		SingleSceneSingleton<WorldCamera>.Instance.MoveTarget(beginDragPosition - worldCoordinate, true);

		// Dividing by the frame time turns the offset into a rate. For example, 0.5 units at a
		// deltaTime of 0.02 gives 25 units per second.
		dragVelocity			/= Time.deltaTime;
		draggedFrame			= true;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (Tutorial.IsActive)
		{
			return;
		}

		isDragging		= false;
		// The handle is kept so that OnBeginDrag can stop this glide.
		slideCoroutine	= StartCoroutine(SlideAfterRelease());
	}

	/// <summary>
	/// Each frame scales velocity by exp(-dt / 0.1), so speed drops to about 37% every 0.1 s
	/// whatever the frame rate. It then moves the camera by velocity × dt. The loop ends once the
	/// squared speed is at most 0.1, that is about 0.32 units/s. Starting from 25 units/s, this
	/// takes about 0.44 s. Unscaled time keeps the glide running even when the time scale is 0.
	/// </summary>
	private IEnumerator SlideAfterRelease()
	{
		while (dragVelocity.sqrMagnitude > 0.1f)
		{
			dragVelocity	*= Mathf.Exp(-Time.unscaledDeltaTime / 0.1f);
			SingleSceneSingleton<WorldCamera>.Instance.MoveTarget(dragVelocity * Time.unscaledDeltaTime, true);

			yield return null;
		}
	}


	//
	// Utility
	//

	[SerializeField]
	private List<WorldLevelNode> Nodes = new List<WorldLevelNode>();

	/// <summary>
	/// Collects the world 1, 2 and 3 containers in that order, skipping any that are not found.
	/// </summary>
	private void FillNodesList()
	{
		GameObject world1	= SceneContainerObject.GetReference("Level_selection_world1");
		GameObject world2	= SceneContainerObject.GetReference("Level_selection_world2");
		GameObject world3	= SceneContainerObject.GetReference("Level_selection_world3");

		if (world1)
		{
			ProcessNodesInContainerObject(world1);
		}

		if (world2)
		{
			ProcessNodesInContainerObject(world2);
		}

		if (world3)
		{
			ProcessNodesInContainerObject(world3);
		}
	}

	private void ProcessNodesInContainerObject(GameObject worldcontainerObject)
	{
		if (worldcontainerObject == null)
		{
			return;
		}

		LevelNodesContainer container	= worldcontainerObject.GetComponent<LevelNodesContainer>();
		if (container == null)
		{
			return;
		}

		for (int n = 0; n < container.levelNodes.Count; n++)
		{
			WorldLevelNode node		= container.levelNodes[n];

			if (node == null)
			{
				continue;
			}

			// Skipping nodes already present keeps each at its first position, so a repeated fill
			// leaves the numbering unchanged.
			if (Nodes.Contains(node))
			{
				continue;
			}

			Nodes.Add(node);
		}
	}

	/// <summary>
	/// Holds the previous non-null node across calls to ReconnectEdgeWorldNodes; it is not reset
	/// between calls.
	/// </summary>
	private WorldLevelNode lastNodeRegistered;

	/// <summary>
	/// Walks the nodes in order and links a world boundary whenever node 21 directly follows 20, or
	/// 41 follows 40. The new node's Left points to the previous node, and the previous node's
	/// Right points back. Other neighbour links are left as set in the scene.
	/// </summary>
	private void ReconnectEdgeWorldNodes()
	{
		for (int n = 0; n < Nodes.Count; n++)
		{
			WorldLevelNode worldNode	= Nodes[n];

			if (worldNode == null)
			{
				continue;
			}

			int currentId	= worldNode.Identifier;
			int lastId		= lastNodeRegistered == null ? -1 : lastNodeRegistered.Identifier;

			if (currentId == 21 && lastId == 20)
			{
				worldNode.Neighbors[0]				= lastNodeRegistered;
				lastNodeRegistered.Neighbors[2]		= worldNode;
			}
			else if (currentId == 41 && lastId == 40)
			{
				worldNode.Neighbors[0]				= lastNodeRegistered;
				lastNodeRegistered.Neighbors[2]		= worldNode;
			}

			lastNodeRegistered	= worldNode;
		}
	}	

	/// <summary>
	/// Returns true only when world 1, world 2 and the Level_selection object are all found.
	/// </summary>
	public static bool HasWorldLevelselectionsLoaded()
	{
		GameObject world1		= SceneContainerObject.GetReference("Level_selection_world1");
		GameObject world2		= SceneContainerObject.GetReference("Level_selection_world2");
		GameObject world3		= SceneContainerObject.GetReference("Level_selection_world3");
		GameObject levelSelect	= SceneContainerObject.GetReference("Level_selection");

		return world1 != null && world2 != null && levelSelect != null;
	}
}
