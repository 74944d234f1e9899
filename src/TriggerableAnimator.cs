/*
 * Drives an Animator as a triggerable effect by pausing and resuming it through its speed. Start
 * records the playing speed, the state length and the state hash, runs the base setup, then
 * freezes the animator unless it is always on. OnStart restores the speed and can restart the
 * state from its beginning. OnStop sets the speed back to zero.
 */
using UnityEngine;

public class TriggerableAnimator : Triggerable
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private bool shouldRestartOnTrigger = false;

    [SerializeField]
    private int animatorStateNameHash;

    private float originalSpeed;

    private void Reset() //Set from editor
    {
        animator = GetComponentInChildren<Animator>();

        if (animator == null && transform.parent != null)
        {
            animator = transform.parent.GetComponentInChildren<Animator>();
        }

        if(animator != null)
        {
            shouldRestartOnTrigger = false;
            animatorStateNameHash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            Duration = animator.GetCurrentAnimatorStateInfo(0).length;
        }
    }

    public override void Start()
    {
        // A zero or negative speed is stored as 1, so that OnStart never resumes into a frozen
        // animator.
        originalSpeed = (animator.speed > 0f) ? animator.speed : 1f;

        if (Duration == 0f)
            Duration = animator.GetCurrentAnimatorStateInfo(0).length;

        if (animatorStateNameHash == 0)
            animatorStateNameHash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;

        // Runs once the speed and state are known, since an always-on piece starts playing here.
        base.Start();

        if(!AlwaysOn)
            OnStop();
    }

    public override void OnReset()
    {
        ResetTrigger();
    }

    void ResetTrigger()
    {
        if (animatorStateNameHash != 0)
        {
            animator.speed = originalSpeed;
            // Rewinds the state to its start at normal speed, then freezes it there until the next
            // trigger.
            animator.Play(animatorStateNameHash, 0, 0f);
            animator.speed = 0;
        }
    }

    public override void OnStart()
    {
        animator.speed = originalSpeed;
        if (shouldRestartOnTrigger)
            animator.Play(animatorStateNameHash, 0, 0f);
    }

    public override void OnStop()
    {
        animator.speed = 0f;
    }
}
