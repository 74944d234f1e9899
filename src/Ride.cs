using UnityEngine;

/// <summary>
/// The vehicle part of a player: its follow camera and its three stats (acceleration, speed,
/// strength). The stats come from the player's upgrade level of this ride; strength decides
/// which obstacles the ride breaks through.
/// </summary>
public class Ride : MonoBehaviour
{
	[Tooltip("Camera that follows this ride in a race; the main camera blends to it.")]
	public Camera FollowingCamera;

	[Tooltip("Rides that hop (animals, pogo sticks) make the player bounce while they move.")]
	[SerializeField]
	private bool isBouncing;

	[Header("Stats without player data")]
	[SerializeField]
	private int acceleration = 1;
	[SerializeField]
	private int speed = 1;
	[SerializeField]
	private int strength = 1;

	[HideInInspector]
	public string rideIdentifier;

	public bool IsBouncing
	{
		get { return isBouncing; }
	}

	public int Acceleration
	{
		get { return acceleration; }
	}

	public int Speed
	{
		get { return speed; }
	}

	public int Strength
	{
		get { return strength; }
	}

	/// <summary>
	/// Takes the identifier and reads the stats of the player's current upgrade of that ride (a
	/// locked ride reads its starting level). Without an identifier or a known ride the stats set
	/// on the prefab stay.
	/// </summary>
	public void UpdateStats(string rideIdentifier)
	{
		this.rideIdentifier = rideIdentifier;

		if (string.IsNullOrEmpty(rideIdentifier) || GameController.PlayerData == null || GameController.DataSheet == null)
		{
			return;
		}

		if (GameController.DataSheet.Rides.GetRideByIdentifier(rideIdentifier) == null)
		{
			return;
		}

		PlayerRideUnlockModel unlocks = GameController.PlayerData.RideUnlocks;
		acceleration = unlocks.GetAccelerationRecord(rideIdentifier).acceleration;
		speed = unlocks.GetSpeedRecord(rideIdentifier).speed;
		strength = unlocks.GetStrengthRecord(rideIdentifier).strength;
	}
}
