/*
 * Converts between Track and the version 1 JsonTrackNew format, which keeps only x and y position
 * and rotation about z. String IDs become integers by first appearance through a static map that
 * each export clears, and integers come back as decimal strings on import. Import rebuilds a 3D
 * piece with z position 0, a pure z rotation and unit scale. Any scale, depth or x/y tilt in the
 * source track is therefore dropped by a round trip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrackConverterNew
{
    /// <summary>
    /// Holds the string-to-number map for the current export only; it is shared by all calls.
    /// </summary>
    private static Dictionary<string, int> existingReplacements = new Dictionary<string, int>();

    private static int pieceCounter = 0;

    public static JsonTrackNew TrackToJsonTrack(Track original)
    {
        existingReplacements.Clear();
        // Restarts numbering at 0 so each exported track has its own dense ID range.
        pieceCounter = 0;

        JsonTrackNew converted = new JsonTrackNew
        {
            trackVersion = 1,
            World = original.WorldIndex,
        };

        // World 0 is written as 1, and import repeats the same rule.
        if (converted.World == 0)
        {
            converted.World = 1;
        }

        converted.Offset = original.Offset;
        converted.Orientation = original.Orientation;

        //Convert pieces
        converted.Blocks= new JsonTrackNew.B[original.Blocks.Count];

        List<int> checkPointIndices = new List<int>();

        for (int i = 0; i < original.Blocks.Count; i++)
        { 
            //Convert IDs
            int pieceId = ConvertIdToInt(original.Blocks[i].ID);
            string[] originalNeighbors = original.Blocks[i].Neighbors;
            int[] convertedNeighbors = new int[originalNeighbors.Length];

            for (int neighbor = 0; neighbor < originalNeighbors.Length; neighbor++)
            {
                // Same numbering as for pieces, so a neighbor and its piece always get equal
                // numbers within one export.
                convertedNeighbors[neighbor] = ConvertIdToInt(originalNeighbors[neighbor]);
            }


            converted.Blocks[i] = new JsonTrackNew.B
            {
                ID = pieceId, 
                N = convertedNeighbors,
                Source = original.Blocks[i].Source,
                P = new Vector2(original.Blocks[i].Position.x, original.Blocks[i].Position.y),
                R = original.Blocks[i].Rotation.eulerAngles.z,
                C = original.Blocks[i].CheckPointOrder
            };

            if (original.Blocks[i].IsCheckpoint)
            {
                checkPointIndices.Add(original.Blocks[i].CheckPointOrder);
            }
        }

        return converted;
    }

    public static Track JsonTrackToTrack(JsonTrackNew original)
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
                convertedNeighbors[neighbor] = ConvertIntToId(originalNeighbors[neighbor]);
            }

            // The two-argument Vector3 constructor sets z to 0.
            Vector3 convertedPosition = new Vector3(original.Blocks[i].P.x,original.Blocks[i].P.y);
            float convertedRotZ = original.Blocks[i].R;
            // Rebuilds the rotation from the z angle alone; 270 gives the same orientation as the
            // -90 that was exported.
            Quaternion convertedRotation = Quaternion.Euler(0,0,convertedRotZ);

            converted.Blocks.Add( new PieceData
            {
                ID = id,
                Neighbors = convertedNeighbors,
                Source = original.Blocks[i].Source,

                Position = convertedPosition,
                Rotation = convertedRotation,
                Scale = Vector3.one,
                CheckPointOrder = original.Blocks[i].C
            });
        }

        return converted;
    }

    /// <summary>
    /// Null or empty gives the -1 sentinel and consumes no number.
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
    /// Reverses the -1 sentinel to an empty string; other values become their decimal text, not the
    /// original IDs.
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
