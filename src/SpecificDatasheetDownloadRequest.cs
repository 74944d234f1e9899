/// <summary>
/// Request body naming one data sheet by Identifier, along with AppVersion; both default to empty
/// strings.
/// </summary>
public class SpecificDatasheetDownloadRequest : BaseRequest
{
    public string AppVersion = string.Empty;
    public string Identifier = string.Empty;
}
