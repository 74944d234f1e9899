using UnityEngine;

/// <summary>
/// Start and OnEnable both apply the offset. On first creation OnEnable runs before Start, so it is
/// applied twice, and again on every reactivation.
/// </summary>
[RequireComponent(typeof(Animator))]
public class AnimationCycleOffset : ResettableComponent
{

    public float NormalizedOffset = 0;
    //Info: "CycleOffset" is the name of the parameter as it's defined in the Animator controller.
    public string ParameterName = "CycleOffset";
    Animator Animator;

    //Info: This calls at first frame when object is created
    protected void Start()
    {
        Animator = GetComponent<Animator>();
        ResetAnimation();
    }

    //Info: Called only for this object (where this script attached). This can be used when activating objects etc...
    void OnEnable()
    {
        // Fetched here too because OnEnable runs before Start on first activation.
        Animator = GetComponent<Animator>();
        ResetAnimation();
    }

    public override void ResetComponent()
    {
        ResetAnimation();
    }

    //Info: Apply selected cycle offset
    void ResetAnimation()
    {
        Animator.Rebind(); //Without this, the animator may not catch up to the new offset.
        Animator.SetFloat(ParameterName, NormalizedOffset);
    }

}
