// Engine stand-in: the legacy Animation component with its AnimationStates, AnimationClip and
// WrapMode. Playing states advance their time with the frames; the clips' curves are kept, not
// applied to the objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		private readonly Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();

		public WrapMode wrapMode { get; set; }

		public float frameRate { get; set; } = 60f;

		public bool legacy { get; set; }

		/// <summary>
		/// Seconds, up to the last key of its curves.
		/// </summary>
		public float length
		{
			get
			{
				float end = 0f;
				foreach (AnimationCurve curve in curves.Values)
				{
					if (curve.length > 0)
					{
						end = Mathf.Max(end, curve[curve.length - 1].time);
					}
				}
				return end;
			}
		}

		/// <summary>
		/// Sets the curve that animates the property of the component type on the object at the
		/// path; a null curve removes it.
		/// </summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			string key = relativePath + "|" + (type != null ? type.FullName : string.Empty) + "|" + propertyName;
			if (curve == null)
			{
				curves.Remove(key);
			}
			else
			{
				curves[key] = curve;
			}
		}

		public void ClearCurves()
		{
			curves.Clear();
		}
	}

	public sealed class AnimationState
	{
		private readonly AnimationClip stateClip;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			stateClip = clip;
			wrapMode = clip.wrapMode;
		}

		public string name { get; set; }

		public AnimationClip clip
		{
			get { return stateClip; }
		}

		/// <summary>
		/// True while the state plays.
		/// </summary>
		public bool enabled { get; set; }

		public float speed { get; set; } = 1f;

		public float weight { get; set; }

		public WrapMode wrapMode { get; set; }

		/// <summary>
		/// Seconds into the clip.
		/// </summary>
		public float time { get; set; }

		public float length
		{
			get { return stateClip.length; }
		}

		/// <summary>
		/// The time as a fraction of the clip's length.
		/// </summary>
		public float normalizedTime
		{
			get
			{
				float clipLength = length;
				return clipLength > 0f ? time / clipLength : 0f;
			}
			set { time = value * length; }
		}

		/// <summary>
		/// A state that plays once stops and rewinds at its end; the others play on.
		/// </summary>
		internal void Advance(float deltaTime)
		{
			if (!enabled)
			{
				return;
			}
			time += deltaTime * speed;
			bool once = wrapMode == WrapMode.Once || wrapMode == WrapMode.Default;
			if (once && (time >= length || time < 0f))
			{
				enabled = false;
				weight = 0f;
				time = 0f;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		private static readonly List<Animation> live = new List<Animation>();

		[SerializeField]
		private AnimationClip m_Animation;

		private readonly List<AnimationState> states = new List<AnimationState>();

		static Animation()
		{
			EngineLoop.FrameStart += AdvanceAll;
		}

		public Animation()
		{
			live.Add(this);
		}

		/// <summary>
		/// The default clip, which Play() plays.
		/// </summary>
		public AnimationClip clip
		{
			get { return m_Animation; }
			set { m_Animation = value; }
		}

		public bool isPlaying
		{
			get { return States().Any(s => s.enabled); }
		}

		/// <summary>
		/// The state of the clip with that name, or null.
		/// </summary>
		public AnimationState this[string name]
		{
			get { return States().FirstOrDefault(s => s.name == name); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				Debug.LogError("AddClip: clip is null");
				return;
			}
			AnimationState existing = this[newName];
			if (existing != null)
			{
				states.Remove(existing);
			}
			states.Add(new AnimationState(newName, clip));
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = this[name];
			return state != null ? state.clip : null;
		}

		public int GetClipCount()
		{
			return States().Count;
		}

		/// <summary>
		/// Plays the default clip.
		/// </summary>
		public bool Play()
		{
			if (m_Animation == null)
			{
				return false;
			}
			return Play(m_Animation.name);
		}

		/// <summary>
		/// Plays the named state and stops the others; a state that is already playing keeps its
		/// time.
		/// </summary>
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState state in States())
			{
				if (state != target && state.enabled)
				{
					Stop(state);
				}
			}
			target.enabled = true;
			target.weight = 1f;
			return true;
		}

		/// <summary>
		/// Stops every state and rewinds it.
		/// </summary>
		public void Stop()
		{
			foreach (AnimationState state in States())
			{
				Stop(state);
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				Stop(state);
			}
		}

		private static void Stop(AnimationState state)
		{
			state.enabled = false;
			state.weight = 0f;
			state.time = 0f;
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public IEnumerator GetEnumerator()
		{
			return States().GetEnumerator();
		}

		/// <summary>
		/// The states, with one for the default clip under its name.
		/// </summary>
		private List<AnimationState> States()
		{
			if (m_Animation != null && !states.Any(s => s.clip == m_Animation))
			{
				states.Add(new AnimationState(m_Animation.name, m_Animation));
			}
			return states;
		}

		private static void AdvanceAll()
		{
			live.RemoveAll(a => a.isDestroyed);
			foreach (Animation animation in live.ToArray())
			{
				if (animation.isActiveAndEnabled)
				{
					foreach (AnimationState state in animation.States().ToArray())
					{
						state.Advance(Time.deltaTime);
					}
				}
			}
		}
	}
}
