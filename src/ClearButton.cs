/*
 * Clears the scene's TrackManager whenever this object is clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClearButton : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		SingleSceneSingleton<TrackManager>.Instance.Clear();
	}
}
