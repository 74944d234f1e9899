// Stand-in for the engine's UI event data (UnityEngine.EventSystems): what a pointer, a move or a
// submit event carries to its handlers. There is no real input: a test makes pointer events
// (StandInCreate) and hands them to the handlers.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		internal BaseEventData()
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0
		}

		private PointerEventData()
		{
		}

		/// <summary>
		/// The stand-in's own, for tests (the engine's input module makes these): a left button
		/// event.
		/// </summary>
		public static PointerEventData StandInCreate(Vector2 position = default, Vector2 delta = default, Vector2 pressPosition = default, Vector2 scrollDelta = default, bool dragging = false)
		{
			return new PointerEventData { position = position, delta = delta, pressPosition = pressPosition, scrollDelta = scrollDelta, dragging = dragging };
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

		public InputButton button
		{
			get { return InputButton.Left; }
		}
	}

	/// <summary>
	/// A move from the input module, which this stand-in has not: none is made.
	/// </summary>
	public class AxisEventData : BaseEventData
	{
		private AxisEventData()
		{
		}
	}
}
