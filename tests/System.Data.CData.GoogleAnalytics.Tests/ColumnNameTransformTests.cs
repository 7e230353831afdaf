using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>ColumnNameTransformEvents: column names shortened to a length, each kept unique by a counter, as the new alias.</summary>
	public class ColumnNameTransformTests
	{
		private static ColumnInfo Column(int ordinal, string name)
		{
			return new ColumnInfo(ordinal, "", "", "", "", name, null, 16, 250, -1, -1, false, false, false, true, true, false, false, null, null, null);
		}

		[Fact]
		public void NamesAreCutAndAClashGetsACounter()
		{
			ColumnNameTransformEvents transform = new ColumnNameTransformEvents();
			transform.SetMaxNameLength(9);
			TransformEventArgs e = new TransformEventArgs(null, new[] { Column(1, "CustomerName"), Column(2, "CustomerNumber"), Column(3, "Sessions") });

			transform.FireTransformSchema(e);

			Assert.Equal("Customer", e.TransformedColumns[0].GetColumnAlias());
			Assert.Equal("Custome0", e.TransformedColumns[1].GetColumnAlias());
			Assert.Equal("Sessions", e.TransformedColumns[2].GetColumnAlias());
			Assert.Equal("CustomerNumber", e.TransformedColumns[1].GetColumnName());
		}

		[Fact]
		public void WithoutARuleTheColumnsPassThrough()
		{
			ColumnInfo[] columns = { Column(1, "CustomerName") };
			TransformEventArgs e = new TransformEventArgs(null, columns);

			new ColumnNameTransformEvents().FireTransformSchema(e);

			Assert.Same(columns, e.TransformedColumns);
		}
	}
}
