using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A building block placed on a track: its saved data, the container it belongs to and the parts
/// that are put back when a run restarts. Every enabled piece is listed in Blocks, and the level
/// editor works on the one piece held in Selected.
/// </summary>
public class Piece : MonoBehaviour
{
	/// <summary>
	/// Every enabled piece, in the order they were enabled.
	/// </summary>
	public static List<Piece> Blocks = new List<Piece>();

	private static Piece selected;

	/// <summary>
	/// The piece the level editor works on, or null. A destroyed piece reads as null.
	/// </summary>
	public static Piece Selected
	{
		get { return selected; }
		set { selected = value; }
	}

	/// <summary>
	/// Saved form of this piece. A field, so parts of it (CheckPointOrder, Neighbors) can be set in
	/// place.
	/// </summary>
	[HideInInspector]
	public PieceData Data;

	[HideInInspector]
	public TrackContainer trackContainer;

	[Header("Editor")]
	[Tooltip("Start and finish pieces are persistent: the editor can neither delete nor clear them.")]
	public bool Persistent;
	public bool AvailableInEditor = true;
	[SerializeField]
	private string uiName;
	public Sprite Icon;
	[Tooltip("Point of the piece, in its own space, that lands under the pointer when it is placed.")]
	[SerializeField]
	private Vector3 localPivotPosition;

	private List<ResettableComponent> resettableComponents;

	/// <summary>
	/// The name shown in the editor's palette; the object's name when none is set.
	/// </summary>
	public string UIName
	{
		get { return string.IsNullOrEmpty(uiName) ? name : uiName; }
	}

	public Vector3 LocalPivotPosition
	{
		get { return localPivotPosition; }
	}

	/// <summary>
	/// The parts under this piece (obstacles, pickups, triggers) that a reset puts back, found
	/// once, inactive ones included.
	/// </summary>
	public List<ResettableComponent> ResettableComponents
	{
		get
		{
			if (resettableComponents == null)
			{
				resettableComponents = new List<ResettableComponent>(GetComponentsInChildren<ResettableComponent>(true));
			}
			return resettableComponents;
		}
	}

	public virtual void OnEnable()
	{
		if (!Blocks.Contains(this))
		{
			Blocks.Add(this);
		}
	}

	public virtual void OnDisable()
	{
		Blocks.Remove(this);
	}

	protected virtual void OnDestroy()
	{
		Blocks.Remove(this);
		if (selected == this)
		{
			selected = null;
		}
	}

	/// <summary>
	/// Rebuilds the piece's geometry from its data; a plain piece has none to build.
	/// </summary>
	public virtual void Rebuild()
	{
	}

	/// <summary>
	/// Joins the piece to the nearest free ends of the pieces around it; a plain piece has no ends.
	/// </summary>
	public virtual void Snap()
	{
	}

	/// <summary>
	/// Lets go of the pieces joined to this one; a plain piece is joined to none.
	/// </summary>
	public virtual void Disconnect()
	{
	}

	/// <summary>
	/// Whether the ray passes through the bounds of any collider or renderer of the piece.
	/// </summary>
	public bool IntersectsRay(Ray ray)
	{
		Collider[] colliders = GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i] != null && RayHitsBounds(ray, colliders[i].bounds))
			{
				return true;
			}
		}

		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i] != null && RayHitsBounds(ray, renderers[i].bounds))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Deletes the selected piece unless it is persistent: it is let go of its neighbours, taken
	/// out of Blocks and destroyed, and nothing is selected after.
	/// </summary>
	public static void DeleteSelected()
	{
		Piece piece = selected;
		if (piece == null || piece.Persistent)
		{
			return;
		}

		piece.Disconnect();
		Blocks.Remove(piece);
		selected = null;
		Destroy(piece.gameObject);
	}

	/// <summary>
	/// Slab test of a ray against an axis-aligned box, counting only hits in front of the origin.
	/// </summary>
	private static bool RayHitsBounds(Ray ray, Bounds bounds)
	{
		Vector3 min = bounds.min;
		Vector3 max = bounds.max;
		Vector3 origin = ray.origin;
		Vector3 direction = ray.direction;
		float near = float.NegativeInfinity;
		float far = float.PositiveInfinity;

		for (int axis = 0; axis < 3; axis++)
		{
			float o = origin[axis];
			float d = direction[axis];
			if (Mathf.Abs(d) < 1e-8f)
			{
				if (o < min[axis] || o > max[axis])
				{
					return false;
				}
				continue;
			}

			float t1 = (min[axis] - o) / d;
			float t2 = (max[axis] - o) / d;
			if (t1 > t2)
			{
				float swap = t1;
				t1 = t2;
				t2 = swap;
			}
			near = Mathf.Max(near, t1);
			far = Mathf.Min(far, t2);
			if (near > far)
			{
				return false;
			}
		}

		return far >= 0f;
	}
}
