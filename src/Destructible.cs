/*
 * Makes a trigger obstacle that a player's sphere collider either breaks or is stopped by,
 * depending on whether the player's ride is at least as strong. On a break, particles, audio and a
 * blend-shape animation play, the object flies off under gravity through OnUpdate, and its
 * SimpleMotion child pieces scatter with velocities that fall off with distance from the impact.
 * After CleanupDelay seconds, the object is deactivated. ResetComponent restores the pose, the
 * colliders, the effects and the state, so the object can be hit again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Collider))]
public class Destructible : ResettableComponent
{
    /// <summary>
    /// Key for the strength lookup in Start and for LevelManager.OnObstacleDestroyed.
    /// </summary>
    [Header("Destructible")]
    [SerializeField]
    private string Identifier;
    //! STRENGTH : gets overwritten on start by the strength in the data sheet
    [SerializeField]
    private int Strength = 8;
    /// <summary>
    /// When the player's ride is too weak, asks LevelManager to start a UI flow as well as
    /// blocking.
    /// </summary>
    [SerializeField]
    private bool TriggerUIIfNotEnoughStrength; 
    /// <summary>
    /// Seconds between a break and the object being deactivated.
    /// </summary>
    [SerializeField]
    private float CleanupDelay = 5.0f;
    /// <summary>
    /// Fraction of the hitter's rigidbody velocity that the whole object takes on when it breaks.
    /// </summary>
    [SerializeField]
    private float InheritVelocity;
    /// <summary>
    /// Upward speed added to the object's velocity on a break.
    /// </summary>
    [SerializeField]
    private float Jump;
    /// <summary>
    /// Scales the spin that each child gets from the cross product of its direction from the impact
    /// and the force.
    /// </summary>
    [SerializeField]
    private float Spin;
    /// <summary>
    /// Size of the random velocity jitter for each child.
    /// </summary>
    [SerializeField]
    private float RandomImpulse;
    /// <summary>
    /// Size of the random velocity added to the whole object, in any direction.
    /// </summary>
    [SerializeField]
    private float RandomJump;
    /// <summary>
    /// Size of the random angular-velocity jitter for each child.
    /// </summary>
    [SerializeField]
    private float RandomSpin;

    [Header("Animation")]
    [SerializeField]
    private float Multiplier = 1f;
    /// <summary>
    /// Power of the child's distance from the impact used in the falloff divisor.
    /// </summary>
    [SerializeField]
    private float FalloffExponent = 2f;
    /// <summary>
    /// Outward push on each child per unit of force magnitude.
    /// </summary>
    [SerializeField]
    private float Impulse = 1f;
    /// <summary>
    /// Seconds for blend shape 0 to go from weight 0 to weight 100.
    /// </summary>
    [SerializeField]
    private float BlendshapeDuration = 0.2f;

    [Header("Init Simple Motion")]
    [SerializeField]
    private OrbitAxis Axis = OrbitAxis.Y;
    [SerializeField]
    private Vector2 OrbitRange = Vector2.zero;

    [Header("Effects")]
    [SerializeField]
    private string destructibleAudioIdentifier;
    /// <summary>
    /// Lets data serialized under the field name ParticleSystem load into this list.
    /// </summary>
    [FormerlySerializedAs("ParticleSystem")]
    [SerializeField]
    private List<ParticleSystem> particleEffects = new List<ParticleSystem>();

    [SerializeField]
    private SkinnedMeshRenderer BlendedMeshRenderer;

    /// <summary>
    /// Pieces moved on a break; their local start poses are recorded in Awake and restored in
    /// ResetComponent.
    /// </summary>
    [SerializeField]
    private List<SimpleMotion> children = new List<SimpleMotion>();

    [Header("Components")]
    [SerializeField]
    private Collider ownCollider;

    [Header("Colliders")]
    [SerializeField]
    private bool RemoveCollidersAtTrigger;
    [SerializeField]
    private List<Collider> colliders = new List<Collider>();

    /// <summary>
    /// World-space velocity of the whole object after a break, integrated in OnUpdate.
    /// </summary>
    private Vector3 velocity;
    /// <summary>
    /// Set on a break; it gates the flight in OnUpdate and the deactivation after the delay, and
    /// ResetComponent clears it.
    /// </summary>
    private bool isDestroyed;

    private Vector3 startPosition;
    private Quaternion startRotation;
    List<Vector3> childStartPositions = new List<Vector3>();
    List<Quaternion> childStartRotations = new List<Quaternion>();

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    /// <summary>
    /// Records the start pose and gives every child the same random angular velocity about the
    /// chosen axis.
    /// </summary>
    private void Awake()
    {
        if (ownCollider == null)
        {
            ownCollider = GetComponent<Collider>();
        }

        // As a trigger, the first contact reaches OnTriggerEnter; a collider is made solid only
        // when a ride is too weak.
        ownCollider.isTrigger = true;

        startPosition = transform.localPosition;
        startRotation = transform.localRotation;

        // This local shadows the velocity field, which stays zero. A zero OrbitRange gives the
        // children no initial spin.
        Vector3 velocity;
        switch (Axis)
        {
            case OrbitAxis.X:
                velocity = new Vector3(Random.Range(OrbitRange.x, OrbitRange.y), 0, 0);
                break;
            case OrbitAxis.Y:
                velocity = new Vector3(0, Random.Range(OrbitRange.x, OrbitRange.y), 0);
                break;
            default:
                velocity = new Vector3(0, 0, Random.Range(OrbitRange.x, OrbitRange.y));
                break;
        }

        for (int i = 0; i < children.Count; i++)
        {
            SimpleMotion child = children[i];
            if (child == null)
            {
                if (GameController.debugMessagesActive)
                {
                    Debug.LogWarning("No motionscript assign to this destructible! GameObject name : " + name);
                }

                continue;
            }

            childStartPositions.Add(child.transform.localPosition);
            childStartRotations.Add(child.transform.localRotation);

            child.AngularVelocity = velocity;
        }
    }

    /// <summary>
    /// Replaces the inspector Strength with the sheet value; without a data sheet, the inspector
    /// value stays.
    /// </summary>
    void Start()
    {
        if (DataSheet == null)
        {
            return;
        }
        Strength = DataSheet.Destructables.GetStrengthById(Identifier);
    }

    /// <summary>
    /// Simple ballistic step after a break: starting at velocity (0, 5, 0) with gravity −9.81 and
    /// deltaTime 0.02, velocity.y becomes 4.8038 and the object rises about 0.096.
    /// </summary>
    public override void OnUpdate(float deltaTime)
    {
        if (!isDestroyed)
        {
            return;
        }

        if (transform == null)
        {
            return;
        }

        velocity += Physics.gravity * deltaTime;
        transform.position += velocity * deltaTime;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other == null)
        {
            return;
        }

        // User sliding on slope, nothing should happen
        if (other.CompareTag(UphillRushHash.TAG_IGNORE_FORCES) || !(other is SphereCollider))
        {
            return;
        }

        // Particles play for every sphere contact that gets this far, including contacts that end
        // up blocked.
        PlayParticleSystems();

        // While observing, only a ghost player is checked. A weaker ghost ride turns the collider
        // solid, and a break here neither notifies LevelManager nor removes colliders.
        if (GameController.Instance.IsObserving)
        {
            var ghost = other.GetComponent<GhostPlayer>();
            if (ghost == null)
            {
                return;
            }

            if (ghost.RideInstance != null && ghost.RideInstance.Strength < Strength)
            {
                // A solid collider physically stops the ghost; ResetComponent makes it a trigger
                // again.
                ownCollider.isTrigger = false;
                return;
            }
        }
        else
        {
            var player = other.GetComponent<PhysicalPlayer>();
            if (player == null)
            {
                return;
            }

            // A player without a ride skips the strength check and always breaks the object.
            if (player.Ride != null && player.Ride.Strength < Strength)
            {
                if (TriggerUIIfNotEnoughStrength)
                {
                    const int uiToOpen = 1;
                    if (LevelManager.Instance != null)
                    {
                        LevelManager.Instance.StartBetterUIFlow(uiToOpen);
                    }
                }

                // Turning off isTrigger makes the obstacle block the player, and later contacts
                // arrive through OnCollisionEnter.
                ownCollider.isTrigger = false;
                return;
            }

            if (RemoveCollidersAtTrigger)
            {
                for (int i = 0; i < colliders.Count; i++)
                {
                    colliders[i].transform.gameObject.SetActive(false);
                }
            }

            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.OnObstacleDestroyed(Identifier);
            }
        }

        Rigidbody rb = other.attachedRigidbody;
        // Disabled so that no further contact triggers a second break while the object is flying.
        ownCollider.enabled = false;

        if (rb != null)
        {
            // Example: a hitter moving at (0, 0, 10) with InheritVelocity 0.5 gives (0, 0, 5),
            // plus a random vector up to RandomJump long. Without a rigidbody, the previous
            // velocity is kept and only Jump is added.
            velocity = rb.velocity * InheritVelocity + Random.insideUnitSphere * RandomJump;
        }
        velocity.y += Jump;

        isDestroyed = true;

        if (rb != null)
        {
            // Children scatter only when the hitter has a rigidbody to supply the force.
            AnimateChildren(other.transform.position, Multiplier * rb.velocity);
        }

        // Animate blendshape
        if (BlendedMeshRenderer)
        {
            StartCoroutine(BlendshapeOverTime(BlendshapeDuration));
        }

        if (!string.IsNullOrEmpty(destructibleAudioIdentifier))
        {
            AudioController.Play(destructibleAudioIdentifier);
        }

        // Deactivation is delayed so that the flight and the effects can play out first.
        StartCoroutine(DeactivateDelayed());
    }

    /// <summary>
    /// Handles solid contacts, such as those after a too-weak hit made ownCollider solid; outside
    /// observing mode, a weaker player ride can trigger the UI flow again.
    /// </summary>
    private void OnCollisionEnter(Collision collisionData)
    {
        PlayParticleSystems();

        // Only for player collisions
        if (GameController.Instance.IsObserving)
        {
            return;
        }

        PhysicalPlayer player = collisionData.collider.GetComponent<PhysicalPlayer>();
        if (player != null &&
            player.Ride.Strength < Strength)
        {
            if (TriggerUIIfNotEnoughStrength)
            {
                const int uiToOpen = 1;
                LevelManager.Instance.StartBetterUIFlow(uiToOpen);
            }
        }
    }

    private void PlayParticleSystems()
    {
        for (int i = 0; i < particleEffects.Count; i++)
        {
            ParticleSystem effect = particleEffects[i];
            if (effect == null)
            {
                continue;
            }

            // Passing false plays only this system and not its child particle systems.
            effect.Play(false);
        }
    }

    private void StopParticleSystems()
    {
        for (int i = 0; i < particleEffects.Count; i++)
        {
            ParticleSystem effect = particleEffects[i];
            if (effect == null)
            {
                continue;
            }

            effect.Stop(false);
        }
    }

    /// <summary>
    /// The isDestroyed check keeps the object active if ResetComponent ran during the wait.
    /// </summary>
    IEnumerator DeactivateDelayed()
    {
        yield return CoroutineUtil.WaitForSeconds(CleanupDelay);

        if (isDestroyed)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Falloff is 1 / (dist^FalloffExponent + 0.1); with exponent 2, a child 1 unit away gets
    /// 0.909, one 2 units away gets 0.244, and one at the impact point is capped at 10.
    /// </summary>
    void AnimateChildren(Vector3 impactPos, Vector3 force)
    {
        for (int i = 0; i < children.Count; i++)
        {
            SimpleMotion child = children[i];
            if (child == null)
            {
                continue;
            }

            Transform childTransform = child.transform;
            child.enabled = true;

            Vector3 childPos = childTransform.position - impactPos;
            float dist = childPos.magnitude;
            childPos.Normalize();

            float multiplier = 1.0f / (Mathf.Pow(dist, FalloffExponent) + 0.1f);

            // The child's new linear velocity is its current velocity plus an outward push along
            // its direction from the impact and random jitter, all scaled by the falloff.
            var extrinsicTorque = child.velocity;
            extrinsicTorque += childPos * (Impulse * force.magnitude);
            extrinsicTorque += Random.insideUnitSphere * RandomImpulse;
            extrinsicTorque *= multiplier;

            Matrix4x4 worldToLocal = childTransform.worldToLocalMatrix;
            // MultiplyVector ignores translation, so the vector is only rotated and scaled into
            // the child's local frame before being stored.
            extrinsicTorque = worldToLocal.MultiplyVector(extrinsicTorque);

            child.velocity = extrinsicTorque;

            // Children in line with the force get no spin from the cross product, and those to the
            // side spin the most.
            var angular = Vector3.Cross(childPos, force) * Spin;
            angular += Random.insideUnitSphere * RandomSpin;
            angular *= multiplier;

            child.AngularVelocity = childTransform.worldToLocalMatrix.MultiplyVector(angular);
        }
    }

    /// <summary>
    /// The weight rises linearly: with a duration of 0.2, it is 50 after 0.1 seconds. A zero or
    /// negative duration jumps straight to 100, and the loop ends after the frame that reaches 100.
    /// </summary>
    IEnumerator BlendshapeOverTime(float duration)
    {
        var startTime = Time.time;
        var blendFactor = 0.0f;

        do
        {
            if (duration > 0f)
            {
                blendFactor = Mathf.Min((Time.time - startTime) / duration, 1.0f);
            }
            else
            {
                blendFactor = 1.0f;
            }

            BlendedMeshRenderer.SetBlendShapeWeight(0, blendFactor * 100);

            yield return null;
        } while (blendFactor < 1.0f);
    }

    /// <summary>
    /// Restores the object for reuse. A Piece component supplies the placed pose; otherwise the
    /// pose recorded in Awake is used.
    /// </summary>
    public override void ResetComponent()
    {
        Piece pieceComponent = GetComponent<Piece>();
        if ((bool)pieceComponent)
        {
            transform.localPosition = pieceComponent.Data.Position;
            transform.localRotation = pieceComponent.Data.Rotation;
        }
        else
        {
            transform.localPosition = startPosition;
            transform.localRotation = startRotation;
        }

        for (int i = 0; i < children.Count; i++)
        {
            SimpleMotion child = children[i];
            if (child == null)
            {
                Debug.LogWarning("Destructible's motions are not set up correctly! " + name, this);
                continue;
            }
            // Skips children whose start pose was not recorded.
            if (child != null && childStartPositions.Count > i && childStartRotations.Count > i)
            {
                child.Reset(childStartPositions[i], childStartRotations[i]);
            }
        }

        // Reactivate all colliders
        for (int i = 0; i < colliders.Count; i++)
        {
            colliders[i].transform.gameObject.SetActive(true);
        }

        StopParticleSystems();

        if (BlendedMeshRenderer != null)
        {
            BlendedMeshRenderer.SetBlendShapeWeight(0, 0f);
        }
        velocity = Vector3.zero;
        isDestroyed = false;

        if (ownCollider)
        {
            ownCollider.enabled = true;
            ownCollider.isTrigger = true;
        }

        // Undoes the deactivation from DeactivateDelayed.
        gameObject.SetActive(true);
    }
}
