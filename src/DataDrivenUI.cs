using UnityEngine;

/// <summary>
/// A UI element that shows a value of type T: SetData stores it, and OnValueChanged_Data is
/// called with the old and the new value whenever it changes. OnEnableSub and OnDisableSub are
/// the subclasses' OnEnable and OnDisable.
/// </summary>
public abstract class DataDrivenUI<T> : MonoBehaviour
{
	private EventVariable<DataDrivenUI<T>, T> data;

	private EventVariable<DataDrivenUI<T>, T> DataVariable
	{
		get
		{
			if (data == null)
			{
				data = new EventVariable<DataDrivenUI<T>, T>(this, default(T));
				data.onValueChange += OnValueChanged_Data;
			}
			return data;
		}
	}

	public T Data
	{
		get { return DataVariable.value; }
	}

	public void SetData(T value)
	{
		DataVariable.value = value;
	}

	protected virtual void OnValueChanged_Data(T oldValue, T newValue)
	{
	}

	private void OnEnable()
	{
		OnEnableSub();
	}

	private void OnDisable()
	{
		OnDisableSub();
	}

	protected virtual void OnEnableSub()
	{
	}

	protected virtual void OnDisableSub()
	{
	}
}
