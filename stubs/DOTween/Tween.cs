// Stand-in for the tween library (DG.Tweening): Tween, Tweener and Sequence, which move values over engine time with easing, delays, loops and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// A tween's timeline: an optional delay, then duration seconds per loop for loops loops
	/// (-1: forever). Tweens play on creation; a top-level tween is advanced by the manager, a tween
	/// inside a sequence by its sequence.
	/// </summary>
	public abstract class Tween
	{
		public float timeScale = 1f;

		public object id;

		public object target;

		public TweenCallback onPlay;

		public TweenCallback onPause;

		public TweenCallback onRewind;

		public TweenCallback onUpdate;

		public TweenCallback onStepComplete;

		public TweenCallback onComplete;

		public TweenCallback onKill;

		internal TweenCallback onStart;

		internal float duration;

		internal float delay;

		internal int loops = 1;

		internal LoopType loopType = DOTween.defaultLoopType;

		internal Ease easeType = Ease.Unset;

		internal float easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude;

		internal float easePeriod = DOTween.defaultEasePeriod;

		internal bool isIndependentUpdate = DOTween.defaultTimeScaleIndependent;

		internal UpdateType updateType = DOTween.defaultUpdateType;

		internal bool autoKill = DOTween.defaultAutoKill;

		internal bool isRelative;

		internal bool active = true;

		internal bool isPlaying = true;

		internal bool isComplete;

		internal bool startupDone;

		internal bool startFired;

		internal Sequence parent;

		internal float elapsedDelay;

		internal bool delayComplete;

		internal int completedLoops;

		internal float position;

		/// <summary>
		/// Frame times add up with float rounding; a loop or the tween ends when its time is
		/// reached within this.
		/// </summary>
		internal const float TimeEpsilon = 1e-5f;

		protected Tween()
		{
			TweenManager.Add(this);
		}

		internal bool isSequenced
		{
			get { return parent != null; }
		}

		/// <summary>
		/// Length of all loops (infinity for endless loops), without the delay.
		/// </summary>
		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		/// <summary>
		/// Length inside a sequence: the delay and the loops (endless loops count as one).
		/// </summary>
		internal float SequencedLength
		{
			get { return delay + duration * (loops < 0 ? 1 : loops); }
		}

		internal float ElapsedTotal
		{
			get { return completedLoops * duration + position; }
		}

		/// <summary>
		/// Reads the start values; false when the target is gone.
		/// </summary>
		internal abstract bool Startup();

		/// <summary>
		/// Shows the state at position seconds into loop loopIndex.
		/// </summary>
		internal abstract void Render(float loopPosition, int loopIndex);

		/// <summary>
		/// A new loop begins (after loop newLoopIndex - 1 completed).
		/// </summary>
		internal virtual void OnLoopRestart(int newLoopIndex)
		{
		}

		/// <summary>
		/// Goes back to the state before the tween started.
		/// </summary>
		internal virtual void RenderStart()
		{
			if (startupDone)
			{
				Render(0f, 0);
			}
		}

		internal bool TargetIsGone()
		{
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			return !ReferenceEquals(unityTarget, null) && unityTarget == null;
		}

		/// <summary>
		/// One frame of a top-level tween: the delay runs first, then the timeline.
		/// </summary>
		internal void Advance(float deltaTime)
		{
			if (!active || !isPlaying || isSequenced)
			{
				return;
			}
			if (TargetIsGone())
			{
				KillInternal(false);
				return;
			}
			float dt = deltaTime * timeScale * DOTween.timeScale;
			if (!delayComplete)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay)
				{
					return;
				}
				dt = elapsedDelay - delay;
				elapsedDelay = delay;
				delayComplete = true;
			}
			GotoElapsed(ElapsedTotal + dt);
		}

		/// <summary>
		/// Moves the timeline forward to elapsed seconds (loops included), rendering each loop it
		/// passes and calling the step, update and complete callbacks.
		/// </summary>
		internal void GotoElapsed(float elapsed)
		{
			if (!active)
			{
				return;
			}
			if (!startupDone)
			{
				if (!Startup())
				{
					KillInternal(false);
					return;
				}
				startupDone = true;
			}
			if (!startFired)
			{
				startFired = true;
				Call(onStart);
				Call(onPlay);
				if (!active)
				{
					return;
				}
			}
			bool finish = loops >= 0 && elapsed >= FullDuration - TimeEpsilon;
			if (finish)
			{
				elapsed = FullDuration;
			}
			int targetLoop;
			float targetPosition;
			if (duration <= 0f)
			{
				targetLoop = finish ? loops : 0;
				targetPosition = 0f;
			}
			else
			{
				targetLoop = (int)((elapsed + TimeEpsilon) / duration);
				targetPosition = Math.Max(0f, elapsed - targetLoop * duration);
			}
			while (completedLoops < targetLoop && active)
			{
				Render(duration, completedLoops);
				completedLoops++;
				position = 0f;
				if (!finish || completedLoops < targetLoop)
				{
					OnLoopRestart(completedLoops);
				}
				Call(onStepComplete);
			}
			if (!active)
			{
				return;
			}
			if (finish)
			{
				position = 0f;
			}
			else
			{
				Render(targetPosition, completedLoops);
				position = targetPosition;
			}
			Call(onUpdate);
			if (finish && active && !isComplete)
			{
				isComplete = true;
				isPlaying = false;
				Call(onComplete);
				if (autoKill && !isSequenced)
				{
					KillInternal(false);
				}
			}
		}

		/// <summary>
		/// Back to the start of the timeline (delay included), showing the start values.
		/// </summary>
		internal void RewindInternal()
		{
			RenderStart();
			completedLoops = 0;
			position = 0f;
			elapsedDelay = 0f;
			delayComplete = delay <= 0f;
			isComplete = false;
			startFired = false;
		}

		internal void KillInternal(bool complete)
		{
			if (!active)
			{
				return;
			}
			if (complete)
			{
				CompleteInternal();
			}
			active = false;
			isPlaying = false;
			TweenManager.Remove(this);
			OnKilled();
			Call(onKill);
		}

		internal virtual void OnKilled()
		{
		}

		internal void CompleteInternal()
		{
			if (!active || isComplete || loops < 0)
			{
				return;
			}
			delayComplete = true;
			elapsedDelay = delay;
			GotoElapsed(FullDuration);
		}

		internal float Ease01(float loopPosition, int loopIndex)
		{
			float time = loopType == LoopType.Yoyo && loopIndex % 2 == 1 ? duration - loopPosition : loopPosition;
			return EaseManager.Evaluate(easeType, time, duration, easeOvershootOrAmplitude, easePeriod);
		}

		internal static void Call(TweenCallback callback)
		{
			if (callback == null)
			{
				return;
			}
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	/// <summary>
	/// A tween that moves one value from its start to its end value.
	/// </summary>
	public abstract class Tweener : Tween
	{
		internal abstract void SetFrom(bool relative);
	}

	internal sealed class ValueOps
	{
		internal static readonly ValueOps<float> Float = new ValueOps<float>((a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => a - b);

		internal static readonly ValueOps<int> Int = new ValueOps<int>((a, b, t) => (int)Math.Round(a + (b - a) * (double)t), (a, b) => a + b, (a, b) => a - b);

		internal static readonly ValueOps<Vector2> Vector2 = new ValueOps<Vector2>((a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => a - b);

		internal static readonly ValueOps<Vector3> Vector3 = new ValueOps<Vector3>(UnityEngine.Vector3.LerpUnclamped, (a, b) => a + b, (a, b) => a - b);

		internal static readonly ValueOps<Color> Color = new ValueOps<Color>((a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => a - b);

		internal static readonly ValueOps<Quaternion> Quaternion = new ValueOps<Quaternion>(UnityEngine.Quaternion.SlerpUnclamped, (a, b) => b * a, (a, b) => a * UnityEngine.Quaternion.Inverse(b));
	}

	internal sealed class ValueOps<T>
	{
		internal readonly Func<T, T, float, T> lerp;

		internal readonly Func<T, T, T> add;

		internal readonly Func<T, T, T> subtract;

		internal ValueOps(Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> subtract)
		{
			this.lerp = lerp;
			this.add = add;
			this.subtract = subtract;
		}
	}

	/// <summary>
	/// The start value is read through the getter when the tween starts (after its delay); each
	/// update sets the eased value through the setter. Yoyo loops run back, Incremental loops add
	/// the change once per loop.
	/// </summary>
	internal sealed class ValueTweener<T> : Tweener
	{
		private readonly DOGetter<T> getter;

		private readonly DOSetter<T> setter;

		private readonly ValueOps<T> ops;

		private T endValue;

		private T startValue;

		private T changeValue;

		private bool isFrom;

		internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, ValueOps<T> ops)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = Math.Max(0f, duration);
			this.ops = ops;
		}

		internal override bool Startup()
		{
			if (TargetIsGone())
			{
				return false;
			}
			if (isFrom)
			{
				return true;
			}
			try
			{
				startValue = getter();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
			if (isRelative)
			{
				endValue = ops.add(startValue, endValue);
			}
			changeValue = ops.subtract(endValue, startValue);
			return true;
		}

		internal override void Render(float loopPosition, int loopIndex)
		{
			float eased = Ease01(loopPosition, loopIndex);
			T from = startValue;
			T to = endValue;
			if (loopType == LoopType.Incremental && loopIndex > 0)
			{
				for (int i = 0; i < loopIndex; i++)
				{
					from = ops.add(from, changeValue);
					to = ops.add(to, changeValue);
				}
			}
			Set(ops.lerp(from, to, eased));
		}

		internal override void RenderStart()
		{
			if (startupDone)
			{
				Set(startValue);
			}
		}

		private void Set(T value)
		{
			if (TargetIsGone())
			{
				KillInternal(false);
				return;
			}
			try
			{
				setter(value);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				KillInternal(false);
			}
		}

		/// <summary>
		/// The given end value becomes the start, shown at once; the current value becomes the end.
		/// </summary>
		internal override void SetFrom(bool relative)
		{
			if (startupDone || !active)
			{
				return;
			}
			T current = getter();
			startValue = relative || isRelative ? ops.add(current, endValue) : endValue;
			endValue = current;
			changeValue = ops.subtract(endValue, startValue);
			isFrom = true;
			startupDone = true;
			Set(startValue);
		}
	}

	/// <summary>
	/// Tweens, intervals and callbacks placed on one timeline. Its tweens are moved by it; its
	/// callbacks run when the timeline passes their time.
	/// </summary>
	public sealed class Sequence : Tween
	{
		private sealed class Item
		{
			internal float start;

			internal Tween tween;

			internal TweenCallback callback;
		}

		private readonly List<Item> items = new List<Item>();

		private float lastAppendStart;

		private float renderedTime = -1f;

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		internal void AddTween(float atPosition, Tween tween, bool isJoin)
		{
			if (tween == null || !tween.active || tween.isSequenced || tween == this)
			{
				return;
			}
			TweenManager.Remove(tween);
			tween.parent = this;
			tween.autoKill = false;
			tween.isPlaying = true;
			if (tween.loops < 0)
			{
				tween.loops = 1;
			}
			items.Add(new Item { start = atPosition, tween = tween });
			duration = Math.Max(duration, atPosition + tween.SequencedLength);
			if (!isJoin)
			{
				lastAppendStart = atPosition;
			}
		}

		internal void DoAppend(Tween tween)
		{
			float at = duration;
			AddTween(at, tween, false);
		}

		internal void DoJoin(Tween tween)
		{
			AddTween(lastAppendStart, tween, true);
		}

		internal void DoInsert(float atPosition, Tween tween)
		{
			AddTween(Math.Max(0f, atPosition), tween, true);
		}

		internal void DoPrepend(Tween tween)
		{
			if (tween == null || !tween.active || tween.isSequenced)
			{
				return;
			}
			Shift(tween.SequencedLength);
			AddTween(0f, tween, true);
			lastAppendStart = 0f;
		}

		internal void DoAppendInterval(float interval)
		{
			lastAppendStart = duration;
			duration += Math.Max(0f, interval);
		}

		internal void DoPrependInterval(float interval)
		{
			Shift(Math.Max(0f, interval));
		}

		internal void DoInsertCallback(float atPosition, TweenCallback callback)
		{
			items.Add(new Item { start = Math.Max(0f, atPosition), callback = callback });
			duration = Math.Max(duration, atPosition);
		}

		private void Shift(float amount)
		{
			foreach (Item item in items)
			{
				item.start += amount;
			}
			duration += amount;
			lastAppendStart += amount;
		}

		internal override bool Startup()
		{
			return true;
		}

		/// <summary>
		/// Forward: each tween goes to its own time and the callbacks passed run in order. On the
		/// backward half of a Yoyo loop the tweens go back and no callback runs.
		/// </summary>
		internal override void Render(float loopPosition, int loopIndex)
		{
			bool backwards = loopType == LoopType.Yoyo && loopIndex % 2 == 1;
			float time = duration > 0f ? Ease01(loopPosition, loopIndex) * duration : 0f;
			if (backwards)
			{
				for (int i = items.Count - 1; i >= 0; i--)
				{
					Item item = items[i];
					if (item.tween != null)
					{
						Seek(item, time);
					}
				}
				renderedTime = time;
				return;
			}
			List<Item> ordered = new List<Item>(items);
			ordered.Sort((a, b) => a.start.CompareTo(b.start));
			foreach (Item item in ordered)
			{
				if (!active)
				{
					return;
				}
				if (item.tween != null)
				{
					Seek(item, time);
				}
				else if (item.start > renderedTime && item.start <= time)
				{
					Call(item.callback);
				}
			}
			renderedTime = time;
		}

		private static void Seek(Item item, float time)
		{
			Tween t = item.tween;
			if (!t.active)
			{
				return;
			}
			float local = time - item.start - t.delay;
			if (local < t.ElapsedTotal || (local < 0f && t.startFired))
			{
				t.RewindInternal();
				t.isPlaying = true;
			}
			if (local >= 0f && !t.isComplete)
			{
				t.delayComplete = true;
				t.GotoElapsed(local);
			}
		}

		/// <summary>
		/// A Restart or Incremental loop puts the tweens back to their start, last first.
		/// </summary>
		internal override void OnLoopRestart(int newLoopIndex)
		{
			if (loopType == LoopType.Yoyo)
			{
				renderedTime = newLoopIndex % 2 == 1 ? duration : -1f;
				return;
			}
			RewindChildren();
		}

		internal override void RenderStart()
		{
			RewindChildren();
		}

		private void RewindChildren()
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				Tween t = items[i].tween;
				if (t != null && t.active)
				{
					t.RewindInternal();
					t.isPlaying = true;
				}
			}
			renderedTime = -1f;
		}

		internal override void OnKilled()
		{
			foreach (Item item in items)
			{
				if (item.tween != null)
				{
					item.tween.parent = null;
					item.tween.KillInternal(false);
				}
			}
		}
	}
}
