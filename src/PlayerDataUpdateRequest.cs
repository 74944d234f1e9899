/// <summary>
/// Request carrying serialized player data as a JSON string.
/// </summary>
public class PlayerDataUpdateRequest : BaseRequest
{
	public string json;
}
