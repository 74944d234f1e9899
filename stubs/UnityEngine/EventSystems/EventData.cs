// Stand-in for the engine's UI event data (UnityEngine.EventSystems): what a pointer, a move or a
// submit event carries to its handlers. A test or the game fills them in; there is no real input.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		/// <summary>
		/// The event system's selected object; setting it selects through the event system.
		/// </summary>
		public GameObject selectedObject
		{
			get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
			set
			{
				if (m_EventSystem != null)
				{
					m_EventSystem.SetSelectedGameObject(value, this);
				}
			}
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			position = Vector2.zero;
			delta = Vector2.zero;
			pressPosition = Vector2.zero;
			scrollDelta = Vector2.zero;
			dragging = false;
			button = InputButton.Left;
		}

		/// <summary>
		/// The pointer's position on the screen, in pixels.
		/// </summary>
		public Vector2 position { get; set; }

		/// <summary>
		/// How far the pointer moved since the last event.
		/// </summary>
		public Vector2 delta { get; set; }

		/// <summary>
		/// Where the pointer was pressed.
		/// </summary>
		public Vector2 pressPosition { get; set; }

		public Vector2 scrollDelta { get; set; }

		public bool dragging { get; set; }

		public InputButton button { get; set; }

		public bool IsScrolling()
		{
			return scrollDelta.sqrMagnitude > 0f;
		}
	}

	/// <summary>
	/// A move from the input module, which this stand-in has not: none is made.
	/// </summary>
	public class AxisEventData : BaseEventData
	{
		private AxisEventData() : base(null)
		{
		}
	}
}
