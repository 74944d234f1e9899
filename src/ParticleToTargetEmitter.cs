using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends a burst of particles from its own position to a target transform (coins to a counter).
/// A number of particles is released each frame until the total is out; each flies along an arc
/// for flightTime seconds and reports its arrival. The emitter removes itself once all have
/// arrived.
/// </summary>
public class ParticleToTargetEmitter : MonoBehaviour
{
	private sealed class FlyingParticle
	{
		public Transform visual;
		public Vector3 start;
		public Vector3 side;
		public float elapsed;
	}

	[Tooltip("Object shown for each particle; particles fly unseen when empty.")]
	[SerializeField]
	private GameObject particleVisual;

	[SerializeField]
	private float flightTime = 0.6f;

	[Tooltip("How far a particle's path bows out to the side, in the target's units.")]
	[SerializeField]
	private float arcHeight = 60f;

	[SerializeField]
	private int totalAmount = 1;

	[SerializeField]
	private int amountPerFrame = 1;

	private Transform target;
	private Action onSingleParticleReachedTarget;
	private readonly List<FlyingParticle> flying = new List<FlyingParticle>();
	private int emitted;
	private bool isPlaying;

	public void SetTarget(Transform target, Action onSingleParticleReachedTarget)
	{
		this.target = target;
		this.onSingleParticleReachedTarget = onSingleParticleReachedTarget;
	}

	/// <summary>
	/// How many particles are sent in all, and how many are released per frame.
	/// </summary>
	public void SetEmission(int totalAmount, int amountPerFrame)
	{
		this.totalAmount = Mathf.Max(0, totalAmount);
		this.amountPerFrame = Mathf.Max(1, amountPerFrame);
	}

	public void Play()
	{
		emitted = 0;
		isPlaying = true;
	}

	private void Update()
	{
		if (!isPlaying)
		{
			return;
		}

		for (int i = 0; i < amountPerFrame && emitted < totalAmount; i++)
		{
			Emit();
		}

		float deltaTime = Time.unscaledDeltaTime;
		for (int i = flying.Count - 1; i >= 0; i--)
		{
			FlyingParticle particle = flying[i];
			particle.elapsed += deltaTime;
			float t = flightTime > 0f ? Mathf.Clamp(particle.elapsed / flightTime, 0f, 1f) : 1f;
			Vector3 end = target != null ? target.position : particle.start;

			if (particle.visual != null)
			{
				particle.visual.position = Vector3.Lerp(particle.start, end, t) + particle.side * Mathf.Sin(t * Mathf.PI);
			}

			if (t >= 1f)
			{
				flying.RemoveAt(i);
				if (particle.visual != null)
				{
					Destroy(particle.visual.gameObject);
				}
				if (onSingleParticleReachedTarget != null)
				{
					onSingleParticleReachedTarget();
				}
			}
		}

		if (emitted >= totalAmount && flying.Count == 0)
		{
			isPlaying = false;
			Destroy(gameObject);
		}
	}

	private void Emit()
	{
		emitted++;
		FlyingParticle particle = new FlyingParticle();
		particle.start = transform.position;
		// Alternate sides and spread the arcs so a burst fans out.
		float sign = (emitted % 2 == 0) ? 1f : -1f;
		particle.side = Vector3.up * (sign * arcHeight * UnityEngine.Random.Range(0.3f, 1f));
		if (particleVisual != null)
		{
			GameObject visual = Instantiate(particleVisual, particle.start, Quaternion.identity, transform);
			particle.visual = visual.transform;
		}
		flying.Add(particle);
	}
}
