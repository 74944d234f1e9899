/*
 * Serializable record pairing a checkpoint ID with a float timestamp.
 */
using System;

[Serializable]
public struct CheckpointObject
{
	public float	timestamp;
	public string	checkpointID;
}
