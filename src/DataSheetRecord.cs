/*
 * Base for a parsed record that keeps its raw row and reads its enum identifier once, at
 * construction. ParseDataRaw(T1) swaps in a new row and reparses it, while identifier stays as
 * first parsed. ValidateData passes unless a subclass overrides it.
 */
using System;

[Serializable]
public abstract class DataSheetRecord<T1, T2> where T1 : DataSheetRecordRaw where T2 : struct, IConvertible
{
	public readonly T2 identifier;

	protected T1 recordRaw { get; private set; }

	public abstract void ParseDataRaw();

	public DataSheetRecord(T1 recordRaw)
	{
		this.recordRaw = recordRaw;
		identifier = recordRaw.identifier.ParseIdentifierEnum<T2>();
	}

	public void ParseDataRaw(T1 recordRaw)
	{
		this.recordRaw = recordRaw;
		ParseDataRaw();
	}

	public virtual bool ValidateData()
	{
		return true;
	}
}
