/*
 * Collects the pieces placed while loading a level and keeps two tallies in step with that list: a
 * count per piece Source and a grand total. Pieces should be added and removed only through
 * AddPiece and RemovePiece, or the tallies will drift from buildingBlocks.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TrackLoadData
{
    public string levelName;
    public TrackFileLocation trackFileLocation;
    public Track trackData;
    public int totalBlockCounter;

    public List<Piece> buildingBlocks = new List<Piece>();
    /// <summary>
    /// Keyed by piece.Data.Source; a key is present only while at least one listed piece has that
    /// source.
    /// </summary>
    public Dictionary<string, int> buildingBlockCounter = new Dictionary<string, int>();

    public void AddPiece(Piece piece)
    {
        this.buildingBlocks.Add(piece);

        // The first piece of a given source creates its entry with count 1, and later pieces
        // increment it.
        if(this.buildingBlockCounter.ContainsKey(piece.Data.Source))
        {
            this.buildingBlockCounter[piece.Data.Source] = this.buildingBlockCounter[piece.Data.Source] + 1;
        }
        else
        {
            this.buildingBlockCounter.Add(piece.Data.Source,1);
        }

        totalBlockCounter++;
    }

    public void RemovePiece(Piece piece)
    {
        // Tallies change only if the piece was in the list, so removing an unknown piece leaves
        // them untouched.
        if(this.buildingBlocks.Remove(piece))
        {
            int newCount = this.buildingBlockCounter[piece.Data.Source] - 1;
            this.buildingBlockCounter[piece.Data.Source] = newCount;

            // Dropping the key at zero keeps the rule that key presence means one or more pieces.
            if(newCount == 0)
            {
                this.buildingBlockCounter.Remove(piece.Data.Source);
            }

            totalBlockCounter--;
        }
    }
}
