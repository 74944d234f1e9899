using UnityEngine;
using UnityEngine.EventSystems;

public class DeleteButton : MonoBehaviour, IPointerClickHandler 
{

	/// <summary>
	/// Every click deletes whatever Piece currently holds as selected, through the track manager,
	/// which gives the piece back to the editor's piece count.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (Piece.Selected != null)
			SingleSceneSingleton<TrackManager>.Instance.Delete();
	}

}
