/*
 * An invisible UI graphic that forwards each pointer, selection, move and submit event it receives
 * to an assigned Button, so a hit area of a different size or shape can drive that button. It
 * draws no geometry but, as a Graphic, can still be hit by UI raycasts. owningButton must be
 * assigned, because every handler calls it directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonColliderUtil : Graphic, IPointerEnterHandler, IPointerExitHandler,
    IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler, IMoveHandler, IPointerClickHandler, ISubmitHandler
{
    [SerializeField]
    private Button owningButton;

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Leaving the mesh empty makes the graphic invisible while keeping its rectangle for
        // raycasts.
        vh.Clear();
    }

    #region IDeselectHandler implementation

    public void OnDeselect(BaseEventData eventData)
    {
        owningButton.OnDeselect(eventData);
    }

    #endregion

    #region IMoveHandler implementation

    public void OnMove(AxisEventData eventData)
    {
        owningButton.OnMove(eventData);
    }

    #endregion

    #region IPointerEnterHandler implementation

    public void OnPointerEnter(PointerEventData eventData)
    {
        owningButton.OnPointerEnter(eventData);
    }

    #endregion

    #region IPointerExitHandler implementation

    public void OnPointerExit(PointerEventData eventData)
    {
        owningButton.OnPointerExit(eventData);
    }

    #endregion

    #region IPointerClickHandler implementation

    public void OnPointerClick(PointerEventData eventData)
    {
        // The button's own click handling applies, including its interactable check, before its
        // onClick listeners run.
        owningButton.OnPointerClick(eventData);
    }

    #endregion

    #region IPointerDownHandler implementation

    public void OnPointerDown(PointerEventData eventData)
    {
        owningButton.OnPointerDown(eventData);
    }

    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp(PointerEventData eventData)
    {
        owningButton.OnPointerUp(eventData);
    }

    #endregion

    #region ISelectHandler implementation

    public void OnSelect(BaseEventData eventData)
    {
        owningButton.OnSelect(eventData);
    }

    #endregion

    #region ISubmitHandler implementation

    public void OnSubmit(BaseEventData eventData)
    {
        owningButton.OnSubmit(eventData);
    }

    #endregion
}
