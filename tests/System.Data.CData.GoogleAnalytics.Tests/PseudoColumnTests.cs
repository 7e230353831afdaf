using System.Collections;
using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The Pseudo Columns connection option (PseudoColumnFilter).</summary>
	public class PseudoColumnTests
	{
		[Fact]
		public void AColumnIsPseudoForItsTableOrForEveryTableUnderAStar()
		{
			PseudoColumnFilter filter = PseudoColumnFilter.Parse("Ventes=Id,Region;*=Jour");

			Assert.True(filter.IsPseudoColumn("Ventes", "region"));
			Assert.True(filter.IsPseudoColumn("Autre", "Jour"));
			Assert.False(filter.IsPseudoColumn("Autre", "Id"));
		}

		/// <summary>One row of the columns p (pseudo), k (pseudo, a key) and v: the values "P", "K", "V".</summary>
		private sealed class Row : IResultSet
		{
			public static readonly ColumnInfo[] Columns = { Pseudo("p"), Pseudo("k"), new ColumnInfo("v", "v") };
			private static ColumnInfo Pseudo(string name) { return new ColumnInfo(new ColumnInfo(name, name), new Hashtable { { "IsPseudoColumn", "true" } }); }
			public bool Previous() { return false; }
			public bool Next() { return false; }
			public bool Absolute(int row) { return false; }
			public void Close() { }
			public ColumnInfo[] GetMetadata() { return Columns; }
			public object GetValue(int colIndex) { return "PKV".Substring(colIndex, 1); }
			public object GetValue(int colIndex, int dataType) { return GetValue(colIndex); }
			public int GetColumnCount() { return 3; }
			public int GetRowsAffected() { return -1; }
			public void AddNextPageWatcher(INextPageWatcher watcher) { }
		}

		[Fact]
		public void AResultSetDropsItsPseudoColumnsButKeepsKeys()
		{
			ColumnFilterResultSet result = new ColumnFilterResultSet(new Row(), new ColumnInfoCollection(Row.Columns), new[] { "k" }, null);

			Assert.Equal(new[] { "k", "v" }, System.Array.ConvertAll(result.GetMetadata(), c => c.GetColumnName()));
			Assert.Equal("V", result.GetValue(1));
		}

		[Fact]
		public void AnEntryWithoutAnEqualsSignIsRefused()
		{
			Assert.Throws<ProviderException>(() => PseudoColumnFilter.Parse("Ventes"));
		}
	}
}
