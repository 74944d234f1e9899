/*
 * Base for a sheet whose raw rows, kept as a serialized list, become records keyed by the integer
 * form of an enum identifier. LoadBaseRawData creates the records and must run before LoadRawData
 * parses them and before any lookup. Tuning updates rewrite a raw row from JSON and reparse the
 * matching record in place. Subclasses supply the enum-to-int conversion and the record factory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class DataSheetModel<T1, T2, T3> : BaseDataSheetModel where T1 : DataSheetRecord<T2, T3> where T2 : DataSheetRecordRaw where T3 : struct, IConvertible
{
	/// <summary>
	/// Null until LoadBaseRawData runs; ClearData empties it.
	/// </summary>
	protected Dictionary<int, T1> dataSheetRecords;

	[SerializeField]
	private List<T2> dataSheetRecordsRaw = new List<T2>();

	public override void LoadBaseRawData()
	{
		dataSheetRecords = new Dictionary<int, T1>(dataSheetRecordsRaw.Count);
		foreach (T2 recordRaw in dataSheetRecordsRaw)
		{
			T1 record = CreateDataSheetRecordInstance(recordRaw);
			// Two rows with the same identifier throw ArgumentException here.
			dataSheetRecords.Add(IdentifierToInt(record.identifier), record);
		}
	}

	public override void LoadRawData()
	{
		foreach (T1 value in dataSheetRecords.Values)
		{
			value.ParseDataRaw();
		}
	}

	/// <summary>
	/// Checks every record instead of stopping at the first failure, so one error line lists each
	/// bad identifier followed by ", ".
	/// </summary>
	public override void ValidateValues()
	{
		bool allValid = true;
		string invalidIdentifiers = string.Empty;
		foreach (T1 value in dataSheetRecords.Values)
		{
			try
			{
				if (!value.ValidateData())
				{
					allValid = false;
					invalidIdentifiers = invalidIdentifiers + value.identifier + ", ";
				}
			}
			catch (Exception ex)
			{
				Debug.LogErrorFormat("Exception at record {0}, error: {1}", new object[2] { value.identifier, ex.Message });
				allValid = false;
				invalidIdentifiers = invalidIdentifiers + value.identifier + ", ";
			}
		}
		if (!allValid)
		{
			Debug.LogErrorFormat("Datasheet {0} has invalid values for records {1}", new object[2] { base.name, invalidIdentifiers });
		}
	}

	public int RecordCount()
	{
		return dataSheetRecords.Count;
	}

	public T1 GetDataSheetRecord(string unparsedIdentifier)
	{
		T3 identifier = unparsedIdentifier.ParseIdentifierEnum<T3>();
		return GetDataSheetRecord(identifier);
	}

	/// <summary>
	/// Throws KeyNotFoundException when no record has this identifier.
	/// </summary>
	public T1 GetDataSheetRecord(T3 identifier)
	{
		return dataSheetRecords[IdentifierToInt(identifier)];
	}

	public bool TryGetDataSheetRecord(string unparsedIdentifier, out T1 record)
	{
		T3 identifier;
		if (!unparsedIdentifier.TryParseIdentifierEnum<T3>(out identifier))
		{
			record = null;
			return false;
		}
		return TryGetDataSheetRecord(identifier, out record);
	}

	public bool TryGetDataSheetRecord(T3 identifier, out T1 record)
	{
		// The default enum value means none and is rejected. Any other identifier is looked up
		// and returns false if it is absent.
		if (IdentifierToInt(identifier) == IdentifierToInt(default(T3)))
		{
			record = null;
			return false;
		}
		return dataSheetRecords.TryGetValue(IdentifierToInt(identifier), out record);
	}

	protected abstract int IdentifierToInt(T3 identifier);

	public abstract T1 CreateDataSheetRecordInstance(T2 modelDataRaw);

	/// <summary>
	/// Finds the row by its index field, not its position in the list, and refuses updates for rows
	/// that do not exist with a warning.
	/// </summary>
	public override void ParseJson(int recordIndex, string json)
	{
		int rowIndex = dataSheetRecordsRaw.FindIndex((T2 i) => i.index == recordIndex);
		if (rowIndex == -1)
		{
			Debug.LogWarning("Trying to add a record through tuning is not allowed");
			return;
		}
		T2 recordRaw = dataSheetRecordsRaw[rowIndex];
		// Writes into the existing row object rather than creating a new one.
		JsonUtility.FromJsonOverwrite(json, recordRaw);
		// The identifier is read after the overwrite, so JSON that changes it selects a different
		// record.
		T3 identifier = recordRaw.identifier.ParseIdentifierEnum<T3>();
		T1 dataSheetRecord = GetDataSheetRecord(identifier);
		dataSheetRecord.ParseDataRaw(recordRaw);
	}

	/// <summary>
	/// Replaces the row with a matching identifier or appends a new one; the parsed records are not
	/// touched.
	/// </summary>
	public override DataSheetRecordRaw ParseJsonEditor(string json)
	{
		T2 recordRaw = JsonUtility.FromJson<T2>(json);
		int rowIndex = dataSheetRecordsRaw.FindIndex((T2 i) => i.identifier == recordRaw.identifier);
		if (rowIndex >= 0)
		{
			dataSheetRecordsRaw[rowIndex] = recordRaw;
		}
		else
		{
			dataSheetRecordsRaw.Add(recordRaw);
		}
		return recordRaw;
	}

	public override void ClearRawData()
	{
		dataSheetRecordsRaw.Clear();
	}

	public override void ClearData()
	{
		dataSheetRecords.Clear();
	}
}
