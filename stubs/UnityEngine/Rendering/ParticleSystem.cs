// Engine stand-in: ParticleSystem. Nothing is drawn or simulated in space: the system keeps its
// play state and a count of the particles emitted, each of which expires after its lifetime in the
// system's (scaled) time.
using System;
using System.Collections.Generic;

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

			internal float Pick()
			{
				return m_Mode == ParticleSystemCurveMode.TwoConstants ? Random.Range(m_ConstantMin, m_ConstantMax) : m_ConstantMax;
			}
		}

		/// <summary>
		/// Values for Emit that override the system's for the particles it emits.
		/// </summary>
		public struct EmitParams
		{
			private float startLifetimeValue;

			internal bool startLifetimeSet;

			public Vector3 position { get; set; }

			public Vector3 velocity { get; set; }

			public float startLifetime
			{
				get { return startLifetimeValue; }
				set
				{
					startLifetimeValue = value;
					startLifetimeSet = true;
				}
			}

			public float startSize { get; set; }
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

		private bool controlled;

		private float playStartTime;

		private float systemTime;

		private float syncedAt;

		/// <summary>
		/// The system's clock: scaled time times the simulation speed.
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
			systemTime += (Time.time - syncedAt) * simulationSpeedValue;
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
			playStartTime = SystemTime;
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
				if (playing && !loopValue && SystemTime - playStartTime >= durationValue && particleCount == 0)
				{
					playing = false;
				}
				return playing;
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
		/// Starts this system and, with withChildren, those below it.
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
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
				{
					s.deaths.Clear();
				}
			}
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
