using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The reader over the rows of an inserted table (ColumnMap, RowSetReader).</summary>
	public class RowSetReaderTests
	{
		[Fact]
		public void AnExplicitNullReadsAsNullAndAColumnIsFoundByName()
		{
			ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
			columns.Add(new ColumnInfo("Name", "Name"));
			columns.Add(new ColumnInfo("Score", "Score"));
			ColumnMap map = new ColumnMap(null, columns);
			ObjectList values = new ObjectList();
			values.Add("ada");
			values.Add(ExplicitNullMarker.O);
			map.AddView(values);

			RowSetReader reader = new RowSetReader(map);

			Assert.True(reader.MoveNext());
			Assert.Equal("ada", reader.GetString(reader.GetOrdinal("Name")));
			Assert.True(reader.IsNull(1));
			Assert.Null(reader.GetString(1));
			Assert.False(reader.MoveNext());
		}
	}
}
