/*
 * One level marker on the world map. It shows its number, locked or unlocked geometry, stars
 * earned from the best time, and a glow for unlocked levels with no stars shown. WorldController
 * assigns Identifier and reads Neighbors for keyboard moves; this marker forwards its clicks and
 * drags to that controller. Each property setter does nothing when the value is unchanged, and
 * otherwise pushes the new value to its visual child.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Collider))]
public class WorldLevelNode : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Indexed 0 Left, 1 Up, 2 Right, 3 Down. GizmoDrawer and WorldController.Update read all four
	/// entries, so the array needs length 4.
	/// </summary>
	[Tooltip("Left, Up, Right, Down")]
	[SerializeField]
	public WorldLevelNode[] Neighbors;
	[SerializeField]
	private Text IndexText;
	[SerializeField]
	private WorldLevelNodeStars StarsObject;
	[SerializeField]
	private WorldLevelNodeGeometry GeometryObject;
	[SerializeField]
	private GlowRingAnimation NewLevelEffect;
	/// <summary>
	/// Uniform local scale applied while selected; unselected nodes use 1.
	/// </summary>
	[SerializeField]
	private float SelectedScale;
	[HideInInspector]
	public Vector3 CameraTargetPosition;

	/// <summary>
	/// Starts at 0, so assigning 0 leaves IndexText untouched.
	/// </summary>
	private int _identifier;
	private bool _selected;
	private bool _new;
	/// <summary>
	/// Starts true, so the first Locked = true does not reach GeometryObject. The geometry keeps
	/// its own serialized state until the value actually changes.
	/// </summary>
	private bool _locked			= true;

	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private URQuestManager QuestManager { get { return GameController.QuestManager; } }

	//
	// Properties
	//

	public int Identifier
	{
		get { return _identifier; }
		set
		{
			if (_identifier == value)
			{
				return;
			}

			_identifier		= value;
			IndexText.text	= value.ToString();
		}
	}

	public bool Locked
	{
		get { return _locked; }
		set
		{
			if (_locked == value)
			{
				return;
			}

			_locked					= value;
			GeometryObject.Locked	= value;
		}
	}

	public bool Selected
	{
		get { return _selected; }
		set
		{
			if (_selected == value)
			{
				return;
			}

			_selected	= value;
			transform.localScale	= Vector3.one * (value ? SelectedScale : 1.0f);
		}
	}

	public bool New
	{
		get { return _new; }
		set
		{
			if (_new == value)
			{
				return;
			}

			_new					= value;
			NewLevelEffect.Visible	= value;
		}
	}


	//
	// Methods
	//

	public void Reset()
	{
		// Because of the change checks, only values that differ touch the visuals.
		Locked	= true;
		Selected	= false;
		New		= false;
	}

	/// <summary>
	/// Plays the unlock sound and records the level in the player's world map unlocks. It does not
	/// change Locked.
	/// </summary>
	public void Unlock()
	{
		AudioController.Play( "sfx_gui_levelunlock" );
		PlayerData.WorldmapUnlocks.UnlockLevel(Identifier);
	}

	/// <summary>
	/// Locked comes from the data sheet. If the sheet leaves the level open but the player's record
	/// lacks it, Unlock records it and plays the sound. Stars and glow then follow from the fastest
	/// time.
	/// </summary>
	public void CheckIfNodeNeedsToBeLockedAndDoVisuals()
	{
        Locked = DataSheet.Levels.LevelShouldBeLocked(Identifier);
        
		if (!PlayerData.WorldmapUnlocks.GetIsUnlocked(Identifier) && !Locked)
		{
			Unlock();
		}

		float bestTime	= PlayerData.LevelScores.GetLevelFastestTimeById(Identifier);
		int starCount	= 0;
		// The star count is taken from the raw time, before the adjustment below. It is discarded
		// if the stars end up hidden.
		starCount		= DataSheet.Levels.GetLevelStarCountByTime(Identifier, bestTime);

		// A best time of exactly 3600 turns the glow on and is replaced by float.MaxValue, which
		// makes Stars -1 below.
		if (bestTime == 3600.0f)
		{
			NewLevelEffect.Visible	= true;
			bestTime				= float.MaxValue;
		}
		else
		{
			NewLevelEffect.Visible	= false;
		}

		// Times of 0 or below, and float.MaxValue, hide the stars with -1. For example, a time of
		// 42.5 with a sheet count of 2 shows 2 stars.
		StarsObject.Stars					= (bestTime > 0 && bestTime != float.MaxValue ? starCount : -1);

		// Any unlocked node whose stars are hidden also glows, which covers times of 0 or below.
		if (StarsObject.Stars == -1 && !Locked)
			NewLevelEffect.Visible = true;
	}


	//
	// Human Interaction
	//

	public void OnPointerClick(PointerEventData eventData)
	{
		// A click that ends a drag is ignored, so panning across a node does not select it.
		if (eventData.dragging)
		{
			return;
		}

		if (Locked)
		{
			// A locked node only shows the popup; WorldController.Select checks the lock again on
			// its own.
			PopupUtil.Show("PopupPlayLevelBefore");
		}
		else
		{
			SingleSceneSingleton<WorldController>.Instance.OnLevelNodeClicked(this);
		}
	}


	//
	// Dragging
	//

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Drags that land on a node are passed to the world controller, so the map still pans.
		SingleSceneSingleton<WorldController>.Instance.OnBeginDrag(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		SingleSceneSingleton<WorldController>.Instance.OnDrag(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		SingleSceneSingleton<WorldController>.Instance.OnEndDrag(eventData);
	}


	//
	// Gizmos
	//

	private void OnDrawGizmos()
	{
		// Normal gizmo pass: half-transparent white.
		Gizmos.color	= new Color(1.0f, 1.0f, 1.0f, 0.5f);
		GizmoDrawer();
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color	= Color.black;
		GizmoDrawer();

		// m13 is the y translation, so the white pass is drawn 0.5 units above the black one.
		Matrix4x4 matrx		= Gizmos.matrix;
		matrx.m13			+= 0.5f;
		Gizmos.matrix		= matrx;

		Gizmos.color		= Color.white;
		GizmoDrawer();
	}

	/// <summary>
	/// For each assigned neighbour, draws a line from this node to a point 8 units short of the
	/// neighbour, shifted sideways by Cross(direction, up). For example, a neighbour 20 units along
	/// +x gives an end point 12 along x and 1 along +z. The reverse link shifts to -z, so the two
	/// directions show as separate lines.
	/// </summary>
	private void GizmoDrawer()
	{
		for (int n = 0; n < 4; n++)
		{
			if (Neighbors[n])
			{
				Vector3 direction			= (Neighbors[n].transform.position - transform.position).normalized;
				Vector3 perpendicularVector	= Vector3.Cross(direction, Vector3.up);

				Vector3 position1			= transform.position;
				Vector3 position2			= Neighbors[n].transform.position + perpendicularVector - direction * 8.0f;

				Gizmos.DrawLine(position1, position2);
			}
		}
	}
}
