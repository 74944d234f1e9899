// Stand-in for the scroller library (EnhancedUI.EnhancedScroller): EnhancedScroller asks its delegate for the cell count, sizes and views, lays the views out in a container under its ScrollRect, recycles them and scrolls over engine time.
using System;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
	/// <summary>
	/// A list of cells along one axis. Nothing is rendered, so every cell counts as visible:
	/// ReloadData asks the delegate for every cell's view and keeps them all active, laid out one
	/// after the other (spacing between them) in a container that becomes the ScrollRect's
	/// content. The scroll position moves that container.
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	public class EnhancedScroller : MonoBehaviour
	{
		public enum ScrollDirectionEnum
		{
			Vertical,
			Horizontal
		}

		public enum CellViewPositionEnum
		{
			Before,
			After
		}

		public enum TweenType
		{
			immediate,
			linear,
			spring,
			easeInQuad,
			easeOutQuad,
			easeInOutQuad,
			easeInCubic,
			easeOutCubic,
			easeInOutCubic,
			easeInQuart,
			easeOutQuart,
			easeInOutQuart,
			easeInQuint,
			easeOutQuint,
			easeInOutQuint,
			easeInSine,
			easeOutSine,
			easeInOutSine,
			easeInExpo,
			easeOutExpo,
			easeInOutExpo,
			easeInCirc,
			easeOutCirc,
			easeInOutCirc,
			easeInBounce,
			easeOutBounce,
			easeInOutBounce,
			easeInBack,
			easeOutBack,
			easeInOutBack,
			easeInElastic,
			easeOutElastic,
			easeInOutElastic
		}

		public ScrollDirectionEnum scrollDirection;

		public float spacing;

		public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;

		public CellViewInstantiated cellViewInstantiated;

		public ScrollerScrolledDelegate scrollerScrolled;

		public ScrollerTweeningChangedDelegate scrollerTweeningChanged;

		private bool initialized;

		private ScrollRect scrollRect;

		private RectTransform container;

		private Transform recycledCellViewContainer;

		private IEnhancedScrollerDelegate scrollerDelegate;

		private readonly SmallList<float> cellViewSizeArray = new SmallList<float>();

		private readonly SmallList<float> cellViewOffsetArray = new SmallList<float>();

		private readonly SmallList<EnhancedScrollerCellView> activeCellViews = new SmallList<EnhancedScrollerCellView>();

		private readonly SmallList<EnhancedScrollerCellView> recycledCellViews = new SmallList<EnhancedScrollerCellView>();

		private float contentSize;

		private float scrollPosition;

		private bool tweening;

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
		/// The object the cell views are children of.
		/// </summary>
		public RectTransform Container
		{
			get { return container; }
		}

		public int NumberOfCells
		{
			get { return cellViewSizeArray.Count; }
		}

		/// <summary>
		/// The size of the scroller's own rect along the scroll axis.
		/// </summary>
		public float ScrollRectSize
		{
			get
			{
				RectTransform rect = transform as RectTransform;
				if (rect == null)
				{
					return 0f;
				}
				return scrollDirection == ScrollDirectionEnum.Vertical ? rect.rect.height : rect.rect.width;
			}
		}

		/// <summary>
		/// How far the content can scroll: its size minus the scroller's.
		/// </summary>
		public float ScrollSize
		{
			get { return Math.Max(0f, contentSize - ScrollRectSize); }
		}

		/// <summary>
		/// 0 at the first cell, ScrollSize at the end; clamped to that range.
		/// </summary>
		public float ScrollPosition
		{
			get { return scrollPosition; }
			set { SetScrollPosition(value); }
		}

		public float NormalizedScrollPosition
		{
			get { return ScrollSize > 0f ? scrollPosition / ScrollSize : 0f; }
		}

		public bool IsTweening
		{
			get { return tweening; }
		}

		public int StartCellViewIndex
		{
			get { return activeCellViews.Count > 0 ? 0 : -1; }
		}

		public int EndCellViewIndex
		{
			get { return activeCellViews.Count - 1; }
		}

		public int StartDataIndex
		{
			get { return StartCellViewIndex; }
		}

		public int EndDataIndex
		{
			get { return EndCellViewIndex; }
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
			if (scrollDirection == ScrollDirectionEnum.Vertical)
			{
				container.anchorMin = new Vector2(0f, 1f);
				container.anchorMax = new Vector2(1f, 1f);
				container.pivot = new Vector2(0.5f, 1f);
			}
			else
			{
				container.anchorMin = new Vector2(0f, 0f);
				container.anchorMax = new Vector2(0f, 1f);
				container.pivot = new Vector2(0f, 0.5f);
			}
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
				float offset = 0f;
				for (int i = 0; i < count; i++)
				{
					float size = scrollerDelegate.GetCellViewSize(this, i);
					cellViewSizeArray.Add(size);
					cellViewOffsetArray.Add(offset);
					offset += size + spacing;
				}
				contentSize = count > 0 ? offset - spacing : 0f;
			}
			Vector2 containerSize = container.sizeDelta;
			if (scrollDirection == ScrollDirectionEnum.Vertical)
			{
				containerSize.y = contentSize;
			}
			else
			{
				containerSize.x = contentSize;
			}
			container.sizeDelta = containerSize;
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
			if (cellViewInstantiated != null)
			{
				cellViewInstantiated(this, cellView);
			}
			return cellView;
		}

		/// <summary>
		/// The active view showing that data index, or null.
		/// </summary>
		public EnhancedScrollerCellView GetCellViewAtDataIndex(int dataIndex)
		{
			for (int i = 0; i < activeCellViews.Count; i++)
			{
				EnhancedScrollerCellView view = activeCellViews[i];
				if (view != null && view.dataIndex == dataIndex)
				{
					return view;
				}
			}
			return null;
		}

		/// <summary>
		/// Where a cell starts (Before) or ends (After) along the scroll axis.
		/// </summary>
		public float GetScrollPositionForDataIndex(int dataIndex, CellViewPositionEnum insertPosition)
		{
			if (cellViewOffsetArray.Count == 0)
			{
				return 0f;
			}
			dataIndex = Mathf.Clamp(dataIndex, 0, cellViewOffsetArray.Count - 1);
			float start = cellViewOffsetArray[dataIndex];
			return insertPosition == CellViewPositionEnum.Before ? start : start + cellViewSizeArray[dataIndex];
		}

		/// <summary>
		/// Scrolls so that the point cellOffset (0: start, 1: end) of the cell sits at the point
		/// scrollerOffset (0: start, 1: end) of the scroller; with useSpacing the spacing around the
		/// cell counts as part of it. Immediate, or over tweenTime seconds of unscaled time with the
		/// given easing; jumpComplete is called when the position is reached.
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
			float cellStart = cellViewOffsetArray[dataIndex];
			float cellSize = cellViewSizeArray[dataIndex];
			if (useSpacing)
			{
				if (dataIndex > 0)
				{
					cellStart -= spacing;
					cellSize += spacing;
				}
				if (dataIndex < cellViewSizeArray.Count - 1)
				{
					cellSize += spacing;
				}
			}
			float target = cellStart + cellSize * cellOffset - scrollerOffset * ScrollRectSize;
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
			tweenRoutine = StartCoroutine(TweenPosition(tweenType, tweenTime, scrollPosition, target, jumpComplete));
		}

		/// <summary>
		/// Recycles the active views and destroys the recycled ones.
		/// </summary>
		public void ClearAll()
		{
			RecycleAllCells();
			ClearRecycled();
		}

		public void ClearRecycled()
		{
			for (int i = 0; i < recycledCellViews.Count; i++)
			{
				if (recycledCellViews[i] != null)
				{
					Destroy(recycledCellViews[i].gameObject);
				}
			}
			recycledCellViews.Clear();
		}

		private void AddCellView(int index)
		{
			EnhancedScrollerCellView cellView = scrollerDelegate.GetCellView(this, index, index);
			if (cellView == null)
			{
				return;
			}
			cellView.cellIndex = index;
			cellView.dataIndex = index;
			cellView.active = true;
			Transform t = cellView.transform;
			t.SetParent(container, false);
			t.localScale = Vector3.one;
			t.SetAsLastSibling();
			RectTransform rect = t as RectTransform;
			float offset = cellViewOffsetArray[index];
			float size = cellViewSizeArray[index];
			if (rect != null)
			{
				if (scrollDirection == ScrollDirectionEnum.Vertical)
				{
					rect.anchorMin = new Vector2(0f, 1f);
					rect.anchorMax = new Vector2(1f, 1f);
					rect.pivot = new Vector2(0.5f, 1f);
					rect.sizeDelta = new Vector2(0f, size);
					rect.anchoredPosition = new Vector2(0f, -offset);
				}
				else
				{
					rect.anchorMin = new Vector2(0f, 0f);
					rect.anchorMax = new Vector2(0f, 1f);
					rect.pivot = new Vector2(0f, 0.5f);
					rect.sizeDelta = new Vector2(size, 0f);
					rect.anchoredPosition = new Vector2(offset, 0f);
				}
			}
			else
			{
				t.localPosition = scrollDirection == ScrollDirectionEnum.Vertical ? new Vector3(0f, -offset, 0f) : new Vector3(offset, 0f, 0f);
			}
			if (!cellView.gameObject.activeSelf)
			{
				cellView.gameObject.SetActive(true);
			}
			activeCellViews.Add(cellView);
			if (cellViewVisibilityChanged != null)
			{
				cellViewVisibilityChanged(cellView);
			}
		}

		private void RecycleAllCells()
		{
			while (activeCellViews.Count > 0)
			{
				EnhancedScrollerCellView cellView = activeCellViews.RemoveEnd();
				if (cellView == null)
				{
					continue;
				}
				recycledCellViews.Add(cellView);
				cellView.transform.SetParent(recycledCellViewContainer, false);
				cellView.dataIndex = 0;
				cellView.cellIndex = 0;
				cellView.active = false;
				if (cellViewVisibilityChanged != null)
				{
					cellViewVisibilityChanged(cellView);
				}
			}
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
				container.anchoredPosition = scrollDirection == ScrollDirectionEnum.Vertical ? new Vector2(0f, value) : new Vector2(-value, 0f);
			}
			if (scrollerScrolled != null)
			{
				float normalized = NormalizedScrollPosition;
				Vector2 val = scrollDirection == ScrollDirectionEnum.Vertical ? new Vector2(0f, 1f - normalized) : new Vector2(normalized, 0f);
				scrollerScrolled(this, val, value);
			}
		}

		private void StopTween()
		{
			if (tweenRoutine != null)
			{
				StopCoroutine(tweenRoutine);
				tweenRoutine = null;
			}
			SetTweening(false);
		}

		private void SetTweening(bool value)
		{
			if (tweening == value)
			{
				return;
			}
			tweening = value;
			if (scrollerTweeningChanged != null)
			{
				scrollerTweeningChanged(this, value);
			}
		}

		private IEnumerator TweenPosition(TweenType tweenType, float time, float start, float end, Action tweenComplete)
		{
			SetTweening(true);
			float elapsed = 0f;
			while (elapsed < time)
			{
				yield return null;
				elapsed += Time.unscaledDeltaTime;
				SetScrollPosition(start + (end - start) * Evaluate(tweenType, Math.Min(1f, elapsed / time)));
			}
			SetScrollPosition(end);
			tweenRoutine = null;
			SetTweening(false);
			if (tweenComplete != null)
			{
				tweenComplete();
			}
		}

		/// <summary>
		/// Progress of a jump at fraction t of its time.
		/// </summary>
		private static float Evaluate(TweenType tweenType, float t)
		{
			if (tweenType == TweenType.spring)
			{
				return 1f - (1f - t) * Mathf.Exp(-5f * t) * Mathf.Cos(3f * Mathf.PI * t);
			}
			return EaseManager.Evaluate(ToEase(tweenType), t, 1f, 1.70158f, 0f);
		}

		private static Ease ToEase(TweenType tweenType)
		{
			switch (tweenType)
			{
				case TweenType.easeInQuad: return Ease.InQuad;
				case TweenType.easeOutQuad: return Ease.OutQuad;
				case TweenType.easeInOutQuad: return Ease.InOutQuad;
				case TweenType.easeInCubic: return Ease.InCubic;
				case TweenType.easeOutCubic: return Ease.OutCubic;
				case TweenType.easeInOutCubic: return Ease.InOutCubic;
				case TweenType.easeInQuart: return Ease.InQuart;
				case TweenType.easeOutQuart: return Ease.OutQuart;
				case TweenType.easeInOutQuart: return Ease.InOutQuart;
				case TweenType.easeInQuint: return Ease.InQuint;
				case TweenType.easeOutQuint: return Ease.OutQuint;
				case TweenType.easeInOutQuint: return Ease.InOutQuint;
				case TweenType.easeInSine: return Ease.InSine;
				case TweenType.easeOutSine: return Ease.OutSine;
				case TweenType.easeInOutSine: return Ease.InOutSine;
				case TweenType.easeInExpo: return Ease.InExpo;
				case TweenType.easeOutExpo: return Ease.OutExpo;
				case TweenType.easeInOutExpo: return Ease.InOutExpo;
				case TweenType.easeInCirc: return Ease.InCirc;
				case TweenType.easeOutCirc: return Ease.OutCirc;
				case TweenType.easeInOutCirc: return Ease.InOutCirc;
				case TweenType.easeInBounce: return Ease.InBounce;
				case TweenType.easeOutBounce: return Ease.OutBounce;
				case TweenType.easeInOutBounce: return Ease.InOutBounce;
				case TweenType.easeInBack: return Ease.InBack;
				case TweenType.easeOutBack: return Ease.OutBack;
				case TweenType.easeInOutBack: return Ease.InOutBack;
				case TweenType.easeInElastic: return Ease.InElastic;
				case TweenType.easeOutElastic: return Ease.OutElastic;
				case TweenType.easeInOutElastic: return Ease.InOutElastic;
				default: return Ease.Linear;
			}
		}
	}
}
