/// <summary>
/// Request carrying a level as serialized text, plus its creator ID and app version.
/// </summary>
[System.Serializable]
public class UploadLevelRequest : BaseRequest
{
    public string LevelData;
    public string CreatorId;
    public string AppVersion;
}
