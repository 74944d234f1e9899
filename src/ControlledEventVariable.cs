/// <summary>
/// Wraps EventVariable so that every assigned value first passes through valueCheck. That callback
/// may change or clamp the value before the base setter stores it.
/// </summary>
public class ControlledEventVariable<TSource, TValue> : EventVariable<TSource, TValue>
{
    public delegate TValue ValueCheck(TValue value);

    private readonly ValueCheck valueCheck;

    public ControlledEventVariable(TSource source, TValue startValue, ValueCheck valueCheck, bool triggerSameValue = false) : base(source, startValue, triggerSameValue)
    {
        this.valueCheck = valueCheck;
    }

    public override TValue value
    {
        get { return base.value; }
        set { base.value = valueCheck(value); }
    }
}
