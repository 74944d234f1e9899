// Engine stand-in: the legacy Animation component with its AnimationStates, AnimationClip and
// WrapMode. Playing states advance their time with the frames; clips have no curves, so nothing
// moves.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		public WrapMode wrapMode { get; set; }

		/// <summary>
		/// Seconds, up to the last key of its curves: a clip has none here.
		/// </summary>
		public float length
		{
			get { return 0f; }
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

		/// <summary>
		/// The state of the clip with that name, or null.
		/// </summary>
		public AnimationState this[string name]
		{
			get { return States().FirstOrDefault(s => s.name == name); }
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

		private static void Stop(AnimationState state)
		{
			state.enabled = false;
			state.time = 0f;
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
