/*
 * Serializable list of version 1 tracks, with a lookup that turns a level file name into a
 * zero-based index into that list.
 */
using UnityEngine;

[System.Serializable]
public class TrackDataContainer
{
    public JsonTrackNew[] tracks;

    public JsonTrackNew GetTrackDataByName(string fileName)
    {
        if(tracks == null)
        {
            return null;
        }

        //Level Title follows this convention: Level_00XX (XX is the number in the Level_XXXX-name)
        if (fileName.Length < 9)
        {
            return null;
        }

        // Takes every character after the first eight; for "Level_0003" this is "03", which parses
        // to 3 and then becomes index 2.
        string levelNumber = fileName.Substring(8);

        int index = -1;
        if (!int.TryParse(levelNumber, out index) || index == -1)
        {
            return null;
        }
        else
        {
            // Level numbers start at 1 and the array starts at 0.
            index--;
        }

        // Level numbers past the end of the array give null instead of an exception.
        if (tracks.Length <= index)
        {
            return null;
        }

        return tracks[index];
    }
}
