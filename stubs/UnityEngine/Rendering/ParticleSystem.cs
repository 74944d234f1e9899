// Engine stand-in: ParticleSystem. Nothing is drawn or simulated in space: the system keeps its
// play state and a count of the particles emitted, each of which expires after its lifetime in the
// system's (scaled, pausable) time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	public enum ParticleSystemCurveMode
	{
		Constant = 0,
		Curve = 1,
		TwoCurves = 2,
		TwoConstants = 3
	}

	public sealed class ParticleSystem : Component
	{
		/// <summary>
		/// A value that is a constant or a random pick between two constants.
		/// </summary>
		[Serializable]
		public struct MinMaxCurve
		{
			[SerializeField]
			private ParticleSystemCurveMode m_Mode;

			[SerializeField]
			private float m_ConstantMin;

			[SerializeField]
			private float m_ConstantMax;

			public MinMaxCurve(float constant)
			{
				m_Mode = ParticleSystemCurveMode.Constant;
				m_ConstantMin = constant;
				m_ConstantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				m_Mode = ParticleSystemCurveMode.TwoConstants;
				m_ConstantMin = min;
				m_ConstantMax = max;
			}

			public ParticleSystemCurveMode mode
			{
				get { return m_Mode; }
				set { m_Mode = value; }
			}

			public float constant
			{
				get { return m_ConstantMax; }
				set { m_ConstantMax = value; }
			}

			public float constantMin
			{
				get { return m_ConstantMin; }
				set { m_ConstantMin = value; }
			}

			public float constantMax
			{
				get { return m_ConstantMax; }
				set { m_ConstantMax = value; }
			}

			internal float Pick()
			{
				return m_Mode == ParticleSystemCurveMode.TwoConstants ? Random.Range(m_ConstantMin, m_ConstantMax) : m_ConstantMax;
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		/// <summary>
		/// The system's main settings; a view onto the system, as in the engine.
		/// </summary>
		public struct MainModule
		{
			private readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public float duration
			{
				get { return system.durationValue; }
				set { system.durationValue = value; }
			}

			public bool loop
			{
				get { return system.loopValue; }
				set { system.loopValue = value; }
			}

			public MinMaxCurve startLifetime
			{
				get { return system.startLifetimeValue; }
				set { system.startLifetimeValue = value; }
			}

			public int maxParticles
			{
				get { return system.maxParticlesValue; }
				set { system.maxParticlesValue = Math.Max(0, value); }
			}

			public bool playOnAwake
			{
				get { return system.playOnAwakeValue; }
				set { system.playOnAwakeValue = value; }
			}

			public float simulationSpeed
			{
				get { return system.simulationSpeedValue; }
				set
				{
					system.SyncTime();
					system.simulationSpeedValue = value;
				}
			}
		}

		/// <summary>
		/// Values for Emit that override the system's for the particles it emits.
		/// </summary>
		public struct EmitParams
		{
			private Vector3 positionValue;

			private Vector3 velocityValue;

			private float startLifetimeValue;

			private float startSizeValue;

			private Color32 startColorValue;

			internal bool positionSet;

			internal bool velocitySet;

			internal bool startLifetimeSet;

			internal bool startSizeSet;

			internal bool startColorSet;

			public Vector3 position
			{
				get { return positionValue; }
				set
				{
					positionValue = value;
					positionSet = true;
				}
			}

			public Vector3 velocity
			{
				get { return velocityValue; }
				set
				{
					velocityValue = value;
					velocitySet = true;
				}
			}

			public float startLifetime
			{
				get { return startLifetimeValue; }
				set
				{
					startLifetimeValue = value;
					startLifetimeSet = true;
				}
			}

			public float startSize
			{
				get { return startSizeValue; }
				set
				{
					startSizeValue = value;
					startSizeSet = true;
				}
			}

			public Color32 startColor
			{
				get { return startColorValue; }
				set
				{
					startColorValue = value;
					startColorSet = true;
				}
			}

			public void ResetPosition()
			{
				positionSet = false;
			}

			public void ResetVelocity()
			{
				velocitySet = false;
			}

			public void ResetStartLifetime()
			{
				startLifetimeSet = false;
			}

			public void ResetStartSize()
			{
				startSizeSet = false;
			}

			public void ResetStartColor()
			{
				startColorSet = false;
			}
		}

		[SerializeField]
		private float durationValue = 5f;

		[SerializeField]
		private bool loopValue = true;

		[SerializeField]
		private MinMaxCurve startLifetimeValue = new MinMaxCurve(5f);

		[SerializeField]
		private int maxParticlesValue = 1000;

		[SerializeField]
		private bool playOnAwakeValue = true;

		[SerializeField]
		private float simulationSpeedValue = 1f;

		/// <summary>
		/// When each live particle dies, in system time.
		/// </summary>
		private readonly List<float> deaths = new List<float>();

		private bool playing;

		private bool paused;

		private bool controlled;

		private float playStartTime;

		private float systemTime;

		private float syncedAt;

		/// <summary>
		/// The system's clock: scaled time times the simulation speed, standing still while paused.
		/// </summary>
		private float SystemTime
		{
			get
			{
				SyncTime();
				return systemTime;
			}
		}

		private void SyncTime()
		{
			if (!paused)
			{
				systemTime += (Time.time - syncedAt) * simulationSpeedValue;
			}
			syncedAt = Time.time;
		}

		/// <summary>
		/// A system set to play on awake plays from the first time it is looked at on an active
		/// object, unless a script played or stopped it before.
		/// </summary>
		private void AutoPlay()
		{
			if (controlled)
			{
				return;
			}
			controlled = true;
			syncedAt = Time.time;
			if (playOnAwakeValue && gameObject.activeInHierarchy)
			{
				StartPlaying();
			}
		}

		private void StartPlaying()
		{
			playing = true;
			paused = false;
			playStartTime = SystemTime;
		}

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		/// <summary>
		/// Playing until stopped; a system that does not loop stops by itself once its duration
		/// has passed and its particles have died.
		/// </summary>
		public bool isPlaying
		{
			get
			{
				AutoPlay();
				if (playing && !paused && !loopValue && SystemTime - playStartTime >= durationValue && particleCount == 0)
				{
					playing = false;
				}
				return playing && !paused;
			}
		}

		public bool isPaused
		{
			get
			{
				AutoPlay();
				return paused;
			}
		}

		public bool isStopped
		{
			get { return !isPlaying && !paused && particleCount == 0; }
		}

		public bool isEmitting
		{
			get { return isPlaying && (loopValue || SystemTime - playStartTime < durationValue); }
		}

		/// <summary>
		/// Seconds of system time since it started playing.
		/// </summary>
		public float time
		{
			get
			{
				AutoPlay();
				if (!playing && !paused)
				{
					return 0f;
				}
				float t = SystemTime - playStartTime;
				return loopValue && durationValue > 0f ? t % durationValue : Math.Min(t, durationValue);
			}
		}

		/// <summary>
		/// The particles alive now.
		/// </summary>
		public int particleCount
		{
			get
			{
				AutoPlay();
				float now = SystemTime;
				deaths.RemoveAll(d => d <= now);
				return deaths.Count;
			}
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		public bool IsAlive(bool withChildren)
		{
			return Systems(withChildren).Any(s => s.isPlaying || s.particleCount > 0);
		}

		private IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren)
			{
				return new[] { this };
			}
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play()
		{
			Play(true);
		}

		/// <summary>
		/// Starts (or resumes, when paused) this system and, with withChildren, those below it.
		/// </summary>
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem s in Systems(withChildren))
			{
				s.PlayThis();
			}
		}

		private void PlayThis()
		{
			AutoPlay();
			if (paused)
			{
				SyncTime();
				paused = false;
				playing = true;
				return;
			}
			if (!isPlaying)
			{
				StartPlaying();
			}
		}

		public void Stop()
		{
			Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}

		public void Stop(bool withChildren)
		{
			Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		}

		/// <summary>
		/// Stops emitting; the live particles die out over their lifetime, or are cleared with
		/// StopEmittingAndClear.
		/// </summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem s in Systems(withChildren))
			{
				s.AutoPlay();
				s.SyncTime();
				s.playing = false;
				s.paused = false;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
				{
					s.deaths.Clear();
				}
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		/// <summary>
		/// Freezes the system's clock, and with it its particles.
		/// </summary>
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem s in Systems(withChildren))
			{
				s.AutoPlay();
				s.SyncTime();
				s.paused = true;
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem s in Systems(withChildren))
			{
				s.deaths.Clear();
			}
		}

		/// <summary>
		/// Adds count particles with the system's start lifetime, up to maxParticles.
		/// </summary>
		public void Emit(int count)
		{
			Emit(new EmitParams(), count);
		}

		public void Emit(EmitParams emitParams, int count)
		{
			AutoPlay();
			float now = SystemTime;
			deaths.RemoveAll(d => d <= now);
			for (int i = 0; i < count && deaths.Count < maxParticlesValue; i++)
			{
				float lifetime = emitParams.startLifetimeSet ? emitParams.startLifetime : startLifetimeValue.Pick();
				deaths.Add(now + lifetime);
			}
		}
	}
}
