/*
 * Plays the named sound through AudioController when triggered and stops it when the effect ends.
 */
using UnityEngine;

public class TriggerableAudio : Triggerable
{
    public string Audio;

    public override void OnStart()
    {
        AudioController.Play(Audio);
    }

    public override void OnStop()
    {
        AudioController.Stop(Audio);
    }
}
