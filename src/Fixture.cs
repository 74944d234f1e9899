using UnityEngine;

/// <summary>
/// A part a track segment places along a track piece (a support, an ornament, a pickup, the end
/// of the track). Editor-only fixtures appear only while a level is edited.
/// </summary>
public class Fixture : MonoBehaviour
{
	public FixtureType Type = FixtureType.None;

	[Tooltip("Shown only in the level editor, never in a race.")]
	public bool InEditorOnly;
}
