/// <summary>
/// Response envelope; the typed payload sits in content.
/// </summary>
public class RawResponse<T> where T:class
{
	public string result;
	public string message;
	public T content;
	public string error;
	public string error_description;
}
