/*
 * Converts between the editor Track and the compact JsonTrack format, turning string piece IDs
 * into small integers on export and back into decimal strings on import. Export clears a static ID
 * map and counter, then numbers each distinct ID by first appearance, whether it appears as a
 * piece or as a neighbor. Within one export, equal strings therefore share one number. Import does
 * not restore the original strings; it produces "0", "1", and so on. The map and counter are
 * static, so every call shares them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrackConverter
{
    /// <summary>
    /// Maps each non-empty string ID seen during the current export to its assigned number.
    /// </summary>
    private static Dictionary<string, int> existingReplacements = new Dictionary<string, int>();

    /// <summary>
    /// Next number to hand out; it equals the count of distinct IDs mapped so far.
    /// </summary>
    private static int pieceCounter = 0;

    public static JsonTrack TrackToJsonTrack(Track original)
    {
        // Without this reset, numbering would continue from the previous export and the IDs would
        // no longer start at 0.
        existingReplacements.Clear();
        pieceCounter = 0;

        JsonTrack converted = new JsonTrack
        {
            trackVersion = 0,
            World = original.WorldIndex,
        };

        // A world index of 0 is stored as 1, and import applies the same rule.
        if (converted.World == 0)
        {
            converted.World = 1;
        }

        converted.Offset = original.Offset;
        converted.Orientation = original.Orientation;

        //Convert pieces
        converted.Blocks= new JsonTrack.B[original.Blocks.Count];

        List<int> checkPointIndices = new List<int>();

        for (int i = 0; i < original.Blocks.Count; i++)
        { 
            //Convert IDs
            int pieceId = ConvertIdToInt(original.Blocks[i].ID);
            string[] originalNeighbors = original.Blocks[i].Neighbors;
            int[] convertedNeighbors = new int[originalNeighbors.Length];

            for (int neighbor = 0; neighbor < originalNeighbors.Length; neighbor++)
            {
                // Neighbors can be numbered before their own piece is reached; for example, piece
                // "a" with neighbors "c" and "" gives a = 0, c = 1 and -1, and a later piece "c"
                // reuses 1.
                convertedNeighbors[neighbor] = ConvertIdToInt(originalNeighbors[neighbor]);
            }

            converted.Blocks[i] = new JsonTrack.B
            {
                ID = pieceId, 
                N = convertedNeighbors,
                Source = original.Blocks[i].Source,
                P = original.Blocks[i].Position, //3 floats
                R = original.Blocks[i].Rotation, //4 floats
                S = original.Blocks[i].Scale,    //3 floats
                C = original.Blocks[i].CheckPointOrder
            };

            if (original.Blocks[i].IsCheckpoint)
            {
                checkPointIndices.Add(original.Blocks[i].CheckPointOrder);
            }
        }

        return converted;
    }

    /// <summary>
    /// Copies position, rotation and scale unchanged, but the IDs come back as the decimal form of
    /// the exported numbers rather than as the original strings.
    /// </summary>
    public static Track JsonTrackToTrack(JsonTrack original)
    {
        Track converted = new Track
        {
            WorldIndex = original.World
        };

        if (converted.WorldIndex == 0)
        {
            converted.WorldIndex = 1;
        }

        converted.Offset = original.Offset;
        converted.Orientation = original.Orientation;

        //Convert pieces
        converted.Blocks= new List<PieceData>(original.Blocks.Length);

        for (int i = 0; i < original.Blocks.Length; i++)
        {
            //Convert IDs
            string id = ConvertIntToId(original.Blocks[i].ID);
            int[] originalNeighbors = original.Blocks[i].N;
            string[] convertedNeighbors = new string[originalNeighbors.Length];

            for (int neighbor = 0; neighbor < originalNeighbors.Length; neighbor++)
            {
                // The -1 sentinel becomes an empty string, so empty neighbor slots survive a round
                // trip.
                convertedNeighbors[neighbor] = ConvertIntToId(originalNeighbors[neighbor]);
            }

            converted.Blocks.Add( new PieceData
            {
                ID = id,
                Neighbors = convertedNeighbors,
                Source = original.Blocks[i].Source,

                Position = original.Blocks[i].P,
                Rotation = original.Blocks[i].R,
                Scale = original.Blocks[i].S,
                CheckPointOrder = original.Blocks[i].C
            });
        }

        return converted;
    }

    /// <summary>
    /// Null and empty IDs map to -1 without using up a number, so real pieces keep a dense range
    /// starting at 0.
    /// </summary>
    private static int ConvertIdToInt(string neighbor)
    {
        if(string.IsNullOrEmpty(neighbor))
        {
            return -1;
        }

        if (!existingReplacements.ContainsKey(neighbor))
        {
            existingReplacements.Add(neighbor,pieceCounter);
            pieceCounter++;
        }

        return existingReplacements[neighbor];
    }

    /// <summary>
    /// Only -1 is special; any other value, including other negatives, is written as its decimal
    /// string.
    /// </summary>
    private static string ConvertIntToId(int value)
    {
        if(value == -1)
        {
            return string.Empty;
        }

        return value.ToString();
    }
}
