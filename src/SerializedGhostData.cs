using System;

/// <summary>
/// A ghost recording wrapped for JSON, as the daily challenge sends and receives it. Data holds
/// the bytes of a RecordingContainerBinary.
/// </summary>
[Serializable]
public class SerializedGhostData
{
	public byte[] Data;
}
