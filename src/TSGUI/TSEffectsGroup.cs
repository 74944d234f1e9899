using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TSGUI
{
	/// <summary>
	/// What one effect changes on its target.
	/// </summary>
	public enum TSEffectType
	{
		Move,
		Scale,
		Rotate,
		Fade
	}

	/// <summary>
	/// How an effect's progress is shaped over its duration.
	/// </summary>
	public enum TSEffectEase
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		OutBack
	}

	/// <summary>
	/// What a group does when it reaches its end: stop, start again, or turn around.
	/// </summary>
	public enum TSEffectLoop
	{
		None,
		Restart,
		PingPong
	}

	/// <summary>
	/// One tween of a group: it changes its target from one value to another over duration
	/// seconds, after delay seconds. Move, Scale and Rotate (euler angles) work on the local
	/// transform; Fade reads the x of from and to as the alpha of a CanvasGroup.
	/// </summary>
	[Serializable]
	public class TSEffect
	{
		public TSEffectType type;

		/// <summary>
		/// The transform to change; when empty, the group's own.
		/// </summary>
		public Transform target;

		public Vector3 from;

		public Vector3 to = Vector3.one;

		public float delay;

		public float duration = 0.3f;

		public TSEffectEase ease = TSEffectEase.EaseOut;

		[NonSerialized]
		internal CanvasGroup canvasGroup;

		public float EndTime
		{
			get { return Mathf.Max(0f, delay) + Mathf.Max(0f, duration); }
		}

		/// <summary>
		/// Puts the target at the value progress (0 is from, 1 is to) gives.
		/// </summary>
		internal void Apply(float progress)
		{
			if (target == null)
			{
				return;
			}
			float eased = Evaluate(ease, progress);
			switch (type)
			{
			case TSEffectType.Move:
				target.localPosition = Vector3.LerpUnclamped(from, to, eased);
				break;
			case TSEffectType.Scale:
				target.localScale = Vector3.LerpUnclamped(from, to, eased);
				break;
			case TSEffectType.Rotate:
				target.localEulerAngles = Vector3.LerpUnclamped(from, to, eased);
				break;
			case TSEffectType.Fade:
				if (canvasGroup != null)
				{
					canvasGroup.alpha = Mathf.Clamp01(from.x + (to.x - from.x) * eased);
				}
				break;
			}
		}

		/// <summary>
		/// The effect's progress at time seconds after the group started.
		/// </summary>
		internal float ProgressAt(float time)
		{
			if (time <= delay)
			{
				return 0f;
			}
			if (duration <= 0f)
			{
				return 1f;
			}
			return Mathf.Clamp01((time - delay) / duration);
		}

		internal static float Evaluate(TSEffectEase ease, float t)
		{
			t = Mathf.Clamp01(t);
			switch (ease)
			{
			case TSEffectEase.EaseIn:
				return t * t;
			case TSEffectEase.EaseOut:
				return 1f - (1f - t) * (1f - t);
			case TSEffectEase.EaseInOut:
				return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
			case TSEffectEase.OutBack:
			{
				const float overshoot = 1.70158f;
				float shifted = t - 1f;
				return 1f + (overshoot + 1f) * shifted * shifted * shifted + overshoot * shifted * shifted;
			}
			default:
				return t;
			}
		}
	}

	/// <summary>
	/// A group of tween effects played together over engine time. Played forward, every effect
	/// goes from its from value to its to value; played backward, the other way. The group is
	/// done when its last effect has ended (delay plus duration): IsPlaying turns false. A looping
	/// group plays until it is reset.
	/// </summary>
	public class TSEffectsGroup : MonoBehaviour
	{
		[SerializeField] private List<TSEffect> effects = new List<TSEffect>();
		[SerializeField] private TSEffectLoop loop = TSEffectLoop.None;
		[SerializeField] private bool ignoreTimeScale = true;

		private bool initialized;
		private Coroutine playRoutine;

		public bool IsPlaying { get; private set; }

		public bool IsLooping
		{
			get { return loop != TSEffectLoop.None; }
		}

		/// <summary>
		/// Seconds from the start of a play to its end.
		/// </summary>
		public float Duration
		{
			get
			{
				float duration = 0f;
				for (int i = 0; i < effects.Count; i++)
				{
					if (effects[i] != null)
					{
						duration = Mathf.Max(duration, effects[i].EndTime);
					}
				}
				return duration;
			}
		}

		/// <summary>
		/// Resolves the effects' targets once, so the first play starts at once.
		/// </summary>
		public void Init()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;
			for (int i = 0; i < effects.Count; i++)
			{
				TSEffect effect = effects[i];
				if (effect == null)
				{
					continue;
				}
				if (effect.target == null)
				{
					effect.target = transform;
				}
				if (effect.type == TSEffectType.Fade)
				{
					effect.canvasGroup = effect.target.GetComponent<CanvasGroup>();
				}
			}
		}

		/// <summary>
		/// Plays the group forward (from to to) or backward, from the start. Instant, or on an
		/// inactive object (where nothing can run over time), puts every effect at its end at once.
		/// </summary>
		public void Play(bool forward = true, bool instant = false)
		{
			Init();
			StopPlaying();
			if (instant || !isActiveAndEnabled || Duration <= 0f)
			{
				ApplyAll(forward ? 1f : 0f, float.MaxValue);
				return;
			}
			IsPlaying = true;
			playRoutine = StartCoroutine(PlayRoutine(forward));
		}

		/// <summary>
		/// Stops a play and puts every effect back at its start value.
		/// </summary>
		public void ResetTweensManual()
		{
			Init();
			StopPlaying();
			ApplyAll(0f, 0f);
		}

		private void StopPlaying()
		{
			if (playRoutine != null)
			{
				StopCoroutine(playRoutine);
				playRoutine = null;
			}
			IsPlaying = false;
		}

		private IEnumerator PlayRoutine(bool forward)
		{
			float duration = Duration;
			bool direction = forward;
			float elapsed = 0f;
			ApplyAll(direction ? 0f : 1f, 0f, direction);
			while (true)
			{
				yield return null;
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				if (elapsed < duration)
				{
					ApplyAll(direction ? 0f : 1f, elapsed, direction);
					continue;
				}
				ApplyAll(direction ? 1f : 0f, float.MaxValue);
				if (loop == TSEffectLoop.None)
				{
					break;
				}
				elapsed -= duration;
				if (loop == TSEffectLoop.PingPong)
				{
					direction = !direction;
				}
			}
			playRoutine = null;
			IsPlaying = false;
		}

		/// <summary>
		/// At time seconds into a play, going in direction; a fixed value when time is 0 (start)
		/// or float.MaxValue (end).
		/// </summary>
		private void ApplyAll(float fixedProgress, float time, bool direction = true)
		{
			for (int i = 0; i < effects.Count; i++)
			{
				TSEffect effect = effects[i];
				if (effect == null)
				{
					continue;
				}
				if (time <= 0f || time == float.MaxValue)
				{
					effect.Apply(fixedProgress);
					continue;
				}
				float progress = effect.ProgressAt(time);
				effect.Apply(direction ? progress : 1f - progress);
			}
		}
	}
}
