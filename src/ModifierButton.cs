using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An on-screen button that is held down to change what a drag does (in screenshot mode: rotate or
/// roll the camera instead of moving it). Held runs from pointer down to pointer up, and ends when
/// the button is disabled.
/// </summary>
public class ModifierButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool Held { get; private set; }

	public void OnPointerDown(PointerEventData eventData)
	{
		Held = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		Held = false;
	}

	private void OnDisable()
	{
		Held = false;
	}
}
