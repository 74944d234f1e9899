using UnityEngine;
using UnityEngine.EventSystems;

public class DeleteButton : MonoBehaviour, IPointerClickHandler 
{

	/// <summary>
	/// Every click deletes whatever Piece currently holds as selected.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		Piece.DeleteSelected();
	}

}
