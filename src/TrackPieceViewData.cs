/*
 * Copies a piece's prefab name, UI name and icon, plus a caller-given maximum count, into plain
 * fields, keeping a reference to the piece.
 */
using UnityEngine;

public class TrackPieceViewData
{
    public string id;
    public Sprite icon;
    public string name;
    public int maxAmount;
    public Piece pieceRef;

    public TrackPieceViewData(Piece piece, int maxAmount)
    {
        id = piece.name;
        name = piece.UIName;
        icon = piece.Icon;
        this.maxAmount = maxAmount;
        pieceRef = piece;
    }
}
