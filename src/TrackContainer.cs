/*
 * Marks one track segment by two nodes in local space, measures how far a world position has moved
 * along the segment's world x span, and reports each time that position crosses the midpoint. It
 * also keeps a padded box around its child colliders, stored relative to the object's position so
 * the world box returned by Bounds follows the transform. Until RecalculateBounds runs, Bounds is
 * a zero-size box at the object's position.
 */
using System;
using UnityEngine;

public class TrackContainer : MonoBehaviour
{
	public int Index;

	public bool IsHalfWay;

	private Bounds _bounds;

	/// <summary>
	/// Node 0 is the segment start and node 1 its end, both in local space, so progress runs from 0
	/// at node 0 to 1 at node 1.
	/// </summary>
	public Vector3[] Nodes = new Vector3[2];

	public Bounds Bounds
	{
		get
		{
			return new Bounds(this._bounds.center + base.transform.position, this._bounds.size);
		}
	}

	public float heightDelta
	{
		get
		{
			return this.Nodes[1].y - this.Nodes[0].y;
		}
	}

	private float CalculateProgress(Vector3 worldPos)
	{
		float x = base.transform.localToWorldMatrix.MultiplyPoint3x4(this.Nodes[0]).x;
		float x2 = base.transform.localToWorldMatrix.MultiplyPoint3x4(this.Nodes[1]).x;
		// Only x is used, so height is ignored; for example, nodes at world x 10 and 30 with
		// worldPos.x 25 give (25 - 10) / 20 = 0.75.
		return (worldPos.x - x) / (x2 - x);
	}

	public bool CheckHalfWay(Vector3 worldPos, out float progress)
	{
		progress = this.CalculateProgress(worldPos);
		bool isHalfWay = progress > 0.5f;
		// Returns true only when the side of the midpoint changes, so a caller gets one event per
		// crossing instead of one per frame.
		if (this.IsHalfWay != isHalfWay)
		{
			this.IsHalfWay = isHalfWay;
			return true;
		}
		return false;
	}

	public void RecalculateBounds()
	{
		Collider[] componentsInChildren = base.GetComponentsInChildren<Collider>();
		if (componentsInChildren.Length == 0)
		{
			return;
		}
		this._bounds = componentsInChildren[0].bounds;
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			this._bounds.Encapsulate(componentsInChildren[i].bounds);
		}
		Vector3 a = this._bounds.center;
		a -= base.transform.position;
		// Raising the center by 500 while the height grows by 1000 keeps the box bottom in place
		// and lifts only the top by 1000; x widens by 25 on each side and z is at least 25.
		a.y += 500f;
		Vector3 size = this._bounds.size;
		size.x += 50f;
		size.y += 1000f;
		size.z = Mathf.Max(size.z, 25f);
		this._bounds.size = size;
		this._bounds.center = a;
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(this.Bounds.center, this.Bounds.size);
	}
}
