/*
 * Feeds the editor's piece palette to an EnhancedScroller. On enable it registers with
 * TrackManager and becomes the scroller's delegate; a frame later it builds one view entry per
 * visible piece that has a data sheet row, then reloads the scroller. Cells are recycled from one
 * prefab and all share the same fixed size.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using EnhancedUI.EnhancedScroller;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class LevelEditorTableViewHandler : MonoBehaviour,
                                                  IEnhancedScrollerDelegate
{
  #region Inspector

  [SerializeField]
  private EnhancedScroller enhancedScroller;
  [SerializeField]
  private LevelEditorViewController viewController;
  [SerializeField]
  private LevelEditorTableViewCell cellPrefab;
  [SerializeField]
  [Range(0, 500)]
  private float cellViewSize = 240f;

  #endregion Inspector

  #region Public

  private PlayerData PlayerData { get { return GameController.PlayerData; } }
  private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

  #endregion Public

  #region Private

  /// <summary>
  /// Replaced wholesale by each reload; its indices match the scroller's data indices.
  /// </summary>
  List<TrackPieceViewData> cellData = new List<TrackPieceViewData>();

  #endregion Private

  #region Unity

  private void OnEnable()
  {
    TrackManager.Instance.LevelEditorTableViewHandler = this;
    enhancedScroller.Delegate = this;
    StartCoroutine(ReloadDelayed());
  }

  private IEnumerator ReloadDelayed()
  {
    // Needed so the scroller knows how many rows there are yet
    yield return null;
    List<Piece> allPieces = new List<Piece>(URResources.LoadAll<Piece>(ResourceType.IP_SPECIFIC, "Track Data/Pieces"));
    cellData = new List<TrackPieceViewData>();

    for (int i = 0; i < allPieces.Count; i++)
    {
      Piece curPiece = allPieces[i];
      if (curPiece == null)
      {
        continue;
      }

      // Hidden pieces are removed, with i decremented so the next element, which shifts into slot
      // i, is not skipped.
      if (!DataSheet.TrackPieces.IsVisibleToUser(curPiece.name))
      {
        allPieces.RemoveAt(i--);
        continue;
      }

      DataTrackPiece dataPiece = DataSheet.TrackPieces.GetById(curPiece.name);

      // Pieces with no data sheet entry are left out of the palette; the entry's amount is passed
      // into the view data.
      if (dataPiece != null)
      {
        int amount = dataPiece.amount;
        cellData.Add(new TrackPieceViewData(curPiece, amount));
      }
    }

    enhancedScroller.ReloadData();
    yield break;
  }

  #endregion Unity

  #region EnhancedScroller Callbacks

  public int GetNumberOfCells(EnhancedScroller scroller)
  {
    return cellData.Count;
  }

  public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
  {
    return cellViewSize;
  }

  public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
  {
    LevelEditorTableViewCell cellView = scroller.GetCellView(cellPrefab) as LevelEditorTableViewCell;
    cellView.UpdateCellVisuals(cellData[dataIndex]);
    // Recycled cells get their data and view controller reassigned on every request.
    cellView.ViewController = viewController;

    return cellView;
  }

  #endregion EnhancedScroller Callbacks
}
