// Stand-in for the tween library (DG.Tweening): DOTween, the entry point, and the manager that advances every playing tween each frame over engine time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public delegate void TweenCallback<in T>(T value);

	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}

	/// <summary>
	/// Normal and Late tweens advance once a frame (Late with Normal: the frame loop has no
	/// separate late pass for outside code); Fixed tweens advance once a fixed step.
	/// </summary>
	public enum UpdateType
	{
		Normal,
		Late,
		Fixed
	}

	public enum RotateMode
	{
		Fast,
		FastBeyond360,
		WorldAxisAdd,
		LocalAxisAdd
	}

	public static class DOTween
	{
		/// <summary>
		/// Scales the time of every tween.
		/// </summary>
		public static float timeScale = 1f;

		public static Ease defaultEaseType = Ease.OutQuad;

		public static float defaultEaseOvershootOrAmplitude = 1.70158f;

		public static float defaultEasePeriod = 0f;

		public static bool defaultAutoKill = true;

		public static LoopType defaultLoopType = LoopType.Restart;

		public static UpdateType defaultUpdateType = UpdateType.Normal;

		public static bool defaultTimeScaleIndependent = false;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new ValueTweener<float>(getter, setter, endValue, duration, ValueOps.Float);
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return new ValueTweener<int>(getter, setter, endValue, duration, ValueOps.Int);
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return new ValueTweener<Vector2>(getter, setter, endValue, duration, ValueOps.Vector2);
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return new ValueTweener<Vector3>(getter, setter, endValue, duration, ValueOps.Vector3);
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return new ValueTweener<Color>(getter, setter, endValue, duration, ValueOps.Color);
		}

		/// <summary>
		/// Tweens only the alpha of a color.
		/// </summary>
		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return To(() => getter().a, a =>
			{
				Color c = getter();
				c.a = a;
				setter(c);
			}, endValue, duration);
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		/// <summary>
		/// Kills the playing tweens whose target or id is targetOrId; returns how many.
		/// </summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in TweenManager.Matching(targetOrId))
			{
				t.KillInternal(complete);
				count++;
			}
			return count;
		}

		public static int KillAll(bool complete = false)
		{
			int count = 0;
			foreach (Tween t in TweenManager.All())
			{
				t.KillInternal(complete);
				count++;
			}
			return count;
		}

		public static int Complete(object targetOrId)
		{
			int count = 0;
			foreach (Tween t in TweenManager.Matching(targetOrId))
			{
				if (!t.IsComplete())
				{
					t.Complete();
					count++;
				}
			}
			return count;
		}

		public static int Pause(object targetOrId)
		{
			int count = 0;
			foreach (Tween t in TweenManager.Matching(targetOrId))
			{
				if (t.isPlaying)
				{
					t.Pause();
					count++;
				}
			}
			return count;
		}

		public static int Play(object targetOrId)
		{
			int count = 0;
			foreach (Tween t in TweenManager.Matching(targetOrId))
			{
				if (!t.isPlaying && !t.isComplete)
				{
					t.Play();
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Whether a live tween with that target or id exists (alsoCheckIfIsPlaying: and plays).
		/// </summary>
		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
		{
			foreach (Tween t in TweenManager.Matching(targetOrId))
			{
				if (!alsoCheckIfIsPlaying || t.isPlaying)
				{
					return true;
				}
			}
			return false;
		}

		public static int TotalPlayingTweens()
		{
			int count = 0;
			foreach (Tween t in TweenManager.All())
			{
				if (t.isPlaying)
				{
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Holds the live top-level tweens and advances them: Normal and Late tweens at the start of
	/// each frame by Time.deltaTime (Time.unscaledDeltaTime when independent of the time scale),
	/// Fixed tweens after each fixed step.
	/// </summary>
	internal static class TweenManager
	{
		private static readonly List<Tween> tweens = new List<Tween>();

		private static bool hooked;

		internal static void Add(Tween tween)
		{
			if (!hooked)
			{
				hooked = true;
				EngineLoop.FrameStart += OnFrame;
				EngineLoop.PhysicsStep += OnFixedStep;
			}
			tweens.Add(tween);
		}

		internal static void Remove(Tween tween)
		{
			tweens.Remove(tween);
		}

		internal static List<Tween> All()
		{
			return tweens.FindAll(t => t.active);
		}

		internal static List<Tween> Matching(object targetOrId)
		{
			return tweens.FindAll(t => t.active && targetOrId != null && (Equals(targetOrId, t.target) || Equals(targetOrId, t.id)));
		}

		private static void OnFrame()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.updateType != UpdateType.Fixed)
				{
					t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
				}
			}
		}

		private static void OnFixedStep()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.updateType == UpdateType.Fixed)
				{
					t.Advance(t.isIndependentUpdate ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime);
				}
			}
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);
}
