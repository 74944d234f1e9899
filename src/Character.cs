using UnityEngine;

/// <summary>
/// The rider model on a ride. It wears the skin of its CharacterScriptable, takes the ride's pose
/// and pins its hands and feet to the ride's IK points. A hit on the head throws it off the ride
/// (its ragdoll takes over) and, for the racing player, ends the run; while invincible (the
/// shield) the hit is taken by the shield instead.
/// </summary>
public class Character : MonoBehaviour
{
	private static readonly int ANIMATOR_POSE = Animator.StringToHash("Pose");

	[Tooltip("Renderer that wears the skin's materials.")]
	public Renderer Skin;

	[Tooltip("Camera that follows the character, used once it has come off the ride.")]
	public Camera FollowingCamera;

	[Tooltip("Bubble shown while the shield powerup protects the character.")]
	public GameObject ShieldObject;

	[SerializeField]
	private Animator animator;

	[Tooltip("Collider of the head; the track or an obstacle touching it is a crash.")]
	[SerializeField]
	private Collider headCollider;

	[Header("Limbs pinned to the ride")]
	[SerializeField]
	private Transform leftHand;
	[SerializeField]
	private Transform rightHand;
	[SerializeField]
	private Transform leftFoot;
	[SerializeField]
	private Transform rightFoot;

	[Tooltip("Ragdoll bodies, kinematic while riding and free after a crash.")]
	[SerializeField]
	private Rigidbody[] ragdollBodies = new Rigidbody[0];

	[HideInInspector]
	public CharacterScriptable CharData;

	[HideInInspector]
	public RideIKController RideIK;

	[HideInInspector]
	public Player Player;

	private bool isInvincible;
	private bool hasCrashed;

	/// <summary>
	/// Set while the shield protects the character: head hits then go to the shield.
	/// </summary>
	public bool IsInvincible
	{
		get { return isInvincible; }
		set { isInvincible = value; }
	}

	private void Awake()
	{
		if (animator == null)
		{
			animator = GetComponentInChildren<Animator>();
		}
	}

	/// <summary>
	/// Takes the skin's data and dresses the model in its materials.
	/// </summary>
	public void Init(CharacterScriptable characterData)
	{
		CharData = characterData;
		if (characterData != null && Skin != null && characterData.Materials != null && characterData.Materials.Length > 0)
		{
			Skin.sharedMaterials = characterData.Materials;
		}
		ResetCharacter();
	}

	/// <summary>
	/// Puts the character in the ride's pose; its limbs follow the ride's IK points from then on.
	/// </summary>
	public void InitIK()
	{
		if (RideIK != null && animator != null)
		{
			animator.SetInteger(ANIMATOR_POSE, (int)RideIK.Pose);
		}
		PinLimbs();
	}

	/// <summary>
	/// Back on the ride after a crash: ragdoll off, no crash recorded.
	/// </summary>
	public void ResetCharacter()
	{
		hasCrashed = false;
		SetRagdoll(false);
	}

	/// <summary>
	/// A blow to the head. Under the shield the level is told the shield took it; otherwise the
	/// character falls off the ride as a ragdoll, once, and the level of the racing player ends the
	/// run.
	/// </summary>
	public void OnHitHead()
	{
		LevelManager levelManager = SingleSceneSingleton<LevelManager>.Exists ? SingleSceneSingleton<LevelManager>.Instance : null;
		bool isRacingPlayer = levelManager != null && Player != null && Player.PhysicalPlayer != null
			&& Player.PhysicalPlayer == levelManager.PhysicalPlayer;

		if (isInvincible)
		{
			if (isRacingPlayer)
			{
				levelManager.OnShieldHit();
			}
			return;
		}

		if (hasCrashed)
		{
			return;
		}

		hasCrashed = true;
		SetRagdoll(true);

		if (isRacingPlayer)
		{
			levelManager.GameOver(GameOverReason.HitHead);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (headCollider == null || collision == null)
		{
			return;
		}

		ContactPoint[] contacts = collision.contacts;
		for (int i = 0; i < contacts.Length; i++)
		{
			if (contacts[i].thisCollider == headCollider && IsCrashSurface(collision.gameObject))
			{
				OnHitHead();
				return;
			}
		}
	}

	private void LateUpdate()
	{
		if (!hasCrashed)
		{
			PinLimbs();
		}
	}

	private static bool IsCrashSurface(GameObject other)
	{
		return other != null && (other.layer == UphillRushHash.LAYER_TRACK || other.layer == UphillRushHash.LAYER_OBSTACLE);
	}

	private void PinLimbs()
	{
		if (RideIK == null)
		{
			return;
		}

		Pin(leftHand, RideIK.LeftHand);
		Pin(rightHand, RideIK.RightHand);
		Pin(leftFoot, RideIK.LeftFoot);
		Pin(rightFoot, RideIK.RightFoot);
	}

	private static void Pin(Transform limb, Transform target)
	{
		if (limb == null || target == null)
		{
			return;
		}

		limb.SetPositionAndRotation(target.position, target.rotation);
	}

	/// <summary>
	/// While riding the animator drives the body and the ragdoll bodies are kinematic; after a
	/// crash the animator stops and the bodies fall freely.
	/// </summary>
	private void SetRagdoll(bool ragdoll)
	{
		if (animator != null)
		{
			animator.enabled = !ragdoll;
		}

		for (int i = 0; i < ragdollBodies.Length; i++)
		{
			if (ragdollBodies[i] != null)
			{
				ragdollBodies[i].isKinematic = !ragdoll;
			}
		}
	}
}
