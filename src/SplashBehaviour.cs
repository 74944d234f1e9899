/*
 * Plays a one-shot water splash. On Start it emits a burst of surface particles sized by
 * Magnitude, and optionally a delayed deep burst. Three seconds later it destroys its own
 * GameObject. A static counter tracks how many splashes are currently enabled.
 */
using System.Collections;
using UnityEngine;

public class SplashBehaviour : MonoBehaviour
{
	/// <summary>
	/// Shared by every instance: it is incremented in OnEnable and decremented in OnDisable.
	/// </summary>
	public static int count;

	public ParticleSystem SurfaceSplash;

	public ParticleSystem DeepSplash;

	[HideInInspector]
	public float Magnitude;

	[HideInInspector]
	public bool Deep;

	private ParticleSystem.EmitParams SurfaceSplashParams;

	private ParticleSystem.EmitParams DeepSplashParams;

	private float power;

	private void Awake()
	{
		SurfaceSplashParams = default(ParticleSystem.EmitParams);
		DeepSplashParams = default(ParticleSystem.EmitParams);
	}

	private void OnEnable()
	{
		count++;
	}

	private void OnDisable()
	{
		count--;
	}

	private void Start()
	{
		StartCoroutine(PerformSplash());
	}

	private IEnumerator PerformSplash()
	{
		// Maps any non-negative magnitude into [0, 1). For example, Magnitude 4 gives 1 - e^-1 ≈
		// 0.63, so 31 particles are emitted. Magnitude 0 gives power 0, so no particles are
		// emitted.
		power = 1f - Mathf.Exp(-Magnitude * 0.25f);
		Vector3 velocity = Vector3.up * power;
		int particleCount = (int)(50f * power);
		for (int i = 0; i < particleCount; i++)
		{
			SurfaceSplashParams.startLifetime = power * Random.Range(1f, 1.5f);
			SurfaceSplashParams.startSize = power * Random.Range(1f, 1.5f);
			SurfaceSplashParams.velocity = velocity * Random.Range(3f, 7f);
			SurfaceSplash.Emit(SurfaceSplashParams, 1);
		}
		if (Deep)
		{
			// The deep burst waits longer for stronger splashes, up to half a second.
			yield return CoroutineUtil.WaitForSeconds(power * 0.5f);
			for (int j = 0; j < particleCount; j++)
			{
				DeepSplashParams.velocity = velocity * Random.Range(2f, 10f);
				DeepSplash.Emit(DeepSplashParams, 1);
			}
		}
		yield return CoroutineUtil.WaitForSeconds(3f);
		Object.Destroy(base.gameObject);
	}
}
