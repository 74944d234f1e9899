/*
 * A palette cell in the editor's piece list that shows one piece's icon, name and remaining count
 * and routes drags. Mostly vertical drags scroll the list, while a mostly horizontal drag on an
 * available piece spawns that piece and hands the rest of the gesture to the manipulator's move
 * handle.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelEditorTableViewCell : EnhancedScrollerCellView,
                                        IBeginDragHandler,
                                        IDragHandler,
                                        IEndDragHandler
{
  public LevelEditorViewController ViewController;

  [SerializeField] private Image backgroundImageGraphic;
  [SerializeField] private Sprite notAvailableSprite;
  [SerializeField] private Text nameTextGraphic;
  [SerializeField] private Text amountTextGraphic;
  [SerializeField] private GameObject objectAmount;

  public TrackPieceViewData cachedPiece;

  /// <summary>
  /// Chosen once per gesture in OnBeginDrag; CreatePiece becomes DragPiece once a piece is spawned.
  /// </summary>
  private enum DragMode
  {
    Scroll,
    CreatePiece,
    DragPiece
  };

  private DragMode dragMode;
  private Camera cachedMainCamera = null;

  private PlayerData PlayerData { get { return GameController.PlayerData; } }
  private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

  private int _available = 4;

  public int Available
  {
    get
    {
      return _available;
    }

    set
    {
      if (amountTextGraphic)
      {
        amountTextGraphic.text = value.ToString();
      }

      // A count of 0 fades the icon to a quarter opacity.
      backgroundImageGraphic.color = value == 0 ? faded : Color.white;
      _available = value;
    }
  }

  private static Color faded = new Color(1, 1, 1, 0.25f);

  public void UpdateCellVisuals(TrackPieceViewData pieceData)
  {
    if (pieceData == null)
    {
      return;
    }

    cachedPiece = pieceData;
    backgroundImageGraphic.sprite = pieceData.icon;
    nameTextGraphic.text = pieceData.name;

    if (objectAmount != null)
    {
      // A maxAmount of -1 marks an unlimited piece, so the count display is hidden.
      objectAmount.SetActive(cachedPiece.maxAmount != -1);
    }
  }

  private void OnEnable()
  {
    cachedMainCamera = Camera.main;
  }

  private void Update()
  {
    if (!TrackManager.Exists)
    {
      return;
    }

    // Polled each frame: the remaining count is maxAmount minus the number placed, e.g. 4 allowed
    // with 1 used gives 3, and unlimited pieces use int.MaxValue. The visuals update only when the
    // value changes.
    int amount = cachedPiece.maxAmount - TrackManager.Instance.GetBuildingBlockUsedAmount(cachedPiece.id);
    if (cachedPiece.maxAmount == -1)
    {
      amount = int.MaxValue;
    }

    if (Available != amount)
    {
      Available = amount;
      if (amount == int.MaxValue)
      {
        amountTextGraphic.text = "0";
      }
      else
      {
        amountTextGraphic.text = amount.ToString();
      }
    }
  }

  public void OnBeginDrag(PointerEventData eventData)
  {
    Vector3 direction = (eventData.position - eventData.pressPosition).normalized;
    // Comparing the normalized components picks the dominant axis: a drag of (30, 10) pixels is
    // horizontal and may create a piece, while (10, 30) goes to the scroll rect.
    if ((Application.isEditor || Available != 0) && Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
    {
      if (!Constants.IS_EDITOR)
      {
        /// Only check against total blocks for live builds.

        int totalBlocksUsed = TrackManager.Instance.GetTotalBlocksUsed();
        int maxBlocksPerLevel = Constants.C_LEVELEDITOR_MAXPIECES;

        // When the level already holds the maximum total of pieces, the gesture scrolls instead.
        if (maxBlocksPerLevel - totalBlocksUsed <= 0)
        {
          dragMode = DragMode.Scroll;
          ViewController.ScrollRect.OnBeginDrag(eventData);
          return;
        }
      }

      dragMode = DragMode.CreatePiece;
    }
    else
    {
      dragMode = DragMode.Scroll;
      ViewController.ScrollRect.OnBeginDrag(eventData);
    }
  }

  public void OnDrag(PointerEventData eventData)
  {
    switch (dragMode)
    {
      case DragMode.CreatePiece:
        {
          Vector2 position = eventData.position;
          // Creation waits until the pointer's x exceeds a quarter of the screen height, e.g. 270
          // pixels on a 1080-pixel-high screen; the piece is then spawned at the press position
          // projected onto z = 0.
          if (position.x / Screen.height > 0.25f)
          {
            Vector3 newPosition = eventData.pressPosition;
            newPosition.z = -cachedMainCamera.transform.position.z;
            Vector3 dragPos = cachedMainCamera.ScreenToWorldPoint(newPosition);
            dragPos.z = 0;
            TrackManager.Instance.SpawnPieceAt(cachedPiece.pieceRef, dragPos, true);
            ViewController.DeleteButton.SetActive(true);
            Manipulator.Instance.MoveHandle.SetStartDragPos(false);
            dragMode = DragMode.DragPiece;
          }
        }
        break;

      case DragMode.Scroll:
        {
          ViewController.ScrollRect.OnDrag(eventData);
        }
        break;
    }

    // Checked after the switch so the move handle also gets the drag in the same call that spawned
    // the piece.
    if (dragMode == DragMode.DragPiece)
    {
      Manipulator.Instance.MoveHandle.OnDrag(eventData);
    }
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    switch (dragMode)
    {
      case DragMode.Scroll:
        {
          ViewController.ScrollRect.OnEndDrag(eventData);
        }
        break;

      // A CreatePiece gesture that never passed the threshold ends without any action.
      case DragMode.DragPiece:
        {
          Manipulator.Instance.MoveHandle.OnEndDrag(eventData);
        }
        break;
    }
  }
}
