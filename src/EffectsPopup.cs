using System.Collections;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;

/// <summary>
/// A popup that plays its in-effects one frame after it is shown and its out-effects when it is
/// hidden. Showing it again while it shows plays nothing again; hiding only plays the out-effects
/// (the popup stays active).
/// </summary>
public abstract class EffectsPopup : MonoBehaviour
{
	[Header("Effects")]
	[SerializeField] private List<TSEffectsGroup> inEffects = new List<TSEffectsGroup>();
	[SerializeField] private List<TSEffectsGroup> outEffects = new List<TSEffectsGroup>();

	public bool IsShowing { get; protected set; }

	/// <summary>
	/// Activates the popup and plays its in-effects a frame later, when it counts as shown.
	/// </summary>
	protected void ShowPopup()
	{
		gameObject.SetActive(true);
		StartCoroutine(PlayInEffects());
	}

	private IEnumerator PlayInEffects()
	{
		if (IsShowing)
		{
			yield break;
		}
		yield return null;
		IsShowing = true;
		Play(inEffects);
	}

	public virtual void Hide()
	{
		if (IsShowing)
		{
			IsShowing = false;
			Play(outEffects);
		}
	}

	private static void Play(List<TSEffectsGroup> effects)
	{
		foreach (TSEffectsGroup effect in effects)
		{
			effect.Play(true);
		}
	}
}
