/// <summary>
/// Two sub-item kinds: Clip is 0 and Item is 1.
/// </summary>
public enum AudioSubItemType
{
	Clip,
	Item,
}
