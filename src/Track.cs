/*
 * Holds a track's world index, offset, orientation and piece list, and moves tracks between JSON
 * text and storage. Text comes either from a local folder (name plus ".json" under "Tracks/") or
 * from resources under "Track Data/Tracks/". Parsing first reads a version number and then picks
 * the matching converter. The async routine loads text on the main thread, switches to a
 * background thread to parse, then switches back before calling the callback. Saving writes the
 * JsonTrackNew shape through TrackConverterNew.
 */
using StringExt;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;

public class Track
{
    public int WorldIndex;
    public Vector3 Offset;
    public Vector3 Orientation;
    public List<PieceData> Blocks = new List<PieceData>();

    public const string resourceSubPath = "Track Data/Tracks/";
    public const string fileSubPath = "Tracks/";
    public const string fileExtension = ".json";



    /// <summary>
    /// Returns null when the resource is missing; the local branch returns whatever IOUtil.LoadText
    /// gives.
    /// </summary>
    public static string LoadJson(string fileName, TrackFileLocation location)
    {
        if (location == TrackFileLocation.LocalFolder)
        {
            return IOUtil.LoadText(fileName + fileExtension, fileSubPath);
        }
        else
        {
            string path = resourceSubPath + fileName;
            TextAsset asset = URResources.Load<TextAsset>(ResourceType.IP_SPECIFIC, path);
            if (asset == null)
            {
                return null;
            }
            return asset.text;
        }
    }
    /// <summary>
    /// Every path that finishes calls the callback exactly once. It gets null for a missing
    /// resource, empty text or a failed parse, and the track otherwise.
    /// </summary>
    public static System.Collections.IEnumerator LoadASyncRoutine(string fileName, TrackFileLocation location, System.Action<Track> callback)
    {
        string json = null;
        if (location == TrackFileLocation.LocalFolder)
        {
            bool isReadyWithLoading = false;
            // The load completes through this lambda, so the coroutine polls the flag once per
            // frame until it is set.
            IOUtil.LoadTextAsync(fileName + fileExtension, fileSubPath, (result) => {
                isReadyWithLoading = true;
                json = result;
            });
            while (!isReadyWithLoading) yield return null;
        }
        else
        {
            string path = resourceSubPath + fileName;
            ResourceRequest request = URResources.LoadAsync<TextAsset>(ResourceType.IP_SPECIFIC, path);
            while (!request.isDone) yield return null;

            TextAsset asset = (TextAsset)request.asset;
            if (asset == null)
            {
                Debug.LogError("Failed to load track resource! " + path);
                callback(null);
                yield break;
            }
            json = asset.text;
        }

        if (string.IsNullOrEmpty(json))
        {
            callback(null);
            yield break;
        }
        // Switches to a background thread for parsing. JumpToUnity below returns to the main
        // thread so the callback can touch Unity objects.
        yield return CielaSpike.Ninja.JumpBack;
        yield return null;
    Track track = InternalLoadTrack(json);
        yield return null;

        yield return CielaSpike.Ninja.JumpToUnity;
        if (track == null)
        {
            callback(null);
            yield break;
        }

        callback(track);
    }

    /// <summary>
    /// Returns null when any exception is thrown while parsing or converting, and also for unknown
    /// versions, which are logged.
    /// </summary>
    private static Track InternalLoadTrack(string json)
    {
        try
        {
            // This first pass reads only the version; the whole text is then parsed again as the
            // matching type.
            JsonTrackVersion version = JsonUtility.FromJson<JsonTrackVersion>(json);
            Track returnTrack = null;
            switch (version.trackVersion)
            {
                case 0:
                    JsonTrack track = JsonUtility.FromJson<JsonTrack>(json);
                    if (track != null)
                    {
                        returnTrack = TrackConverter.JsonTrackToTrack(track);
                    }
                    break;
                case 1:
                    JsonTrackNew trackNew = JsonUtility.FromJson<JsonTrackNew>(json);
                    if (trackNew != null)
                    {
                        returnTrack = TrackConverterNew.JsonTrackToTrack(trackNew);
                    }
                    break;

                default:
                    Debug.LogError("Unknown track version used! " + version.trackVersion);
                    break;
            }
            return returnTrack;
        }
        catch
        {
            //json file was WRONG, no way we can use it
            return null;
        }
    }

    /// <summary>
    /// Adds the extension to both names before renaming inside the local tracks folder.
    /// </summary>
    internal static bool RenameFile(string originalFileName, string newFileName)
    {
        return IOUtil.RenameFile(originalFileName + fileExtension, newFileName + fileExtension, fileSubPath, false);
    }
    public static void SaveJson(string fileName, string json)
    {
        IOUtil.SaveText(json, fileName + fileExtension, fileSubPath);
    }
    /// <summary>
    /// Writes to the same place LoadJson's local branch reads from: fileName plus ".json" under
    /// "Tracks/".
    /// </summary>
    public void SaveAs(string fileName)
    {
        JsonTrackNew json = TrackConverterNew.TrackToJsonTrack(this);
        string serializedData = JsonUtility.ToJson(json);
        IOUtil.SaveText(serializedData, fileName + fileExtension, fileSubPath);
    }

    /// <summary>
    /// Drops any name that starts with "UCL_" from the list IOUtil returns.
    /// </summary>
    public static List<string> GetAllLocalTrackNames()
    {
        string[] allNames = IOUtil.GetFilesIn(fileSubPath, fileExtension, true, new string[] { "ucl_downloaded" });
        List<string> localTrackNames = new List<string>();
        for (int i = 0; i < allNames.Length; i++)
        {
            if (!allNames[i].StartsWithFast("UCL_"))
            {
                localTrackNames.Add(allNames[i]);
            }
        }

        return localTrackNames;
    }

    /// <summary>
    /// Returns 1 for an empty name, a null parse or a stored world index of 0. A "UCL_" name whose
    /// local text is empty retries with "ucl_downloaded". The text is always parsed in the
    /// JsonTrack shape, whatever its version.
    /// </summary>
    public static int GetWorldIndexForLocalTrack(string trackName)
    {
        if (string.IsNullOrEmpty(trackName)) return 1;
        string json = LoadJson(trackName, TrackFileLocation.LocalFolder);
        if (string.IsNullOrEmpty(json) && trackName.StartsWith("UCL_"))
        {
            return GetWorldIndexForLocalTrack("ucl_downloaded");
        }

        JsonTrack track = JsonUtility.FromJson<JsonTrack>(json);
        if (track == null) return 1;

        Track tConverted = TrackConverter.JsonTrackToTrack(track);
        if (tConverted.WorldIndex == 0) return 1;
        return tConverted.WorldIndex;
    }
}

[System.Serializable]
public class TopPlayerData
{
    public string name;
    public int playerLevel = -1;
    public int rank;
    public DailyChallengeLeague league;
}
