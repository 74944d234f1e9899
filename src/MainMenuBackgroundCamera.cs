using System.Collections;
using UnityEngine;

/// <summary>
/// On the menu's character display: the lighting and sky behind the rider, in the normal look or
/// in the world 2 look (shown for neon and christmas rides). A change cross-fades the light
/// probes' colour over fadeDuration seconds of real time; the sky changes at the start of the fade.
/// </summary>
public class MainMenuBackgroundCamera : MonoBehaviour
{
	[SerializeField]
	private LightProbes lightProbes;
	[SerializeField]
	private float fadeDuration = 0.5f;

	[Header("Normal background")]
	[SerializeField]
	private Color normalColor = Color.white;
	[SerializeField]
	private Material normalSkybox;

	[Header("World 2 background")]
	[SerializeField]
	private Color world2Color = Color.white;
	[SerializeField]
	private Material world2Skybox;

	private bool isShowingWorld2Background;
	private Coroutine fadeRoutine;

	private void Awake()
	{
		if (lightProbes == null)
		{
			lightProbes = GetComponentInChildren<LightProbes>(true);
		}
	}

	public void FadeToNormalBackground()
	{
		FadeTo(false);
	}

	public void FadeToWorld2Background()
	{
		FadeTo(true);
	}

	/// <summary>
	/// A fade to the look already shown (or being faded to) does nothing.
	/// </summary>
	private void FadeTo(bool world2)
	{
		if (world2 == isShowingWorld2Background)
		{
			return;
		}

		isShowingWorld2Background = world2;

		if (fadeRoutine != null)
		{
			StopCoroutine(fadeRoutine);
			fadeRoutine = null;
		}

		if (lightProbes == null)
		{
			return;
		}

		Color targetColor = world2 ? world2Color : normalColor;
		lightProbes.Skybox = world2 ? world2Skybox : normalSkybox;

		// An inactive display cannot run the fade, so it takes the new look at once.
		if (fadeDuration <= 0f || !gameObject.activeInHierarchy)
		{
			lightProbes.GlobalColor = targetColor;
			lightProbes.UpdateProbes();
			return;
		}

		fadeRoutine = StartCoroutine(FadeRoutine(lightProbes.GlobalColor, targetColor));
	}

	private IEnumerator FadeRoutine(Color from, Color to)
	{
		float elapsed = 0f;
		while (elapsed < fadeDuration)
		{
			float t = elapsed / fadeDuration;
			lightProbes.GlobalColor = new Color(Mathf.Lerp(from.r, to.r, t), Mathf.Lerp(from.g, to.g, t), Mathf.Lerp(from.b, to.b, t), Mathf.Lerp(from.a, to.a, t));
			lightProbes.UpdateProbes();
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}

		lightProbes.GlobalColor = to;
		lightProbes.UpdateProbes();
		fadeRoutine = null;
	}
}
