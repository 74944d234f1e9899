/*
 * Plays the assigned particle system and its children on start, and stops them on stop.
 */
using UnityEngine;

public class TriggerableParticleSystem : Triggerable
{
    [SerializeField] public ParticleSystem ParticleSystem;

    public override void OnStart()
    {
        ParticleSystem.Play(true);
    }

    public override void OnStop()
    {
        ParticleSystem.Stop(true);
    }
}
