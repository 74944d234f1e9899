using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One handle of the Manipulator. Dragging a move handle carries the selected piece with the
/// pointer, inside the editor's bounds; dragging a rotate handle turns it about z around its
/// origin. The piece lets go of its neighbours when the drag starts, joins the nearest free ends
/// when it ends, and its saved data take its new place.
/// </summary>
public class ManipulatorHandle : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public enum HandleType
	{
		Move,
		Rotate
	}

	[SerializeField]
	private HandleType type = HandleType.Move;

	private Piece target;
	private bool isDragging;
	private Vector3 grabOffset;
	private Vector3 startDirection;
	private Quaternion startRotation;

	public void OnBeginDrag(PointerEventData eventData)
	{
		StartDrag(Manipulator.ScreenToTrackPlane(eventData.pressPosition));
	}

	/// <summary>
	/// Starts a drag without a begin-drag event (a piece just dragged out of the palette). With
	/// fromHandle the pointer is taken to hold this handle; otherwise it holds the selected piece's
	/// pivot, the point that was placed under it.
	/// </summary>
	public void SetStartDragPos(bool fromHandle)
	{
		Piece piece = Piece.Selected;
		if (piece == null)
		{
			isDragging = false;
			return;
		}

		Vector3 grabPoint = fromHandle ? transform.position : piece.transform.TransformPoint(piece.LocalPivotPosition);
		grabPoint.z = 0f;
		StartDrag(grabPoint);
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!isDragging || target == null)
		{
			return;
		}

		Vector3 pointer = Manipulator.ScreenToTrackPlane(eventData.position);

		if (type == HandleType.Move)
		{
			Vector3 position = Manipulator.KeepInBounds(pointer + grabOffset);
			position.z = target.transform.position.z;
			target.transform.position = position;
		}
		else
		{
			Vector3 direction = pointer - target.transform.position;
			direction.z = 0f;
			if (direction.sqrMagnitude < 1e-6f || startDirection.sqrMagnitude < 1e-6f)
			{
				return;
			}

			float angle = Mathf.Atan2(direction.y, direction.x) - Mathf.Atan2(startDirection.y, startDirection.x);
			target.transform.rotation = Quaternion.Euler(0f, 0f, angle * Mathf.Rad2Deg) * startRotation;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (!isDragging)
		{
			return;
		}

		isDragging = false;
		Piece piece = target;
		target = null;

		if (piece == null)
		{
			return;
		}

		piece.Snap();
		piece.Rebuild();

		// Snapping may have moved the piece; the saved data take where it ends up.
		piece.Data.Position = piece.transform.localPosition;
		piece.Data.Rotation = piece.transform.localRotation;
		piece.Data.Scale = piece.transform.localScale;
	}

	private void StartDrag(Vector3 grabPoint)
	{
		target = Piece.Selected;
		isDragging = target != null;
		if (!isDragging)
		{
			return;
		}

		Vector3 piecePosition = target.transform.position;
		grabOffset = piecePosition - grabPoint;
		grabOffset.z = 0f;
		startDirection = grabPoint - piecePosition;
		startDirection.z = 0f;
		startRotation = target.transform.rotation;

		target.Disconnect();
	}
}
