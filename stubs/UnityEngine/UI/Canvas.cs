// Stand-in for the engine's Canvas and CanvasGroup (UnityEngine): the canvas keeps its render
// mode, scale factor, camera and sorting; a canvas group's blocksRaycasts reaches the graphics
// below it. Nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField]
		private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;

		[SerializeField]
		private Camera m_Camera;

		[SerializeField]
		private float m_ScaleFactor = 1f;

		[SerializeField]
		private bool m_OverrideSorting;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}

		/// <summary>
		/// How many screen pixels one canvas unit covers; a nested canvas takes its root's.
		/// </summary>
		public float scaleFactor
		{
			get
			{
				Canvas root = rootCanvas;
				return root == this ? m_ScaleFactor : root.scaleFactor;
			}
			set
			{
				if (value > 0f)
				{
					m_ScaleFactor = value;
				}
			}
		}

		public bool overrideSorting
		{
			get { return m_OverrideSorting; }
			set { m_OverrideSorting = value; }
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Canvas c = ParentCanvas(); c != null; c = c.ParentCanvas())
				{
					root = c;
				}
				return root;
			}
		}

		private Canvas ParentCanvas()
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				Canvas c = t.GetComponent<Canvas>();
				if (c != null && c.isActiveAndEnabled)
				{
					return c;
				}
			}
			return null;
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField]
		private float m_Alpha = 1f;

		[SerializeField]
		private bool m_Interactable = true;

		[SerializeField]
		private bool m_BlocksRaycasts = true;

		/// <summary>
		/// The opacity of everything below the group.
		/// </summary>
		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = value; }
		}

		/// <summary>
		/// Whether the selectables below the group take input; kept as set (there is no input
		/// here).
		/// </summary>
		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		/// <summary>
		/// When false, the graphics below the group do not take raycasts.
		/// </summary>
		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}
	}
}
