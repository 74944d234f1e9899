// Engine stand-in: AudioListener, AudioSource and AudioClip. Nothing is heard: a source keeps its
// settings and plays its clip on a clock (unscaled time), so it reports playing until the clip's
// length has passed or it is stopped.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int samplesValue;

		private int frequencyValue;

		/// <summary>
		/// A clip without sound (art loaded through Resources is such a placeholder).
		/// </summary>
		private AudioClip()
		{
		}

		/// <summary>
		/// A clip of lengthSamples samples per channel at frequency samples a second.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (lengthSamples <= 0 || channels <= 0 || frequency <= 0)
			{
				Debug.LogError("AudioClip.Create: length, channels and frequency must be larger than 0.");
				return null;
			}
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samplesValue = lengthSamples;
			clip.frequencyValue = frequency;
			return clip;
		}

		/// <summary>
		/// Seconds.
		/// </summary>
		public float length
		{
			get { return frequencyValue > 0 ? samplesValue / (float)frequencyValue : 0f; }
		}
	}

	public sealed class AudioListener : Behaviour
	{
		/// <summary>
		/// The master volume, 0..1.
		/// </summary>
		public static float volume { get; set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField]
		private AudioClip clipValue;

		[SerializeField]
		private float volumeValue = 1f;

		[SerializeField]
		private float pitchValue = 1f;

		[SerializeField]
		private bool loopValue;

		[SerializeField]
		private bool muteValue;

		[SerializeField]
		private bool playOnAwakeValue = true;

		private bool playing;

		private bool paused;

		/// <summary>
		/// Where the clip was (seconds into it) at startClock.
		/// </summary>
		private float startPosition;

		private float startClock;

		private readonly List<float> oneShotEnds = new List<float>();

		private float Clock
		{
			get { return Time.unscaledTime; }
		}

		private float Speed
		{
			get { return Math.Abs(pitchValue); }
		}

		public AudioClip clip
		{
			get { return clipValue; }
			set { clipValue = value; }
		}

		public float volume
		{
			get { return volumeValue; }
			set { volumeValue = Mathf.Clamp01(value); }
		}

		public bool loop
		{
			get { return loopValue; }
			set
			{
				Checkpoint();
				loopValue = value;
			}
		}

		public bool mute
		{
			get { return muteValue; }
			set { muteValue = value; }
		}

		public bool playOnAwake
		{
			get { return playOnAwakeValue; }
			set { playOnAwakeValue = value; }
		}

		/// <summary>
		/// The clip's position in seconds; at the end a clip that does not loop stops.
		/// </summary>
		private float Position
		{
			get
			{
				float position = startPosition;
				if (playing && !paused)
				{
					position += (Clock - startClock) * Speed;
				}
				return position;
			}
		}

		private float Length
		{
			get { return clipValue != null ? clipValue.length : 0f; }
		}

		/// <summary>
		/// Stores the position reached so far, before the clock or speed changes.
		/// </summary>
		private void Checkpoint()
		{
			UpdateEnd();
			startPosition = Position;
			startClock = Clock;
		}

		private void UpdateEnd()
		{
			if (playing && !loopValue && Position >= Length)
			{
				playing = false;
				paused = false;
				startPosition = 0f;
			}
		}

		/// <summary>
		/// True while the clip plays (paused or not counting as not) or a one-shot is sounding.
		/// </summary>
		public bool isPlaying
		{
			get
			{
				UpdateEnd();
				float now = Clock;
				oneShotEnds.RemoveAll(end => end <= now);
				return (playing && !paused) || oneShotEnds.Count > 0;
			}
		}

		/// <summary>
		/// Plays the clip from its start (nothing without a clip).
		/// </summary>
		public void Play()
		{
			if (clipValue == null)
			{
				return;
			}
			playing = true;
			paused = false;
			startPosition = 0f;
			startClock = Clock;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			startPosition = 0f;
			oneShotEnds.Clear();
		}

		/// <summary>
		/// A source set to play on awake plays its clip each time it is enabled.
		/// </summary>
		internal override void OnEnabledByEngine()
		{
			if (playOnAwakeValue && clipValue != null)
			{
				Play();
			}
		}

		internal override void OnDisabledByEngine()
		{
			Stop();
		}
	}
}
