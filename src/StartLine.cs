/*
 * Checkpoint trigger that, when its owner is set, makes this transform's pose the level
 * checkpoint, with no piece.
 */
using UnityEngine;

public sealed class StartLine : CheckPoint
{
	public override void OnTriggerEnter(Collider other)
	{
		if (owner != null)
		{
			SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint(null, base.transform.position, base.transform.rotation);
		}
		else
		{
			Debug.LogError("Piece containing startline does not have an owner! Please set the reference in the prefab.");
		}
	}
}
