/// <summary>
/// Serializable wrapper for a response whose one boolean sits under the field name data.
/// </summary>
[System.Serializable]
public class BoolResponse
{
    public bool data;
}
