/*
 * Advances a looping animation clip by distance travelled rather than by time. Start sets the
 * clip's playback speed to zero, and OnUpdate adds deltaTime × speed ÷ unitDistance to its
 * normalized time. Speed is the player's track speed while grounded or submerged and decays
 * exponentially in the air; with no player, it is this transform's own forward movement.
 */
using UnityEngine;

public class BicycleAnimationController : UpdatableMonoBehaviour
{
    [SerializeField]
    private Animation animationComponent;

    [SerializeField]
    private PhysicalPlayer physicalPlayer;

    [SerializeField]
    [Tooltip("0 means no limits")]
    private float maxAnimSpeed = 0;

    #region Tweakables

    [Header("Tweakables")]
    [SerializeField]
    private float unitDistance = 1;

    [SerializeField]
    private float slowDownInAir = 1;

    #endregion

    private float speed;

    private Vector3 previousPosition;

    private void Awake()
    {
        if (animationComponent == null)
        {
            animationComponent = GetComponent<Animation>();
        }
    }

    private void Start()
    {
        if (animationComponent == null)
        {
            return;
        }

        if (physicalPlayer == null)
        {
            physicalPlayer = GetComponentInParent<PhysicalPlayer>();
        }

        // With playback speed zero, the clip moves only when OnUpdate pushes its normalized time.
        animationComponent[animationComponent.clip.name].speed = 0f;
    }

    public override void OnUpdate(float deltaTime)
    {
        if (animationComponent == null)
        {
            return;
        }

        if (animationComponent && unitDistance != 0)
        {
            if (physicalPlayer && (physicalPlayer.ContactPoints > 0 || physicalPlayer.Submersion > 0))
            {
                speed = physicalPlayer.SpeedRelativeToTrack;
            }
            else
            {
                if (physicalPlayer == null)
                {
                    // previousPosition starts at the zero vector, so the first measurement is
                    // taken from the origin.
                    speed = Vector3.Dot((transform.position - previousPosition) / deltaTime, transform.forward);
                    previousPosition = transform.position;
                }
                else
                {
                    // Example: with slowDownInAir 1, each second in the air multiplies the last
                    // speed by e^-1, about 0.37.
                    speed *= Mathf.Exp(-deltaTime * slowDownInAir);
                }
            }
            if (maxAnimSpeed != 0 && Mathf.Abs(speed) > maxAnimSpeed)
            {
                speed = Mathf.Clamp(speed, -maxAnimSpeed, maxAnimSpeed);
            }
            // Example: speed 5, unitDistance 2 and deltaTime 0.02 add 0.05, so one full clip cycle
            // plays per 2 units travelled.
            float animDeltaTime = deltaTime * speed / unitDistance;
            // Guards the no-player branch, where a zero deltaTime divides by zero and would
            // corrupt the clip time.
            if (float.IsNaN(animDeltaTime) || float.IsInfinity(animDeltaTime))
            {
                return;
            }
            animationComponent[animationComponent.clip.name].normalizedTime += animDeltaTime;
        }
    }
}
