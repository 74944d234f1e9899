/*
 * Collects sphere colliders that enter this trigger, unless they carry the ignore-forces tag, and
 * pushes their attached rigidbodies. While IsTriggered is set, FixedUpdate applies a continuous
 * force plus a drag that opposes each body's own velocity. OnStart gives each body one impulse and
 * plays the particles. The push comes either from Force or Impulse transformed by this object's
 * matrix, or from the velocity of the assigned Rigidbody combined with that vector. It acts at the
 * collider's world-space center, or at the body's center of mass when AffectCenterOfMass is set.
 * The trigger callbacks, FixedUpdate and OnStart all share the affected list, and entries that
 * have been destroyed are pruned as it is walked.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class TriggerableForceArea : Triggerable
{
    /// <summary>
    /// LocalXAxis transforms the whole Force or Impulse vector by this object's local-to-world
    /// matrix, not only its X component.
    /// </summary>
    public enum ForceVectorType
    {
        LocalXAxis,
        RelativeVelocity
    }

    [Header("Force Area")]
    [SerializeField] public Rigidbody Rigidbody;
    [SerializeField] public ForceVectorType ForceVector;
    [SerializeField] public bool AffectCenterOfMass;
    /// <summary>
    /// Applied on every physics step while triggered, using ForceMode.Force.
    /// </summary>
    [SerializeField] public Vector3 Force;
    /// <summary>
    /// Applied once per OnStart, using ForceMode.Impulse.
    /// </summary>
    [SerializeField] public Vector3 Impulse;
    /// <summary>
    /// Combined with each affected body's velocity and negated, so it always pushes against that
    /// body's motion.
    /// </summary>
    [SerializeField] public Vector3 Drag;
    [SerializeField] public ParticleSystem ParticleSystem;
    [SerializeField] public Animator Animator;

    /// <summary>
    /// Colliders currently inside the trigger; an entry becomes null once its object is destroyed.
    /// </summary>
    List<Collider> affected = new List<Collider>();

    void FixedUpdate()
    {
        if (!IsTriggered)
            return;

        for (int i = 0; i < affected.Count; i++)
        {
            if (affected[i] == null)
            {
                // Decrementing i makes the next pass revisit the same index, which now holds the
                // following element; removing at 2 from a count of 5 leaves i at 2 with 4 entries.
                affected.RemoveAt(i--);
                continue;
            }

            // Colliders with no rigidbody stay in the list but receive nothing.
            if (affected[i].attachedRigidbody)
            {
                // Center is in the collider's local space, so it is mapped to a world point for
                // AddForceAtPosition.
                Vector3 forcePosition = affected[i].transform.localToWorldMatrix.MultiplyPoint3x4(affected[i].Center());

                if (ForceVector == ForceVectorType.RelativeVelocity)
                {
                    if (Rigidbody)
                    {
                        if (AffectCenterOfMass)
                            affected[i].attachedRigidbody.AddForce(Rigidbody.velocity.Mul(Force), ForceMode.Force);
                        else
                            affected[i].attachedRigidbody.AddForceAtPosition(Rigidbody.velocity.Mul(Force), forcePosition, ForceMode.Force);
                    }
                }
                else
                {
                    if (AffectCenterOfMass)
                        affected[i].attachedRigidbody.AddForce(transform.localToWorldMatrix.MultiplyVector(Force), ForceMode.Force);
                    else
                        affected[i].attachedRigidbody.AddForceAtPosition(transform.localToWorldMatrix.MultiplyVector(Force), forcePosition, ForceMode.Force);
                }

                // Drag is applied in both vector modes, even when RelativeVelocity has no
                // Rigidbody assigned.
                if (AffectCenterOfMass)
                    affected[i].attachedRigidbody.AddForce(-affected[i].attachedRigidbody.velocity.Mul(Drag), ForceMode.Force);
                else
                    affected[i].attachedRigidbody.AddForceAtPosition(-affected[i].attachedRigidbody.velocity.Mul(Drag), forcePosition, ForceMode.Force);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only sphere colliders count; OnTriggerExit uses the same filter so that adds and
        // removals stay matched.
        if (other.CompareTag(UphillRushHash.TAG_IGNORE_FORCES) || !(other is SphereCollider))
            return;

        affected.Add(other);

        // The animation fires once for every qualifying collider that enters.
        if (Animator)
            Animator.SetTrigger(UphillRushHash.ANIMATION_ANIMATION);
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(UphillRushHash.TAG_IGNORE_FORCES) || !(other is SphereCollider))
            return;

        affected.Remove(other);
    }

    /// <summary>
    /// Mirrors FixedUpdate but applies Impulse once, adds no drag and does not check IsTriggered.
    /// </summary>
    public override void OnStart()
    {
        for (int i = 0; i < affected.Count; i++)
        {
            if (affected[i] == null)
            {
                affected.RemoveAt(i--);
                continue;
            }
            if (affected[i].attachedRigidbody)
            {
                Vector3 forcePosition = affected[i].transform.localToWorldMatrix.MultiplyPoint3x4(affected[i].Center());

                if (ForceVector == ForceVectorType.RelativeVelocity)
                {
                    if (Rigidbody)
                    {
                        if (AffectCenterOfMass)
                            affected[i].attachedRigidbody.AddForce(Rigidbody.velocity.Mul(Impulse), ForceMode.Impulse);
                        else
                            affected[i].attachedRigidbody.AddForceAtPosition(Rigidbody.velocity.Mul(Impulse), forcePosition, ForceMode.Impulse);
                    }
                }
                else
                {
                    if (AffectCenterOfMass)
                        affected[i].attachedRigidbody.AddForce(transform.localToWorldMatrix.MultiplyVector(Impulse), ForceMode.Impulse);
                    else
                        affected[i].attachedRigidbody.AddForceAtPosition(transform.localToWorldMatrix.MultiplyVector(Impulse), forcePosition, ForceMode.Impulse);
                }
            }
        }

        if (ParticleSystem)
            ParticleSystem.Play();
    }

    public override void OnStop()
    {
        if (ParticleSystem)
            ParticleSystem.Stop();
    }
}
