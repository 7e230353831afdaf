using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>A command's reader (ResultSetReader2) over one row holding a time, as CURRENT_TIME or CAST AS TIME give it.</summary>
	public class CommandReaderTimeTests
	{
		private sealed class TimeRow : IResultSet
		{
			private int row = -1;
			public bool Previous() { return false; }
			public bool Next() { return ++row < 1; }
			public bool Absolute(int index) { return false; }
			public void Close() { }
			public ColumnInfo[] GetMetadata() { return new ColumnInfo[] { MetaInfo.CreateFrom(0, "t", "t", "At", "At", new ColumnInfo("At", 17, 0)) }; }
			public object GetValue(int colIndex) { return TimeValue.FromHmsSeconds(1, 2, 3, 0); }
			public object GetValue(int colIndex, int dataType) { return GetValue(colIndex); }
			public int GetColumnCount() { return 1; }
			public int GetRowsAffected() { return -1; }
			public void AddNextPageWatcher(INextPageWatcher watcher) { }
		}

		[Fact]
		public void ATimeReadsAsItsTimeOfDayAndReadingPastTheEndTellsWhy()
		{
			GoogleAnalyticsDataReader reader = new GoogleAnalyticsDataReader(new TimeRow(), "t", 0);
			reader.SetSourceDateTimeFormats(null);
			reader.FetchAllRows();

			Assert.True(reader.Read());
			Assert.Equal(new TimeSpan(1, 2, 3), reader.GetValue(0));
			Assert.False(reader.Read());
			Exception e = Assert.ThrowsAny<Exception>(() => reader.GetValue(0));
			Assert.Equal("[302] Cannot read past the last record in the result set.", e.Message);
		}
	}
}
