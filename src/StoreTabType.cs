/// <summary>
/// The store's tabs by the index StoreTableViewHandler.SnapToCellType takes: the diamonds, gold
/// and pack rows. Any other index shows the diamonds.
/// </summary>
public enum StoreTabType
{
	Diamonds = 0,
	Gold = 1,
	Packs = 3
}
