using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>A transform that returns more columns than its source result set.</summary>
	public class TransformedResultSetTests
	{
		private sealed class Source : IResultSet
		{
			public static readonly ColumnInfo[] Columns = { new ColumnInfo("a", "a"), new ColumnInfo("b", "b") };
			public bool Previous() { return false; }
			public bool Next() { return false; }
			public bool Absolute(int row) { return false; }
			public void Close() { }
			public ColumnInfo[] GetMetadata() { return Columns; }
			public object GetValue(int colIndex) { return "AB".Substring(colIndex, 1); }
			public object GetValue(int colIndex, int dataType) { return GetValue(colIndex); }
			public int GetColumnCount() { return 2; }
			public int GetRowsAffected() { return -1; }
			public void AddNextPageWatcher(INextPageWatcher watcher) { }
		}

		private sealed class RepeatFirstColumn : ITransformEvents
		{
			public void FireTransformSchema(TransformEventArgs args)
			{
				args.TransformedColumns = new[] { args.Columns[0], args.Columns[1], new ColumnInfo("a", "a") };
			}
		}

		[Fact]
		public void AnExtraOutputColumnReadsItsSourceColumn()
		{
			TransformedResultSet result = new TransformedResultSet(new RepeatFirstColumn(), null, new Source());

			Assert.Equal(3, result.GetMetadata().Length);
			Assert.Equal("B", result.GetValue(1));
			Assert.Equal("A", result.GetValue(2));
		}
	}
}
