using UnityEngine;

//Component used to take a Triggerable component on an object and reset it
public class ResettableTrigger : ResettableComponent
{
    [SerializeField] private Triggerable trigger;

    /// <summary>
    /// Needs trigger assigned in the inspector; the reset itself is delegated to it.
    /// </summary>
    public override void ResetComponent()
    {
        trigger.OnReset();
    }
}
