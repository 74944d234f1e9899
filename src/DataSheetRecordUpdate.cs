/// <summary>
/// Carries one tuning change, set once in the constructor: the sheet it targets plus the row index
/// and JSON that DataSheetModel.ParseJson takes.
/// </summary>
public class DataSheetRecordUpdate
{
	public readonly DataSheetType dataSheetType;

	public readonly string json;

	public readonly int recordIndex;

	public DataSheetRecordUpdate(int recordIndex, string json, DataSheetType modelType)
	{
		this.recordIndex = recordIndex;
		this.json = json;
		dataSheetType = modelType;
	}
}
