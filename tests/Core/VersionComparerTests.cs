using System;
using System.Collections.Generic;
using Xunit;

namespace Tests.Core
{
	/// <summary>
	/// Version strings as the player data upgrade check compares them.
	/// </summary>
	[Collection("Game")]
	public class VersionComparerTests
	{
		[Fact]
		public void DataManagerComparer_OrdersPartsNumerically()
		{
			DataManager.VersionComparer comparer = new DataManager.VersionComparer();
			List<string> versions = new List<string> { "2.10", "1.9.3", "2", "2.9", "2.0", "10.0" };
			versions.Sort(comparer);
			Assert.Equal(new[] { "1.9.3", "2", "2.0", "2.9", "2.10", "10.0" }, versions);
			Assert.Equal(0, comparer.Compare("2.0.1", "2.0.1"));
			Assert.Throws<FormatException>(() => comparer.Compare("2.x", "2.0"));
		}

		[Fact]
		public void SharedComparer_ComparesOnlyCommonParts_AndTreatsNullAsNewer()
		{
			Assert.Equal(0, VersionComparer.CompareVersions("1.2", "1.2.5"));
			Assert.Equal(-1, VersionComparer.CompareVersions("1.9", "1.10"));
			Assert.Equal(1, VersionComparer.CompareVersions(null, "1.0"));
			Assert.Equal(1, new VersionComparer().Compare("1.0", null));
			Assert.Equal(0, VersionComparer.CompareVersions("1.a", "1.0"));
		}
	}
}
