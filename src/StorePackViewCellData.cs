using CodeStage.AntiCheat.ObscuredTypes;

public class StorePackViewCellData {
  public DataIAPPack pack { get; private set; }
  public StoreTableViewHandler tableViewHandler { get; private set; }

  public StorePackViewCellData (DataIAPPack pack, StoreTableViewHandler tableViewHandler) {
    this.pack = pack;
    this.tableViewHandler = tableViewHandler;
  }
}
