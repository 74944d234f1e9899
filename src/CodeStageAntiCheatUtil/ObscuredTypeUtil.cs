using CodeStage.AntiCheat.ObscuredTypes;

namespace CodeStageAntiCheatUtil
{
	/// <summary>
	/// Reads obscured strings (ids kept obscured in the data sheet) as plain strings.
	/// </summary>
	public static class ObscuredTypeUtil
	{
		/// <summary>
		/// True for a missing value and for an empty one.
		/// </summary>
		public static bool IsNullOrEmpty(ObscuredString value)
		{
			return ReferenceEquals(value, null) || string.IsNullOrEmpty((string)value);
		}

		/// <summary>
		/// The plain value; empty for a missing one.
		/// </summary>
		public static string ToPlain(ObscuredString value)
		{
			return IsNullOrEmpty(value) ? string.Empty : (string)value;
		}
	}
}
