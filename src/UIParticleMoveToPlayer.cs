/*
 * Scene singleton that spawns a particle emitter at a source transform and sends its particles
 * toward a target. Every overload instantiates the prefab at from.position as a child of this
 * object, sets the target and the per-particle callback, then plays. One overload also sets the
 * emission counts first.
 */
using DG.Tweening;
using UnityEngine;

public class UIParticleMoveToPlayer : SingleSceneSingleton<UIParticleMoveToPlayer>
{
    protected override void Awake()
    {
        SetInstance(this);
    }

    public void PlayParticleFromTo(ParticleToTargetEmitter particlePrefab, Transform from, ParticleToTarget toTarget)
    {
        var newEmitter = Instantiate(particlePrefab, from.position, Quaternion.identity,transform);
        // Uses the target component's own transform, with its OnParticleReachedTarget as the
        // per-particle callback.
        newEmitter.SetTarget(toTarget.transform, toTarget.OnParticleReachedTarget);
        newEmitter.Play();
    }


    public void PlayParticleFromTo(ParticleToTargetEmitter particlePrefab, Transform from, Transform to,System.Action onSingleParticleReachedTarget = null)
    {
        var newEmitter = Instantiate(particlePrefab, from.position, Quaternion.identity, transform);
        newEmitter.SetTarget(to, onSingleParticleReachedTarget);
        newEmitter.Play();
    }

    public void PlayParticleFromTo(ParticleToTargetEmitter particlePrefab, int totalAmount, int amountPerFrame, Transform from, Transform to, System.Action onSingleParticleReachedTarget = null)
    {
        var newEmitter = Instantiate(particlePrefab, from.position, Quaternion.identity, transform);
        // Emission counts are set before SetTarget and Play, so they are in place when playback
        // starts.
        newEmitter.SetEmission(totalAmount, amountPerFrame);
        newEmitter.SetTarget(to, onSingleParticleReachedTarget);
        newEmitter.Play();
    }

    
}
