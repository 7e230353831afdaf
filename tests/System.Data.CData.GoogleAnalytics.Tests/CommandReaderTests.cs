using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>A command's reader (ResultSetReader2), made and read in the order GoogleAnalyticsCommand calls it.</summary>
	public class CommandReaderTests
	{
		/// <summary>Two rows of the columns Name and Score.</summary>
		private sealed class Rows : IResultSet
		{
			private static readonly object[][] Data = { new object[] { "ada", 1 }, new object[] { "bob", 2 } };
			private int row = -1;
			public bool Previous() { return false; }
			public bool Next() { return ++row < Data.Length; }
			public bool Absolute(int index) { return false; }
			public void Close() { }
			public ColumnInfo[] GetMetadata() { return new ColumnInfo[] { Column(0, "Name", 16), Column(1, "Score", 11) }; }
			private static ColumnInfo Column(int index, string name, int type) { return MetaInfo.CreateFrom(index, "t", "t", name, name, new ColumnInfo(name, type, 0)); }
			public object GetValue(int colIndex) { return Data[row][colIndex]; }
			public object GetValue(int colIndex, int dataType) { return GetValue(colIndex); }
			public int GetColumnCount() { return 2; }
			public int GetRowsAffected() { return -1; }
			public void AddNextPageWatcher(INextPageWatcher watcher) { }
		}

		private static GoogleAnalyticsDataReader Open(bool cancelled)
		{
			GoogleAnalyticsDataReader reader = new GoogleAnalyticsDataReader(new Rows(), "t", 0);
			if (cancelled)
			{
				reader.setFetchSize(1);
			}
			reader.SetSourceDateTimeFormats(null);
			reader.FetchAllRows();
			return reader;
		}

		[Fact]
		public void TheRowsReadInOrderAndAColumnIsFoundByNameInAnyCase()
		{
			GoogleAnalyticsDataReader reader = Open(false);

			Assert.True(reader.HasRows);
			Assert.True(reader.Read());
			Assert.Equal("ada", reader["NAME"]);
			Assert.True(reader.Read());
			Assert.Equal(2, reader.GetInt32(reader.GetOrdinal("score")));
			Assert.False(reader.Read());
		}

		[Fact]
		public void ACancelledStatementsReaderHasNoRowsAndRefusesToRead()
		{
			GoogleAnalyticsDataReader reader = Open(true);

			Assert.False(reader.HasRows);
			Assert.Throws<ProviderException>(() => reader.Read());
		}

		[Fact]
		public void ANullBufferGivesTheFieldLengthInCharacters()
		{
			GoogleAnalyticsDataReader reader = Open(false);
			Assert.True(reader.Read());

			Assert.Equal(3L, reader.GetChars(0, 0, null, 0, 0));
		}
	}
}
