using EnhancedUI.EnhancedScroller;

/// <summary>
/// A scroller cell that shows one value of type T. Setting data always calls
/// OnValueChanged_Data, since a pooled cell is set again for every item it shows; RefreshCellView
/// redraws the value it holds.
/// </summary>
public abstract class DataDrivenEnhancedCell<T> : EnhancedScrollerCellView
{
	private T cellData;

	public T data
	{
		get { return cellData; }
		set
		{
			T oldValue = cellData;
			cellData = value;
			OnValueChanged_Data(oldValue, value);
		}
	}

	public override void RefreshCellView()
	{
		base.RefreshCellView();
		OnValueChanged_Data(cellData, cellData);
	}

	protected virtual void OnValueChanged_Data(T oldValue, T newValue)
	{
	}
}
