/// <summary>
/// Request fields naming an app version, a language and a datasheet, each starting as an empty
/// string.
/// </summary>
public class DatasheetVersionRequest : BaseRequest
{
	public string AppVersion = string.Empty;

	public string LanguageId = string.Empty;

	public string DatasheetIdentifier = string.Empty;
}
