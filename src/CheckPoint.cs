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

	/// <summary>
	/// The racing player found from the entering collider, or null for anything else (ghosts,
	/// debris, other riders).
	/// </summary>
	protected static PhysicalPlayer GetRacingPlayer(Collider other)
	{
		if (other == null || !SingleSceneSingleton<LevelManager>.Exists)
		{
			return null;
		}

		PhysicalPlayer player = other.GetComponentInParent<PhysicalPlayer>();
		if (player == null || player != SingleSceneSingleton<LevelManager>.Instance.PhysicalPlayer)
		{
			return null;
		}

		return player;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (GetRacingPlayer(other) == null)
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
