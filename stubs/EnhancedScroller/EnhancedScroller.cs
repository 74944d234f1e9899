// Stand-in for the scroller library (EnhancedUI.EnhancedScroller): EnhancedScroller asks its delegate for the cell count, sizes and views, lays the views out in a container under its ScrollRect, recycles them and jumps to a cell at once or linearly over engine time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
	/// <summary>
	/// A vertical list of cells. Nothing is rendered, so every cell counts as visible: ReloadData
	/// asks the delegate for every cell's view and keeps them all active, laid out one below the
	/// other in a container that becomes the ScrollRect's content. The scroll position moves that
	/// container.
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	public class EnhancedScroller : MonoBehaviour
	{
		public enum TweenType
		{
			immediate,
			linear
		}

		private bool initialized;

		private ScrollRect scrollRect;

		private RectTransform container;

		private Transform recycledCellViewContainer;

		private IEnhancedScrollerDelegate scrollerDelegate;

		private readonly List<float> cellViewSizeArray = new List<float>();

		private readonly List<float> cellViewOffsetArray = new List<float>();

		private readonly List<EnhancedScrollerCellView> activeCellViews = new List<EnhancedScrollerCellView>();

		private readonly List<EnhancedScrollerCellView> recycledCellViews = new List<EnhancedScrollerCellView>();

		private float contentSize;

		private float scrollPosition;

		private Coroutine tweenRoutine;

		/// <summary>
		/// Asked for the cells on each ReloadData.
		/// </summary>
		public IEnhancedScrollerDelegate Delegate
		{
			get { return scrollerDelegate; }
			set { scrollerDelegate = value; }
		}

		/// <summary>
		/// The ScrollRect on this object, found on Awake.
		/// </summary>
		public ScrollRect ScrollRect
		{
			get { return scrollRect; }
		}

		/// <summary>
		/// The stand-in's own, for tests (the game does not read it): where the list is scrolled to,
		/// 0 at the first cell, ScrollSize at the end.
		/// </summary>
		public float StandInScrollPosition
		{
			get { return scrollPosition; }
		}

		/// <summary>
		/// The height of the scroller's own rect.
		/// </summary>
		private float ScrollRectSize
		{
			get
			{
				RectTransform rect = transform as RectTransform;
				return rect == null ? 0f : rect.rect.height;
			}
		}

		/// <summary>
		/// How far the content can scroll: its size minus the scroller's.
		/// </summary>
		private float ScrollSize
		{
			get { return Math.Max(0f, contentSize - ScrollRectSize); }
		}

		private void Awake()
		{
			Initialize();
		}

		/// <summary>
		/// Finds the ScrollRect and makes the container (the ScrollRect's content) and the
		/// inactive holder of recycled views.
		/// </summary>
		private void Initialize()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;
			scrollRect = GetComponent<ScrollRect>();
			GameObject containerObject = new GameObject("Container", typeof(RectTransform));
			container = (RectTransform)containerObject.transform;
			container.SetParent(transform, false);
			container.anchorMin = new Vector2(0f, 1f);
			container.anchorMax = new Vector2(1f, 1f);
			container.pivot = new Vector2(0.5f, 1f);
			container.sizeDelta = Vector2.zero;
			container.anchoredPosition = Vector2.zero;
			if (scrollRect != null)
			{
				scrollRect.content = container;
			}
			GameObject recycledObject = new GameObject("Recycled Cells", typeof(RectTransform));
			recycledObject.SetActive(false);
			recycledCellViewContainer = recycledObject.transform;
			recycledCellViewContainer.SetParent(transform, false);
		}

		/// <summary>
		/// Recycles the current views, asks the delegate for the count, the sizes and every
		/// cell's view, and scrolls to scrollPositionFactor (0: start, 1: end) of the scroll size.
		/// </summary>
		public void ReloadData(float scrollPositionFactor = 0f)
		{
			Initialize();
			StopTween();
			RecycleAllCells();
			cellViewSizeArray.Clear();
			cellViewOffsetArray.Clear();
			contentSize = 0f;
			if (scrollerDelegate != null)
			{
				int count = scrollerDelegate.GetNumberOfCells(this);
				for (int i = 0; i < count; i++)
				{
					float size = scrollerDelegate.GetCellViewSize(this, i);
					cellViewSizeArray.Add(size);
					cellViewOffsetArray.Add(contentSize);
					contentSize += size;
				}
			}
			container.sizeDelta = new Vector2(container.sizeDelta.x, contentSize);
			for (int i = 0; i < cellViewSizeArray.Count; i++)
			{
				AddCellView(i);
			}
			scrollPosition = -1f;
			SetScrollPosition(Mathf.Clamp01(scrollPositionFactor) * ScrollSize);
		}

		/// <summary>
		/// Calls RefreshCellView on every active view.
		/// </summary>
		public void RefreshActiveCellViews()
		{
			for (int i = 0; i < activeCellViews.Count; i++)
			{
				EnhancedScrollerCellView view = activeCellViews[i];
				if (view != null)
				{
					view.RefreshCellView();
				}
			}
		}

		/// <summary>
		/// A recycled view with the prefab's cellIdentifier, or a new copy of the prefab.
		/// </summary>
		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			Initialize();
			for (int i = 0; i < recycledCellViews.Count; i++)
			{
				EnhancedScrollerCellView recycled = recycledCellViews[i];
				if (recycled == null)
				{
					recycledCellViews.RemoveAt(i);
					i--;
					continue;
				}
				if (recycled.cellIdentifier == cellPrefab.cellIdentifier)
				{
					recycledCellViews.RemoveAt(i);
					return recycled;
				}
			}
			GameObject go = Instantiate(cellPrefab.gameObject, container);
			EnhancedScrollerCellView cellView = go.GetComponent<EnhancedScrollerCellView>();
			cellView.transform.localPosition = Vector3.zero;
			cellView.transform.localRotation = Quaternion.identity;
			return cellView;
		}

		/// <summary>
		/// Scrolls so that the point cellOffset (0: start, 1: end) of the cell sits at the point
		/// scrollerOffset (0: start, 1: end) of the scroller. The cells have no spacing between
		/// them, so useSpacing changes nothing. Immediate, or linearly over tweenTime seconds of
		/// unscaled time; jumpComplete is called when the position is reached.
		/// </summary>
		public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true, TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null)
		{
			Initialize();
			if (cellViewSizeArray.Count == 0)
			{
				if (jumpComplete != null)
				{
					jumpComplete();
				}
				return;
			}
			dataIndex = Mathf.Clamp(dataIndex, 0, cellViewSizeArray.Count - 1);
			float target = cellViewOffsetArray[dataIndex] + cellViewSizeArray[dataIndex] * cellOffset - scrollerOffset * ScrollRectSize;
			target = Mathf.Clamp(target, 0f, ScrollSize);
			StopTween();
			if (tweenType == TweenType.immediate || tweenTime <= 0f || !gameObject.activeInHierarchy)
			{
				SetScrollPosition(target);
				if (jumpComplete != null)
				{
					jumpComplete();
				}
				return;
			}
			tweenRoutine = StartCoroutine(TweenPosition(tweenTime, scrollPosition, target, jumpComplete));
		}

		private void AddCellView(int index)
		{
			EnhancedScrollerCellView cellView = scrollerDelegate.GetCellView(this, index, index);
			if (cellView == null)
			{
				return;
			}
			Transform t = cellView.transform;
			t.SetParent(container, false);
			t.localScale = Vector3.one;
			t.SetAsLastSibling();
			RectTransform rect = t as RectTransform;
			float offset = cellViewOffsetArray[index];
			if (rect != null)
			{
				rect.anchorMin = new Vector2(0f, 1f);
				rect.anchorMax = new Vector2(1f, 1f);
				rect.pivot = new Vector2(0.5f, 1f);
				rect.sizeDelta = new Vector2(0f, cellViewSizeArray[index]);
				rect.anchoredPosition = new Vector2(0f, -offset);
			}
			else
			{
				t.localPosition = new Vector3(0f, -offset, 0f);
			}
			if (!cellView.gameObject.activeSelf)
			{
				cellView.gameObject.SetActive(true);
			}
			activeCellViews.Add(cellView);
		}

		private void RecycleAllCells()
		{
			for (int i = activeCellViews.Count - 1; i >= 0; i--)
			{
				EnhancedScrollerCellView cellView = activeCellViews[i];
				if (cellView != null)
				{
					recycledCellViews.Add(cellView);
					cellView.transform.SetParent(recycledCellViewContainer, false);
				}
			}
			activeCellViews.Clear();
		}

		private void SetScrollPosition(float value)
		{
			value = Mathf.Clamp(value, 0f, ScrollSize);
			if (value == scrollPosition)
			{
				return;
			}
			scrollPosition = value;
			if (container != null)
			{
				container.anchoredPosition = new Vector2(0f, value);
			}
		}

		private void StopTween()
		{
			if (tweenRoutine != null)
			{
				StopCoroutine(tweenRoutine);
				tweenRoutine = null;
			}
		}

		/// <summary>
		/// Moves the scroll position from start to end in a straight line over time seconds.
		/// </summary>
		private IEnumerator TweenPosition(float time, float start, float end, Action tweenComplete)
		{
			float elapsed = 0f;
			while (elapsed < time)
			{
				yield return null;
				elapsed += Time.unscaledDeltaTime;
				SetScrollPosition(start + (end - start) * Math.Min(1f, elapsed / time));
			}
			SetScrollPosition(end);
			tweenRoutine = null;
			if (tweenComplete != null)
			{
				tweenComplete();
			}
		}
	}
}
