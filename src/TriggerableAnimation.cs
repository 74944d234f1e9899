/*
 * Plays a legacy Animation when triggered and stops it when the triggered duration ends.
 */
using UnityEngine;

public class TriggerableAnimation : Triggerable
{
    public Animation Animation;

    public override void OnStart()
    {
        Animation.Play();
        Debug.Log("ANIMATE!");
    }

    public override void OnStop()
    {
        Animation.Stop();
    }
}
