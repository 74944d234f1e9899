// Engine stand-in: AudioListener, AudioSource and AudioClip. Nothing is heard: a source keeps its
// settings and plays its clip on a clock (unscaled time), so it reports playing until the clip's
// length has passed or it is stopped.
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
		public static AudioClip StandInCreate(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (lengthSamples <= 0 || channels <= 0 || frequency <= 0)
			{
				Debug.LogError("AudioClip.StandInCreate: length, channels and frequency must be larger than 0.");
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
		private bool loopValue;

		[SerializeField]
		private bool muteValue;

		[SerializeField]
		private bool playOnAwakeValue = true;

		private bool playing;

		/// <summary>
		/// When the clip started playing, on the clock.
		/// </summary>
		private float startClock;

		private float Clock
		{
			get { return Time.unscaledTime; }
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
				UpdateEnd();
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

		private float Length
		{
			get { return clipValue != null ? clipValue.length : 0f; }
		}

		/// <summary>
		/// At the clip's end a clip that does not loop stops.
		/// </summary>
		private void UpdateEnd()
		{
			if (playing && !loopValue && Clock - startClock >= Length)
			{
				playing = false;
			}
		}

		/// <summary>
		/// True while the clip plays.
		/// </summary>
		public bool isPlaying
		{
			get
			{
				UpdateEnd();
				return playing;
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
			startClock = Clock;
		}

		public void Stop()
		{
			playing = false;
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
