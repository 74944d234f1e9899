/*
 * Invisible input layer covering the editor: it draws no mesh but accepts every raycast, turns
 * scroll wheel steps into camera zoom, and on a tap either places the active palette piece or
 * selects a piece under the pointer.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelEditorInput : Graphic, IScrollHandler, IPointerClickHandler
{
  [SerializeField] private LevelEditorViewController viewController;

  [SerializeField] private float ZoomLevel = -5;
  [SerializeField] private float MinZoomLevel = -7;
  [SerializeField] private float MaxZoomLevel = 0;
  [SerializeField] private float DefaultZoomDistance = 10;
  [SerializeField] private float ZoomFactor = 1.5f;

  private Vector3 beginDragPosition;
  private int previousTouchCount = 0;
  private Camera cachedMainCamera = null;

  public override bool Raycast(Vector2 sp, Camera eventCamera)
  {
    return true;
  }

  protected override void OnPopulateMesh(VertexHelper vh)
  {
    vh.Clear();
  }

  protected override void Start()
  {
    base.Start();
    SetZoom(ZoomLevel);
  }

  protected override void OnEnable()
  {
    base.OnEnable();

    cachedMainCamera = Camera.main;
  }

  private Vector3 GetDragPosition(PointerEventData eventData)
  {
    if (eventData == null)
    {
      return Vector3.zero;
    }

    if (cachedMainCamera == null)
    {
      cachedMainCamera = Camera.main;
    }

    if (cachedMainCamera == null)
    {
      return Vector3.zero;
    }

    Ray ray = cachedMainCamera.ScreenPointToRay(eventData.position);
    // Intersects the pointer ray with the z = 0 plane by stepping back along the direction by
    // origin.z over direction.z.
    return ray.origin - ray.direction / ray.direction.z * ray.origin.z;
  }

  public void OnScroll(PointerEventData eventData)
  {
    // The scroll delta is rounded to a whole step before it is clamped to the zoom range.
    Zoom(Mathf.RoundToInt(eventData.scrollDelta.y));
  }

  public void Zoom(float delta)
  {
    SetZoom(Mathf.Clamp(ZoomLevel + delta, MinZoomLevel, MaxZoomLevel));
  }

  public void SetZoom(float level)
  {
    ZoomLevel = level;
    Vector3 position = viewController.EditorCamera.transform.position;
    // Zoom maps to camera z as ZoomFactor^(-level) * -DefaultZoomDistance: with factor 1.5 and
    // distance 10, level 0 gives z -10 and level -5 gives about -75.9, so lower levels move the
    // camera farther out.
    position.z = Mathf.Pow(ZoomFactor, -ZoomLevel) * -DefaultZoomDistance;
    viewController.EditorCamera.transform.position = position;
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    if (eventData.dragging)
    {
      return;
    }

    if (viewController.ActiveCell)
    {
      Vector3 position = eventData.position;
      // The depth for ScreenToWorldPoint is the camera's distance to z = 0, and z is then forced
      // to 0 so the piece sits on the level plane.
      position.z = -cachedMainCamera.transform.position.z;
      Vector3 newPosition = cachedMainCamera.ScreenToWorldPoint(position);
      newPosition.z = 0;
      TrackManager.Instance.SpawnPieceAt(viewController.ActiveCell.cachedPiece.pieceRef, newPosition);
      return;
    }

    // The selected piece is skipped, so tapping it again either picks another piece under the same
    // point or falls through to deselect.
    foreach (Piece piece in Piece.Blocks)
    {
      if (Piece.Selected == piece)
        continue;
      if (piece.IntersectsRay(viewController.EditorCamera.ScreenPointToRay(eventData.pressPosition)))
      {
        Piece.Selected = piece;
        if (!Piece.Selected.Persistent)
        {
          viewController.DeleteButton.SetActive(true);
        }

        return;
      }
    }

    Piece.Selected = null;
    viewController.DeleteButton.SetActive(false);
  }
}
