namespace URUtils
{
	public static class HashUtil
	{
		/// <summary>
		/// A string hash that is the same in every run and on every machine (32-bit FNV-1a), for
		/// seeding random numbers; a null string hashes like an empty one.
		/// </summary>
		public static int StableHash(string text)
		{
			unchecked
			{
				uint hash = 2166136261;
				if (text != null)
				{
					for (int i = 0; i < text.Length; i++)
					{
						hash ^= text[i];
						hash *= 16777619;
					}
				}
				return (int)hash;
			}
		}
	}
}
