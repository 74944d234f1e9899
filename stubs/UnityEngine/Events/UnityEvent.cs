// Engine stand-in: UnityEngine.Events, the engine's callback delegates and events. The game adds no
// listener to an event, so invoking one calls nothing.
namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public class UnityEvent
	{
		public void Invoke()
		{
		}
	}

	public class UnityEvent<T0>
	{
		public void Invoke(T0 arg0)
		{
		}
	}
}
