/*
 * Abstract base, stored as a ScriptableObject asset, for data-sheet models: JSON parsing per
 * record, clearing and loading raw and parsed data, and value validation.
 */
using UnityEngine;

public abstract class BaseDataSheetModel : ScriptableObject
{
    public abstract DataSheetType GetDataSheetType();
    public abstract void ParseJson(int recordIndex, string json);
    public abstract DataSheetRecordRaw ParseJsonEditor(string json);
    public abstract void ClearRawData();
    public abstract void ClearData();

    public abstract void LoadBaseRawData();
    public abstract void LoadRawData();

    public abstract void ValidateValues();
}
