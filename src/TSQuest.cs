/// <summary>
/// A quest built from a data-sheet record. Progress is a fraction of the quest's target: 0 is
/// untouched and 1 is done. Subclasses name the quest and fill in their own save fields.
/// </summary>
public abstract class TSQuest<TData, TSave> where TSave : TSQuestSaveData
{
	protected TData datasheetRecord;

	protected TSQuest(TData record, float progress)
	{
		this.datasheetRecord = record;
		this.Progress = progress;
	}

	/// <summary>
	/// The identifier of the data-sheet record, which names the quest in saves and lookups.
	/// </summary>
	public abstract string Identifier { get; }

	public float Progress { get; set; }

	/// <summary>
	/// True once the quest has reached its target.
	/// </summary>
	public bool HasReachedTarget
	{
		get { return this.Progress >= 1.0f; }
	}

	/// <summary>
	/// Returns the subclass's save data with this quest's identifier and progress filled in.
	/// </summary>
	public TSave Serialize()
	{
		TSave saveData = this.SaveSub();
		saveData.identifier = this.Identifier;
		saveData.progress = this.Progress;
		return saveData;
	}

	/// <summary>
	/// Creates the save data with the subclass's own fields. Identifier and progress are filled in
	/// by Serialize.
	/// </summary>
	public abstract TSave SaveSub();
}
