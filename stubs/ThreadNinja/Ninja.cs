// Stand-in for the threading library (CielaSpike, Thread Ninja): a routine started with StartCoroutineAsync runs as a normal coroutine on the main thread. Ninja.JumpBack and Ninja.JumpToUnity mark where the real library would switch to a worker thread and back; here the routine simply continues at once, so the work between them runs on the main thread, in the same frame.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CielaSpike
{
	/// <summary>
	/// The markers a routine yields to switch threads.
	/// </summary>
	public static class Ninja
	{
		/// <summary>
		/// Marks the switch to a background thread.
		/// </summary>
		public static readonly object JumpBack = new object();

		/// <summary>
		/// Marks the switch back to the main thread.
		/// </summary>
		public static readonly object JumpToUnity = new object();

		internal static bool IsMarker(object value)
		{
			return value == JumpBack || value == JumpToUnity;
		}
	}

	public static class ThreadNinjaMonoBehaviourExtensions
	{
		/// <summary>
		/// Starts the routine as a coroutine of the behaviour; the Jump markers it (or a routine
		/// nested in it) yields are passed over at once, everything else is waited on as a coroutine
		/// waits. Yielding the returned Coroutine waits for the routine to finish.
		/// </summary>
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			return behaviour.StartCoroutine(new MarkerSkippingRoutine(routine));
		}

		/// <summary>
		/// Runs a routine with its nested routines on its own stack, stepping over the Jump markers.
		/// </summary>
		private sealed class MarkerSkippingRoutine : IEnumerator
		{
			private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

			private object current;

			internal MarkerSkippingRoutine(IEnumerator routine)
			{
				stack.Push(routine);
			}

			public object Current
			{
				get { return current; }
			}

			public bool MoveNext()
			{
				while (stack.Count > 0)
				{
					IEnumerator top = stack.Peek();
					if (!top.MoveNext())
					{
						stack.Pop();
						continue;
					}
					object yielded = top.Current;
					if (Ninja.IsMarker(yielded))
					{
						continue;
					}
					if (yielded is IEnumerator && !(yielded is CustomYieldInstruction))
					{
						stack.Push((IEnumerator)yielded);
						continue;
					}
					current = yielded;
					return true;
				}
				current = null;
				return false;
			}

			public void Reset()
			{
			}
		}
	}
}
