// Stand-in for the scroller library (EnhancedUI.EnhancedScroller): the cell view base class and the delegate through which the scroller asks the game for its cells.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	/// <summary>
	/// A cell shown by the scroller. Views with the same cellIdentifier (prefab data) are
	/// recycled for each other.
	/// </summary>
	public class EnhancedScrollerCellView : MonoBehaviour
	{
		[SerializeField]
		internal string cellIdentifier;

		/// <summary>
		/// Called by EnhancedScroller.RefreshActiveCellViews on each active view.
		/// </summary>
		public virtual void RefreshCellView()
		{
		}
	}

	public interface IEnhancedScrollerDelegate
	{
		int GetNumberOfCells(EnhancedScroller scroller);

		float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

		EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
	}
}
