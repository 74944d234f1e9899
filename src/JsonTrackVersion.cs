using System;

/// <summary>
/// The one field every stored track shares. A track is read as this first, and its trackVersion
/// picks the schema the JSON is then parsed with; a file without the field reads as version 0.
/// </summary>
[Serializable]
public class JsonTrackVersion
{
	public int trackVersion;
}
