// Engine stand-in: coroutines and the things a coroutine can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>
	/// A running coroutine. Nested routines run on its stack; it resumes according to what the
	/// routine on top last yielded.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;

		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

		internal object waitingOn;

		internal int resumeFrame;

		internal float resumeTime;

		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator root)
		{
			this.owner = owner;
			stack.Push(root);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float waitUntil = -1f;

		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public override bool keepWaiting
		{
			get
			{
				if (waitUntil < 0f)
				{
					waitUntil = Time.realtimeSinceStartup + waitTime;
				}
				bool wait = Time.realtimeSinceStartup < waitUntil;
				if (!wait)
				{
					waitUntil = -1f;
				}
				return wait;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !predicate(); }
		}
	}

	/// <summary>
	/// An operation that finishes on a later frame: a scene or resource load, a web request.
	/// The frame loop calls Update until it reports done.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		private bool doneValue;

		internal float progressValue;

		public bool allowSceneActivation { get; set; } = true;

		private Action<AsyncOperation> completedHandlers;

		/// <summary>
		/// A handler added after completion runs at once.
		/// </summary>
		public event Action<AsyncOperation> completed
		{
			add
			{
				if (doneValue)
				{
					value(this);
				}
				else
				{
					completedHandlers += value;
				}
			}
			remove { completedHandlers -= value; }
		}

		internal AsyncOperation()
		{
			EngineLoop.AddOperation(this);
		}

		public bool isDone
		{
			get { return doneValue; }
		}

		public float progress
		{
			get { return doneValue ? 1f : progressValue; }
		}

		/// <summary>
		/// Called once a frame until the operation completes.
		/// </summary>
		internal virtual void Update()
		{
			Complete();
		}

		internal void Complete()
		{
			if (doneValue)
			{
				return;
			}
			doneValue = true;
			progressValue = 1f;
			if (completedHandlers != null)
			{
				completedHandlers(this);
			}
		}
	}
}
