using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The glow of highlighted packs, characters and rides. It shows while the component is enabled
/// and highlights are on: popups turn all highlights off (SetHighlightEffect) because the glow
/// would draw over them, and on again when they close.
/// </summary>
public class PackHighlightEffect : MonoBehaviour
{
	private static readonly List<PackHighlightEffect> activeEffects = new List<PackHighlightEffect>();

	private static bool highlightsOn = true;

	[SerializeField] private List<GameObject> effectObjects = new List<GameObject>();

	/// <summary>
	/// Turns every highlight on or off, those enabled later included.
	/// </summary>
	public static void SetHighlightEffect(bool active)
	{
		highlightsOn = active;
		for (int i = activeEffects.Count - 1; i >= 0; i--)
		{
			if (activeEffects[i] == null)
			{
				activeEffects.RemoveAt(i);
				continue;
			}
			activeEffects[i].UpdateEffectObjects();
		}
	}

	private void OnEnable()
	{
		if (!activeEffects.Contains(this))
		{
			activeEffects.Add(this);
		}
		UpdateEffectObjects();
	}

	private void OnDisable()
	{
		activeEffects.Remove(this);
		SetEffectObjectsActive(false);
	}

	private void OnDestroy()
	{
		activeEffects.Remove(this);
	}

	private void UpdateEffectObjects()
	{
		SetEffectObjectsActive(enabled && highlightsOn);
	}

	private void SetEffectObjectsActive(bool active)
	{
		for (int i = 0; i < effectObjects.Count; i++)
		{
			if (effectObjects[i] != null)
			{
				effectObjects[i].SetActive(active);
			}
		}
	}
}
