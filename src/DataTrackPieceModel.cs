/*
 * Wraps the list of track pieces and answers lookups by identifier, including whether the user may
 * see a piece.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataTrackPieceModel
{
    public List<DataTrackPiece> data = new List<DataTrackPiece>();

    public DataTrackPieceModel()
    {
    }

    public DataTrackPieceModel(List<DataTrackPiece> data)
    {
        this.data = data;
    }

    /// <summary>
    /// Linear search by exact, case-sensitive identifier; null entries are skipped, and null is
    /// returned when nothing matches.
    /// </summary>
    public DataTrackPiece GetById(string identifier)
    {
        for (int i = 0; i < data.Count; i++)
        {
            DataTrackPiece dataTrackPiece = data[i];
            if (dataTrackPiece != null && 
                dataTrackPiece.identifier.Equals(identifier))
            {
                return dataTrackPiece;
            }
        }

        return null;
    }

    public bool IsVisibleToUser(string identifier)
    {
        // In the editor every piece counts as visible; in builds, an unknown identifier counts as
        // hidden.
        if (Constants.IS_EDITOR)
        {
            return true;
        }

        DataTrackPiece dataTrackPiece = GetById(identifier);
        return dataTrackPiece != null && dataTrackPiece.visibleForUser;
    }
}
