using UnityEngine;

/// <summary>
/// Makes the player hop while a bouncing ride moves along the ground: the target is lifted by a
/// rectified sine whose phase advances with the distance covered, one hop per step length.
/// </summary>
public class RideBounce : MonoBehaviour
{
	[SerializeField]
	private Transform target;

	[SerializeField]
	private PhysicalPlayer physicalPlayer;

	[SerializeField]
	private float height = 0.25f;

	[SerializeField]
	private float stepLength = 1.5f;

	private Vector3 restPosition;
	private float phase;

	private void Awake()
	{
		if (physicalPlayer == null)
		{
			physicalPlayer = GetComponentInChildren<PhysicalPlayer>();
		}
	}

	private void OnEnable()
	{
		if (target != null)
		{
			restPosition = target.localPosition;
		}
		phase = 0f;
	}

	private void OnDisable()
	{
		if (target != null)
		{
			target.localPosition = restPosition;
		}
	}

	private void Update()
	{
		if (target == null || physicalPlayer == null || stepLength <= 0f)
		{
			return;
		}

		// Hops only on the ground; in the air the current hop settles back to the rest position.
		if (physicalPlayer.ContactPoints > 0)
		{
			phase += Mathf.Abs(physicalPlayer.SpeedRelativeToTrack) * Time.deltaTime / stepLength;
			phase -= Mathf.Floor(phase);
		}
		else
		{
			phase = 0f;
		}

		float lift = Mathf.Abs(Mathf.Sin(phase * Mathf.PI)) * height;
		target.localPosition = restPosition + Vector3.up * lift;
	}
}
