/*
 * Flattens a pose into seven plain floats so that a replay sample holds no Unity struct fields.
 */
using System;
using UnityEngine;

[Serializable]
public struct RecordObjectBinary
{
	public float pX;

	public float pY;

	public float pZ;

	public float rX;

	public float rY;

	public float rZ;

	public float rW;

	public float timestamp;

	public uint score;

	/// <summary>
	/// Components are copied in x, y, z, w order, matching the Quaternion constructor used when
	/// reading them back.
	/// </summary>
	public RecordObjectBinary(Vector3 pos, Quaternion rot, float timestamp, uint score)
	{
		pX = pos.x;
		pY = pos.y;
		pZ = pos.z;

		rX = rot.x;
		rY = rot.y;
		rZ = rot.z;
		rW = rot.w;

		this.timestamp = timestamp;
		this.score = score;
	}
}
