using UnityEngine;

/// <summary>
/// The physics body of a player: the rigidbody that carries ride and character. In a race it
/// drives along the track (the body's local x) with the input's movement, leans around the depth
/// axis with the input's rotation, boosts forward when the powerup button is pressed, counts its
/// ground contacts and scores flips made in the air. Menu and preview players are only carried,
/// never driven.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PhysicalPlayer : MonoBehaviour
{
	[SerializeField] private Rigidbody body;

	[Tooltip("Collider of the shield bubble, active while the shield powerup is on.")]
	public Collider ShieldCollider;

	[HideInInspector]
	public Ride Ride;

	[HideInInspector]
	public Character Character;

	[HideInInspector]
	public bool IsMenuPlayer;

	[HideInInspector]
	public bool IsPreviewPlayer;

	[Header("Driving")]
	[SerializeField] private float baseAcceleration = 6f;
	[SerializeField] private float accelerationPerLevel = 0.6f;
	[SerializeField] private float baseTopSpeed = 10f;
	[SerializeField] private float topSpeedPerLevel = 0.75f;
	[Tooltip("Braking and reversing use this share of the acceleration.")]
	[SerializeField] private float brakeFactor = 0.75f;

	[Header("Leaning")]
	[Tooltip("Angular acceleration around the depth axis at full rotation input, in degrees per second squared.")]
	[SerializeField] private float leanAcceleration = 540f;
	[SerializeField] private float maxLeanSpeed = 360f;
	[Tooltip("Share of the spin kept per second when there is no rotation input.")]
	[SerializeField] private float leanDamping = 0.1f;

	[Header("Boost")]
	[Tooltip("Seconds a boost lasts, plus boostDurationPerLevel for each point of the character's boost.")]
	[SerializeField] private float baseBoostDuration = 1f;
	[SerializeField] private float boostDurationPerLevel = 0.1f;
	[Tooltip("Forward acceleration of a boost, plus boostAccelerationPerLevel for each point of the character's boost chain.")]
	[SerializeField] private float baseBoostAcceleration = 6f;
	[SerializeField] private float boostAccelerationPerLevel = 0.6f;

	[Header("Score")]
	[SerializeField] private int flipScore = 50;

	[Header("Water")]
	[SerializeField] private float submersionDepth = 1f;

	private int contactPoints;
	private int contactsThisStep;
	private float submersion;
	private float speedRelativeToTrack;
	private float airRotation;
	private bool wasGrounded = true;
	private int waterLayer = -1;
	private float boostTimeLeft;
	private float boostAcceleration;

	public Rigidbody Rigidbody
	{
		get
		{
			if (body == null)
			{
				body = GetComponent<Rigidbody>();
			}
			return body;
		}
	}

	/// <summary>
	/// Number of contacts with the track in the last physics step; 0 means in the air.
	/// </summary>
	public int ContactPoints
	{
		get { return contactPoints; }
	}

	/// <summary>
	/// How far the body is under water, from 0 (dry) to 1 (one submersion depth or more).
	/// </summary>
	public float Submersion
	{
		get { return submersion; }
	}

	/// <summary>
	/// Speed along the track direction; negative when rolling backwards.
	/// </summary>
	public float SpeedRelativeToTrack
	{
		get { return speedRelativeToTrack; }
	}

	/// <summary>
	/// Driving force of the current ride's acceleration stat, per unit of mass.
	/// </summary>
	public float Acceleration
	{
		get { return baseAcceleration + accelerationPerLevel * (Ride != null ? Ride.Acceleration : 1); }
	}

	/// <summary>
	/// Speed along the track above which the ride's speed stat adds no more drive.
	/// </summary>
	public float TopSpeed
	{
		get { return baseTopSpeed + topSpeedPerLevel * (Ride != null ? Ride.Speed : 1); }
	}

	private bool IsDriven
	{
		get
		{
			if (IsMenuPlayer || IsPreviewPlayer || Rigidbody == null || Rigidbody.isKinematic)
			{
				return false;
			}

			return SingleSceneSingleton<LevelManager>.Exists
				&& SingleSceneSingleton<LevelManager>.Instance.PhysicalPlayer == this
				&& SingleSceneSingleton<LevelManager>.Instance.GameState == GameState.Playing;
		}
	}

	private void Awake()
	{
		waterLayer = LayerMask.NameToLayer("Water");
	}

	/// <summary>
	/// Puts the body at a pose with no motion left, and forgets contacts and air time.
	/// </summary>
	public void PlaceAt(Vector3 position, Quaternion rotation)
	{
		transform.SetPositionAndRotation(position, rotation);
		Rigidbody rb = Rigidbody;
		if (rb != null)
		{
			rb.position = position;
			rb.rotation = rotation;
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		}

		contactPoints = 0;
		contactsThisStep = 0;
		speedRelativeToTrack = 0f;
		airRotation = 0f;
		wasGrounded = true;
		boostTimeLeft = 0f;
	}

	/// <summary>
	/// Holds the body still (kinematic) or lets physics move it.
	/// </summary>
	public void SetFrozen(bool frozen)
	{
		if (Rigidbody != null)
		{
			Rigidbody.isKinematic = frozen;
		}
	}

	private void FixedUpdate()
	{
		// Contacts reported during the last physics step.
		contactPoints = contactsThisStep;
		contactsThisStep = 0;

		Rigidbody rb = Rigidbody;
		if (rb == null)
		{
			return;
		}

		Vector3 forward = transform.right;
		speedRelativeToTrack = Vector3.Dot(rb.velocity, forward);

		if (!IsDriven)
		{
			return;
		}

		float deltaTime = Time.deltaTime;
		InputController input = Singleton<InputController>.Instance;
		float movement = input.Movement;
		float rotation = input.Rotation;

		// The button's press stays set until read; a press during a boost is spent without effect.
		if (input.DidPressPowerup)
		{
			input.menuPowerupUsed = false;
			if (boostTimeLeft <= 0f)
			{
				StartBoost();
			}
		}
		if (boostTimeLeft > 0f)
		{
			rb.AddForce(forward * boostAcceleration, ForceMode.Acceleration);
			boostTimeLeft -= deltaTime;
		}

		if (contactPoints > 0)
		{
			// Forward drive stops adding once the top speed is reached; braking always works.
			if (movement > 0f && speedRelativeToTrack < TopSpeed)
			{
				rb.AddForce(forward * (movement * Acceleration), ForceMode.Acceleration);
			}
			else if (movement < 0f)
			{
				rb.AddForce(forward * (movement * Acceleration * brakeFactor), ForceMode.Acceleration);
			}
		}

		// Positive rotation input leans clockwise (nose down when facing +x).
		Vector3 angular = rb.angularVelocity;
		float spin = angular.z * Mathf.Rad2Deg;
		if (rotation != 0f)
		{
			spin += -rotation * leanAcceleration * deltaTime;
		}
		else
		{
			spin *= Mathf.Pow(leanDamping, deltaTime);
		}
		spin = Mathf.Clamp(spin, -maxLeanSpeed, maxLeanSpeed);
		angular.z = spin * Mathf.Deg2Rad;
		rb.angularVelocity = angular;

		UpdateFlips(spin * deltaTime);
	}

	/// <summary>
	/// Starts a boost as the selected character's boost upgrade says: its boost makes it last
	/// longer, its boost chain push harder.
	/// </summary>
	private void StartBoost()
	{
		PlayerData playerData = GameController.PlayerData;
		string characterId = playerData == null ? null : playerData.CharacterSkinSelections.GetSelectedIdentifier();
		if (characterId == null || GameController.DataSheet.Characters.GetCharacterByIdentifier(characterId) == null)
		{
			return;
		}

		BoostUpgradeRecord record = playerData.CharacterUnlocks.GetBoostRecord(characterId);
		boostTimeLeft = baseBoostDuration + boostDurationPerLevel * record.boost;
		boostAcceleration = baseBoostAcceleration + boostAccelerationPerLevel * record.boostChain;
	}

	/// <summary>
	/// Sums the spin made in the air; every full turn adds flip score that is only kept once the
	/// ride lands, and counts for the daily quests as a front flip (clockwise, nose down) or a back
	/// flip.
	/// </summary>
	private void UpdateFlips(float degreesThisStep)
	{
		bool grounded = contactPoints > 0;
		LevelManager levelManager = SingleSceneSingleton<LevelManager>.Instance;

		if (grounded)
		{
			if (!wasGrounded)
			{
				levelManager.scoreManager.BankDelayedScore();
			}
			airRotation = 0f;
		}
		else
		{
			airRotation += degreesThisStep;
			while (Mathf.Abs(airRotation) >= 360f)
			{
				QuestType flip = airRotation < 0f ? QuestType.FRONTFLIPS : QuestType.BACKFLIPS;
				airRotation -= Mathf.Sign(airRotation) * 360f;
				levelManager.scoreManager.AddDelayedScore(flipScore);
				GameController.QuestManager.AddProgressForType(flip);
			}
		}

		wasGrounded = grounded;
	}

	private void OnCollisionEnter(Collision collision)
	{
		CountContacts(collision);
	}

	private void OnCollisionStay(Collision collision)
	{
		CountContacts(collision);
	}

	private void CountContacts(Collision collision)
	{
		if (collision == null || collision.gameObject == null)
		{
			return;
		}

		if (collision.gameObject.layer == UphillRushHash.LAYER_TRACK)
		{
			contactsThisStep += Mathf.Max(1, collision.contacts.Length);
		}
	}

	private void OnTriggerStay(Collider other)
	{
		if (other == null || waterLayer < 0 || other.gameObject.layer != waterLayer || submersionDepth <= 0f)
		{
			return;
		}

		float depth = other.bounds.max.y - transform.position.y;
		submersion = Mathf.Clamp(depth / submersionDepth, 0f, 1f);
	}

	private void OnTriggerExit(Collider other)
	{
		if (other != null && other.gameObject.layer == waterLayer)
		{
			submersion = 0f;
		}
	}
}
