using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>GetChars of a command's reader (ResultSetReader2) asked for the field length.</summary>
	public class DataReaderGetCharsTests
	{
		/// <summary>One row with the string column Name.</summary>
		private sealed class Rows : IResultSet
		{
			private int row = -1;
			public bool Previous() { return false; }
			public bool Next() { return ++row < 1; }
			public bool Absolute(int index) { return false; }
			public void Close() { }
			public ColumnInfo[] GetMetadata() { return new ColumnInfo[] { MetaInfo.CreateFrom(0, "t", "t", "Name", "Name", new ColumnInfo("Name", 16, 0)) }; }
			public object GetValue(int colIndex) { return "ada"; }
			public object GetValue(int colIndex, int dataType) { return GetValue(colIndex); }
			public int GetColumnCount() { return 1; }
			public int GetRowsAffected() { return -1; }
			public void AddNextPageWatcher(INextPageWatcher watcher) { }
		}

		[Fact]
		public void ANullBufferGivesTheFieldLengthInCharacters()
		{
			GoogleAnalyticsDataReader reader = new GoogleAnalyticsDataReader(new Rows(), "t", 0);
			reader.SetSourceDateTimeFormats(null);
			reader.FetchAllRows();
			Assert.True(reader.Read());

			Assert.Equal(3L, reader.GetChars(0, 0, null, 0, 0));
		}
	}
}
