/*
 * Holds one track piece's identifier, visibility flag and amount, copied from a raw sheet row.
 */
using System;
using UnityEngine;

[Serializable]
public class DataTrackPiece
{
    public string identifier;
    public bool visibleForUser;
    public int amount;

    public DataTrackPiece(RawDataSheet.RawDataTrackPiece data)
    {
        identifier = data.identifier;
        visibleForUser = data.visibleForUser;
        amount = data.amount;
    }
}
