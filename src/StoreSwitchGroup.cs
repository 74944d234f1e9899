/// <summary>
/// The store's currency switch: the tab each currency's add button opens.
/// </summary>
public static class StoreSwitchGroup
{
	public enum SwitchGroup
	{
		Diamond = (int)StoreTabType.Diamonds,
		Gold = (int)StoreTabType.Gold,
		Pack = (int)StoreTabType.Packs
	}
}
