// Engine stand-in: the frame loop that the engine runs and that the start or a test drives here.
// Each frame advances time by a fixed step, so runs repeat; it runs new components' Start,
// FixedUpdate (and the physics step), Update, coroutines, LateUpdate, end-of-frame waits, then
// the destroys that are due.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>
		/// Seconds of unscaled time that one frame lasts.
		/// </summary>
		internal const float FrameStep = 0.02f;

		/// <summary>
		/// Longest a frame waits, in wall-clock seconds, for outside work (web requests) that is
		/// still running when it starts.
		/// </summary>
		internal const float MaxBlockingSeconds = 30f;

		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		private static readonly List<Coroutine> coroutines = new List<Coroutine>();

		private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();

		private static readonly List<Func<bool>> blockers = new List<Func<bool>>();

		private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();

		private static bool inEndOfFrame;

		private static int fixedStepCount;

		/// <summary>
		/// Raised once a fixed step, after FixedUpdate: the physics step.
		/// </summary>
		internal static event Action PhysicsStep;

		/// <summary>
		/// Raised at the start of each frame, before Start and the updates (input, rendering...).
		/// </summary>
		internal static event Action FrameStart;

		/// <summary>
		/// Raised after LateUpdate, before the end-of-frame waits: where the engine lays out and
		/// rebuilds its canvases before rendering.
		/// </summary>
		internal static event Action FrameEnd;

		/// <summary>
		/// Raised after FrameEnd, when the engine renders its cameras.
		/// </summary>
		internal static event Action FrameRender;

		private static readonly List<Action> nextFrame = new List<Action>();

		/// <summary>
		/// Runs the action at the start of the next frame: how the stand-ins of outside services
		/// answer later, as those services do. An exception in one is logged and the others run.
		/// </summary>
		internal static void OnNextFrame(Action action)
		{
			nextFrame.Add(action);
		}

		private static void RunNextFrameActions()
		{
			Action[] due = nextFrame.ToArray();
			nextFrame.Clear();
			foreach (Action action in due)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void Register(MonoBehaviour behaviour)
		{
			behaviours.Add(behaviour);
		}

		internal static void AddOperation(AsyncOperation operation)
		{
			operations.Add(operation);
		}

		/// <summary>
		/// A frame does not start while one of these reports false (up to MaxBlockingSeconds), so
		/// outside work finishes within a frame and runs repeat.
		/// </summary>
		internal static void AddBlocker(Func<bool> isFinished)
		{
			lock (blockers)
			{
				blockers.Add(isFinished);
			}
		}

		/// <summary>
		/// Runs one frame.
		/// </summary>
		public static void Step()
		{
			WaitForBlockers();
			Time.Advance(FrameStep);
			inEndOfFrame = false;
			RunNextFrameActions();
			if (FrameStart != null)
			{
				FrameStart();
			}

			foreach (AsyncOperation op in operations.ToArray())
			{
				if (!op.isDone)
				{
					op.Update();
				}
				if (op.isDone)
				{
					operations.Remove(op);
				}
			}

			RunStarts();

			while (Time.fixedTimeAsDouble + Time.fixedDeltaTime <= Time.timeAsDouble + 1e-5)
			{
				Time.BeginFixedStep();
				SendToStarted("FixedUpdate");
				if (PhysicsStep != null)
				{
					PhysicsStep();
				}
				fixedStepCount++;
				Time.EndFixedStep();
				ResumeCoroutines(c => c.waitingOn is WaitForFixedUpdate && fixedStepCount >= c.resumeFrame);
			}

			SendToStarted("Update");

			ResumeCoroutines(IsReadyInUpdate);

			SendToStarted("LateUpdate");

			if (FrameEnd != null)
			{
				FrameEnd();
			}
			if (FrameRender != null)
			{
				FrameRender();
			}

			inEndOfFrame = true;
			ResumeCoroutines(c => c.waitingOn is WaitForEndOfFrame && Time.frameCount >= c.resumeFrame);
			inEndOfFrame = false;

			RunDestroys();
		}

		/// <summary>
		/// Runs the given number of frames.
		/// </summary>
		public static void StandInRun(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		/// <summary>
		/// Runs frames until done reports true (checked before each frame) or maxFrames have run.
		/// Returns whether done was reached.
		/// </summary>
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
				{
					return true;
				}
				Step();
			}
			return done();
		}

		/// <summary>
		/// Sends a message with one argument (OnApplicationFocus, OnApplicationPause...) to every
		/// live behaviour, as the engine does when the application's state changes.
		/// </summary>
		public static void StandInSendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour b in Live())
			{
				if (b.isActiveAndEnabled)
				{
					Messages.Send(b, message, args);
				}
			}
		}

		/// <summary>
		/// Sends a frame message (FixedUpdate, Update, LateUpdate) to every active and enabled
		/// behaviour whose Start has run.
		/// </summary>
		private static void SendToStarted(string message)
		{
			foreach (MonoBehaviour b in Live())
			{
				if (b.isActiveAndEnabled && b.started)
				{
					Messages.Send(b, message, new object[0]);
				}
			}
		}

		private static List<MonoBehaviour> Live()
		{
			behaviours.RemoveAll(b => b.isDestroyed);
			return behaviours.ToList();
		}

		private static void WaitForBlockers()
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (true)
			{
				lock (blockers)
				{
					blockers.RemoveAll(b => b());
					if (blockers.Count == 0)
					{
						return;
					}
				}
				if (watch.Elapsed.TotalSeconds > MaxBlockingSeconds)
				{
					lock (blockers)
					{
						blockers.Clear();
					}
					return;
				}
				Thread.Sleep(1);
			}
		}

		private static void RunStarts()
		{
			foreach (MonoBehaviour b in Live())
			{
				if (!b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					Messages.Send(b, "Start", new object[0], result =>
					{
						IEnumerator routine = result as IEnumerator;
						if (routine != null && !b.isDestroyed && b.gameObject.activeInHierarchy)
						{
							StartCoroutine(b, routine);
						}
					});
				}
			}
		}

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null)
			{
				Finish(routine);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToArray())
			{
				Finish(c);
			}
		}

		private static void Finish(Coroutine c)
		{
			c.done = true;
			c.stack.Clear();
			coroutines.Remove(c);
		}

		private static bool IsReadyInUpdate(Coroutine c)
		{
			object w = c.waitingOn;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate || Time.frameCount < c.resumeFrame)
			{
				return false;
			}
			if (w is WaitForSeconds)
			{
				return Time.time >= c.resumeTime;
			}
			if (w is CustomYieldInstruction)
			{
				return !((CustomYieldInstruction)w).keepWaiting;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).done;
			}
			if (w is AsyncOperation)
			{
				return ((AsyncOperation)w).isDone;
			}
			return true;
		}

		private static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done)
				{
					continue;
				}
				if (c.owner.isDestroyed || !c.owner.gameObject.activeInHierarchy)
				{
					Finish(c);
					continue;
				}
				if (ready(c))
				{
					Advance(c);
				}
			}
		}

		/// <summary>
		/// Runs the routine on top of the stack until it yields something to wait on. A nested
		/// routine is pushed and runs at once; a finished one hands back to its parent.
		/// </summary>
		private static void Advance(Coroutine c)
		{
			while (!c.done && c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.done)
				{
					return;
				}
				if (!moved)
				{
					c.stack.Pop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator && !(yielded is CustomYieldInstruction))
				{
					c.stack.Push((IEnumerator)yielded);
					continue;
				}
				c.waitingOn = yielded;
				c.resumeFrame = Time.frameCount + 1;
				if (yielded is WaitForSeconds)
				{
					c.resumeTime = Time.time + ((WaitForSeconds)yielded).seconds;
				}
				else if (yielded is WaitForEndOfFrame)
				{
					c.resumeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				}
				else if (yielded is WaitForFixedUpdate)
				{
					c.resumeFrame = fixedStepCount + 1;
				}
				return;
			}
			if (!c.done)
			{
				Finish(c);
			}
		}

		#endregion

		#region Destroy

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		private static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> entry in destroys.ToArray())
			{
				if (entry.Value <= Time.time)
				{
					destroys.Remove(entry);
					if (entry.Key)
					{
						DestroyNow(entry.Key);
					}
				}
			}
		}

		/// <summary>
		/// A game object goes with its children: enabled behaviours get OnDisable, awoken ones
		/// OnDestroy, then all compare equal to null.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> subtree = go.Subtree();
				foreach (GameObject g in subtree)
				{
					foreach (Component c in g.ComponentList.ToArray())
					{
						DisableForDestroy(c);
					}
				}
				foreach (GameObject g in subtree)
				{
					foreach (Component c in g.ComponentList.ToArray())
					{
						SendDestroy(c);
						c.isDestroyed = true;
					}
				}
				go.transform.DetachFromParent();
				SceneManagement.SceneManager.RemoveRoot(go);
				foreach (GameObject g in subtree)
				{
					g.isDestroyed = true;
					GameObject.Forget(g);
				}
				return;
			}
			Component component = obj as Component;
			if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				}
				DisableForDestroy(component);
				SendDestroy(component);
				component.isDestroyed = true;
				component.gameObject.RemoveComponent(component);
				return;
			}
			obj.isDestroyed = true;
		}

		private static void DisableForDestroy(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null)
			{
				b.RunDisable();
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopAllCoroutines(mb);
			}
		}

		private static void SendDestroy(Component c)
		{
			if (c.awoken && c is MonoBehaviour && !c.isDestroyed)
			{
				Messages.Send(c, "OnDestroy", new object[0]);
			}
		}

		#endregion
	}
}
