/*
 * Plays its sound each time it is activated; resetting deactivates it, so the next activation
 * plays the sound again.
 */
using UnityEngine;

//Simple component for disabling fireworks in run
public class ResettableFireworks : ResettableComponent
{
    [SerializeField] private string SoundEffect;

    protected override void OnEnable()
    {
        base.OnEnable();

        AudioController.Play(SoundEffect);
    }

    public override void ResetComponent()
    {
        gameObject.SetActive(false);
    }
}
