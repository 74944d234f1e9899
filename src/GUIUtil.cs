using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class GUIUtil
{
	private static readonly Dictionary<Text, Coroutine> countAnimations = new Dictionary<Text, Coroutine>();

	/// <summary>
	/// Shows or hides the component's GameObject; nothing happens for a missing component or
	/// one already in that state.
	/// </summary>
	public static void SetActive(Component component, bool active)
	{
		if (component == null || component.gameObject.activeSelf == active)
		{
			return;
		}
		component.gameObject.SetActive(active);
	}

	/// <summary>
	/// Counts the text from one value to another over duration seconds of real time, writing each
	/// value through format. A new count on the same text replaces the running one; an inactive
	/// text shows the end value at once.
	/// </summary>
	public static void PlayTextCountAnimation(Text text, int from, int to, float duration, Func<float, string> format)
	{
		if (text == null)
		{
			return;
		}
		if (format == null)
		{
			format = value => Mathf.RoundToInt(value).ToString();
		}
		Coroutine running;
		if (countAnimations.TryGetValue(text, out running))
		{
			countAnimations.Remove(text);
			if (running != null)
			{
				text.StopCoroutine(running);
			}
		}
		if (duration <= 0f || !text.isActiveAndEnabled)
		{
			text.text = format(to);
			return;
		}
		text.text = format(from);
		Coroutine routine = text.StartCoroutine(CountRoutine(text, from, to, duration, format));
		if (routine != null)
		{
			countAnimations[text] = routine;
		}
	}

	private static IEnumerator CountRoutine(Text text, int from, int to, float duration, Func<float, string> format)
	{
		float elapsed = 0f;
		while (elapsed < duration)
		{
			yield return null;
			elapsed += Time.unscaledDeltaTime;
			text.text = format(Mathf.Lerp(from, to, elapsed / duration));
		}
		text.text = format(to);
		countAnimations.Remove(text);
	}
}
