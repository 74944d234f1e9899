/// <summary>
/// A value owned by source that raises onValueChange(oldValue, newValue) when it is set to a
/// different value, or on every set when triggerSameValue is true.
/// </summary>
public class EventVariable<TSource, TValue>
{
	public delegate void ValueChange(TValue oldValue, TValue newValue);

	public event ValueChange onValueChange;

	/// <summary>
	/// The same event as onValueChange, but a handler added here is first called at once with
	/// the current value as both the old and the new value.
	/// </summary>
	public event ValueChange onValueChangeImmediate
	{
		add
		{
			onValueChange += value;
			if (value != null)
			{
				value(currentValue, currentValue);
			}
		}
		remove
		{
			onValueChange -= value;
		}
	}

	private readonly TSource source;

	private readonly bool triggerSameValue;

	private TValue currentValue;

	public EventVariable(TSource source, TValue startValue, bool triggerSameValue = false)
	{
		this.source = source;
		this.triggerSameValue = triggerSameValue;
		currentValue = startValue;
	}

	public virtual TValue value
	{
		get { return currentValue; }
		set
		{
			TValue oldValue = currentValue;
			currentValue = value;
			bool changed = !System.Collections.Generic.EqualityComparer<TValue>.Default.Equals(oldValue, value);
			if ((changed || triggerSameValue) && onValueChange != null)
			{
				onValueChange(oldValue, value);
			}
		}
	}
}
