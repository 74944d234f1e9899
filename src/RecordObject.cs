/*
 * Replay sample of a pose, a time and a score, which can be rebuilt from its packed float form.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RecordObject
{
	public Vector3 position;
	public Quaternion rotation;
	public float timestamp;
	public uint score;

	public RecordObject() {}

	/// <summary>
	/// Reassembles the Vector3 and Quaternion from the seven stored floats.
	/// </summary>
	public RecordObject(RecordObjectBinary binary)
	{
		position = new Vector3(binary.pX, binary.pY, binary.pZ);
		rotation = new Quaternion(binary.rX, binary.rY, binary.rZ, binary.rW);
		timestamp = binary.timestamp;
		score = binary.score;
	}
}
