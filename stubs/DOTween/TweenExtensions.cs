// Stand-in for the tween library (DG.Tweening): the chained settings (SetEase, SetLoops, SetDelay, OnComplete...), the sequence builders and the control calls (Kill, Complete, Pause...) on tweens.
using DG.Tweening.Core;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.active)
			{
				t.easeType = ease;
			}
			return t;
		}

		/// <summary>
		/// overshoot: the overshoot of Back eases, the amplitude of Elastic eases.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
		{
			if (t != null && t.active)
			{
				t.easeType = ease;
				t.easeOvershootOrAmplitude = overshoot;
			}
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
		{
			if (t != null && t.active)
			{
				t.easeType = ease;
				t.easeOvershootOrAmplitude = amplitude;
				t.easePeriod = period;
			}
			return t;
		}

		/// <summary>
		/// loops: -1 repeats forever. Ignored once the tween has started.
		/// </summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			return SetLoops(t, loops, t == null ? LoopType.Restart : t.loopType);
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t == null || !t.active || t.startupDone && !(t is Sequence))
			{
				return t;
			}
			t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
			t.loopType = loopType;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t == null || !t.active || t.delayComplete && t.startFired)
			{
				return t;
			}
			t.delay = delay < 0f ? 0f : delay;
			t.delayComplete = false;
			return t;
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			return SetUpdate(t, t == null ? UpdateType.Normal : t.updateType, isIndependentUpdate);
		}

		public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween
		{
			return SetUpdate(t, updateType, t != null && t.isIndependentUpdate);
		}

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
		{
			if (t != null && t.active)
			{
				t.updateType = updateType;
				t.isIndependentUpdate = isIndependentUpdate;
			}
			return t;
		}

		public static T SetAutoKill<T>(this T t) where T : Tween
		{
			return SetAutoKill(t, true);
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
		{
			if (t != null && t.active)
			{
				t.autoKill = autoKillOnCompletion;
			}
			return t;
		}

		public static T SetId<T>(this T t, object objectId) where T : Tween
		{
			if (t != null && t.active)
			{
				t.id = objectId;
			}
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			if (t != null && t.active)
			{
				t.target = target;
			}
			return t;
		}

		/// <summary>
		/// The end value is added to the start value (read when the tween starts).
		/// </summary>
		public static T SetRelative<T>(this T t) where T : Tween
		{
			return SetRelative(t, true);
		}

		public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
		{
			if (t != null && t.active && !t.startupDone)
			{
				t.isRelative = isRelative;
			}
			return t;
		}

		/// <summary>
		/// The target jumps to the given end value now and tweens back to where it was.
		/// </summary>
		public static T From<T>(this T t) where T : Tweener
		{
			return From(t, false);
		}

		public static T From<T>(this T t, bool isRelative) where T : Tweener
		{
			if (t != null && t.active)
			{
				t.SetFrom(isRelative);
			}
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onStart = action;
			}
			return t;
		}

		public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onPlay = action;
			}
			return t;
		}

		public static T OnPause<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onPause = action;
			}
			return t;
		}

		public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onRewind = action;
			}
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onUpdate = action;
			}
			return t;
		}

		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onStepComplete = action;
			}
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onComplete = action;
			}
			return t;
		}

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
			{
				t.onKill = action;
			}
			return t;
		}

		/// <summary>
		/// Adds the tween at the end of the sequence.
		/// </summary>
		public static Sequence Append(this Sequence s, Tween t)
		{
			if (s != null && s.active)
			{
				s.DoAppend(t);
			}
			return s;
		}

		/// <summary>
		/// Adds the tween at the start of the sequence, moving everything else later.
		/// </summary>
		public static Sequence Prepend(this Sequence s, Tween t)
		{
			if (s != null && s.active)
			{
				s.DoPrepend(t);
			}
			return s;
		}

		/// <summary>
		/// Adds the tween at the time of the last appended one, so that they play together.
		/// </summary>
		public static Sequence Join(this Sequence s, Tween t)
		{
			if (s != null && s.active)
			{
				s.DoJoin(t);
			}
			return s;
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			if (s != null && s.active)
			{
				s.DoInsert(atPosition, t);
			}
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			if (s != null && s.active)
			{
				s.DoAppendInterval(interval);
			}
			return s;
		}

		public static Sequence PrependInterval(this Sequence s, float interval)
		{
			if (s != null && s.active)
			{
				s.DoPrependInterval(interval);
			}
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			if (s != null && s.active)
			{
				s.DoInsertCallback(s.duration, callback);
			}
			return s;
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			if (s != null && s.active)
			{
				s.DoInsertCallback(atPosition, callback);
			}
			return s;
		}
	}

	public static class TweenExtensions
	{
		/// <summary>
		/// Stops the tween for good (complete: first jumps to its end, calling OnComplete).
		/// </summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null)
			{
				t.KillInternal(complete);
			}
		}

		/// <summary>
		/// Jumps to the end (endless loops: nothing happens).
		/// </summary>
		public static void Complete(this Tween t)
		{
			if (t != null)
			{
				t.CompleteInternal();
			}
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active && t.isPlaying)
			{
				t.isPlaying = false;
				Tween.Call(t.onPause);
			}
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && !t.isPlaying && !t.isComplete)
			{
				t.isPlaying = true;
				if (t.startFired)
				{
					Tween.Call(t.onPlay);
				}
			}
			return t;
		}

		public static void TogglePause(this Tween t)
		{
			if (t == null || !t.active)
			{
				return;
			}
			if (t.isPlaying)
			{
				t.Pause();
			}
			else
			{
				t.Play();
			}
		}

		/// <summary>
		/// Back to the start values and plays again (includeDelay: the delay runs again too).
		/// </summary>
		public static void Restart(this Tween t, bool includeDelay = true)
		{
			if (t == null || !t.active)
			{
				return;
			}
			t.RewindInternal();
			if (!includeDelay)
			{
				t.delayComplete = true;
				t.elapsedDelay = t.delay;
			}
			t.isPlaying = true;
			Tween.Call(t.onRewind);
		}

		/// <summary>
		/// Back to the start values, paused.
		/// </summary>
		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			if (t == null || !t.active)
			{
				return;
			}
			t.RewindInternal();
			if (!includeDelay)
			{
				t.delayComplete = true;
				t.elapsedDelay = t.delay;
			}
			t.isPlaying = false;
			Tween.Call(t.onRewind);
		}

		public static bool IsActive(this Tween t)
		{
			return t != null && t.active;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.active && t.isPlaying;
		}

		public static bool IsComplete(this Tween t)
		{
			return t != null && t.active && t.isComplete;
		}

		/// <summary>
		/// Length without the delay; with loops, -1 for endless ones.
		/// </summary>
		public static float Duration(this Tween t, bool includeLoops = true)
		{
			if (t == null)
			{
				return 0f;
			}
			if (!includeLoops)
			{
				return t.duration;
			}
			return t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;
		}

		/// <summary>
		/// Time played, without the delay (includeLoops false: within the current loop).
		/// </summary>
		public static float Elapsed(this Tween t, bool includeLoops = true)
		{
			if (t == null)
			{
				return 0f;
			}
			if (t.isComplete)
			{
				return includeLoops ? t.duration * t.loops : t.duration;
			}
			return includeLoops ? t.ElapsedTotal : t.position;
		}

		public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
		{
			float full = t.Duration(includeLoops);
			if (t == null || full <= 0f || float.IsInfinity(full))
			{
				return t != null && t.isComplete ? 1f : 0f;
			}
			return t.Elapsed(includeLoops) / full;
		}

		public static float Delay(this Tween t)
		{
			return t == null ? 0f : t.delay;
		}

		public static int CompletedLoops(this Tween t)
		{
			return t == null ? 0 : t.completedLoops;
		}

		/// <summary>
		/// A coroutine can yield this to wait until the tween completes or is killed.
		/// </summary>
		public static UnityEngine.CustomYieldInstruction WaitForCompletion(this Tween t)
		{
			return new UnityEngine.WaitUntil(() => t == null || !t.active || t.isComplete);
		}
	}
}
