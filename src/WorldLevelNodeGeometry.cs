/*
 * Switches a level node between its locked and unlocked mesh. Setting Locked enables one renderer
 * and disables the other; an unassigned renderer is skipped.
 */
using UnityEngine;

public class WorldLevelNodeGeometry : MonoBehaviour
{
	/// <summary>
	/// Serialized start state; the renderers only update when the property changes.
	/// </summary>
	[SerializeField]
	private bool _Locked;
	[SerializeField]
	private MeshRenderer LockedMesh;
	[SerializeField]
	private MeshRenderer UnlockedMesh;


	public bool Locked
	{
		get { return _Locked; }
		set
		{
			if (_Locked == value)
			{
				return;
			}

			_Locked	= value;
			Refresh();
		}
	}


	private void Refresh()
	{
		if (LockedMesh)
		{
			LockedMesh.enabled		= _Locked;
		}

		if (UnlockedMesh)
		{
			UnlockedMesh.enabled	= !_Locked;
		}
	}
}
