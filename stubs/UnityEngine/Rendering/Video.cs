// Engine stand-in: UnityEngine.Video's VideoPlayer and VideoClip. Nothing is decoded or shown: a
// player prepares on the next frame (raising prepareCompleted), then plays on unscaled time,
// looping or stopping at the clip's end.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
	public enum VideoSource
	{
		VideoClip = 0
	}

	public sealed class VideoClip : Object
	{
		private ulong frameCountValue;

		private double frameRateValue;

		/// <summary>
		/// A clip without frames (art loaded through Resources is such a placeholder).
		/// </summary>
		private VideoClip()
		{
		}

		/// <summary>
		/// Seconds.
		/// </summary>
		public double length
		{
			get { return frameRateValue > 0.0 ? frameCountValue / frameRateValue : 0.0; }
		}
	}

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		private static readonly List<VideoPlayer> players = new List<VideoPlayer>();

		private static bool hooked;

		[SerializeField]
		private VideoSource sourceValue = VideoSource.VideoClip;

		[SerializeField]
		private VideoClip clipValue;

		[SerializeField]
		private string urlValue = string.Empty;

		[SerializeField]
		private bool playOnAwakeValue = true;

		[SerializeField]
		private bool isLoopingValue;

		[SerializeField]
		private float playbackSpeedValue = 1f;

		[SerializeField]
		private RenderTexture targetTextureValue;

		private bool prepared;

		/// <summary>
		/// The frame a Prepare was asked in, or -1 when none is pending.
		/// </summary>
		private int prepareFrame = -1;

		private bool playing;

		private double timeValue;

		public event EventHandler prepareCompleted;

		public VideoSource source
		{
			get { return sourceValue; }
			set
			{
				if (sourceValue != value)
				{
					sourceValue = value;
					ContentChanged();
				}
			}
		}

		public VideoClip clip
		{
			get { return clipValue; }
			set
			{
				if (!ReferenceEquals(clipValue, value))
				{
					clipValue = value;
					ContentChanged();
				}
			}
		}

		public bool playOnAwake
		{
			get { return playOnAwakeValue; }
			set { playOnAwakeValue = value; }
		}

		public bool isLooping
		{
			get { return isLoopingValue; }
			set { isLoopingValue = value; }
		}

		public RenderTexture targetTexture
		{
			get { return targetTextureValue; }
			set { targetTextureValue = value; }
		}

		public bool isPrepared
		{
			get { return prepared; }
		}

		/// <summary>
		/// True from Play (while it still prepares, too) until Stop or the end.
		/// </summary>
		public bool isPlaying
		{
			get { return playing; }
		}

		/// <summary>
		/// The clip's length in seconds (0 for a URL, whose length is not known here).
		/// </summary>
		public double length
		{
			get { return sourceValue == VideoSource.VideoClip && clipValue != null ? clipValue.length : 0.0; }
		}

		private bool HasContent
		{
			get { return sourceValue == VideoSource.VideoClip ? !ReferenceEquals(clipValue, null) : urlValue.Length > 0; }
		}

		/// <summary>
		/// New content must be prepared again; a playing player goes on with it once prepared.
		/// </summary>
		private void ContentChanged()
		{
			prepared = false;
			prepareFrame = -1;
			timeValue = 0.0;
			if (playing)
			{
				Prepare();
			}
		}

		/// <summary>
		/// Prepared on the next frame, which raises prepareCompleted (or logs an error without a
		/// clip or URL).
		/// </summary>
		public void Prepare()
		{
			if (prepared || prepareFrame >= 0)
			{
				return;
			}
			Hook();
			if (!players.Contains(this))
			{
				players.Add(this);
			}
			prepareFrame = Time.frameCount;
		}

		public void Play()
		{
			if (!prepared)
			{
				Prepare();
			}
			playing = true;
		}

		/// <summary>
		/// Stops, goes back to the start and lets go of the prepared content.
		/// </summary>
		public void Stop()
		{
			playing = false;
			prepared = false;
			prepareFrame = -1;
			timeValue = 0.0;
		}

		private static void Hook()
		{
			if (hooked)
			{
				return;
			}
			hooked = true;
			EngineLoop.FrameStart += UpdateAll;
		}

		private static void UpdateAll()
		{
			players.RemoveAll(p => p.isDestroyed);
			foreach (VideoPlayer p in players.ToArray())
			{
				p.UpdateFrame();
			}
		}

		private void UpdateFrame()
		{
			if (prepareFrame >= 0 && Time.frameCount > prepareFrame)
			{
				prepareFrame = -1;
				if (!HasContent)
				{
					playing = false;
					Debug.LogError("VideoPlayer cannot play: no " + (sourceValue == VideoSource.VideoClip ? "clip" : "URL") + " is set.");
					return;
				}
				prepared = true;
				Raise(prepareCompleted);
				return;
			}
			if (!prepared || !isPlaying)
			{
				return;
			}
			timeValue += Time.unscaledDeltaTime * playbackSpeedValue;
			double clipLength = length;
			if (clipLength > 0.0 ? timeValue >= clipLength : (!isLoopingValue && sourceValue == VideoSource.VideoClip))
			{
				if (isLoopingValue)
				{
					timeValue = clipLength > 0.0 ? timeValue % clipLength : 0.0;
				}
				else
				{
					playing = false;
					timeValue = clipLength;
				}
			}
		}

		private void Raise(EventHandler handler)
		{
			if (handler == null)
			{
				return;
			}
			try
			{
				handler(this);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// A player set to play on awake plays its content when enabled; disabling stops it.
		/// </summary>
		internal override void OnEnabledByEngine()
		{
			if (playOnAwakeValue && HasContent)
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
