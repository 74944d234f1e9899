using UnityEngine;

/// <summary>
/// Trigger on a checkpoint piece. When the racing player passes it, the level stores it as the
/// point to restart from. Id is given by the track manager as "containerIndex-pieceID" when the
/// track is loaded.
/// </summary>
[RequireComponent(typeof(Collider))]
public class CheckPoint : MonoBehaviour
{
	[Tooltip("The piece this trigger belongs to.")]
	public Piece owner;

	[HideInInspector]
	public string Id;

	public virtual void OnTriggerEnter(Collider other)
	{
		if (!LevelManager.IsRacingPlayer(other))
		{
			return;
		}

		if (owner == null)
		{
			Debug.LogError("Piece containing checkpoint does not have an owner! Please set the reference in the prefab.");
			return;
		}

		SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint(this, transform.position, transform.rotation);
	}
}
