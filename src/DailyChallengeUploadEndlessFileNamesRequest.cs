/*
 * A request body carrying endless track file names, an array of RandomId values and the app
 * version.
 */
using UnityEngine;

public class DailyChallengeUploadEndlessFileNamesRequest : BaseRequest
{
    public string[] EndlessTrackFilenames;
    public int[] RandomId;
    public string AppVersion = string.Empty;
}
