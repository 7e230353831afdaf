using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>An empty date-time column value read as a time gives the converter's default value.</summary>
	public class EmptyDateTimeAsTimeTests
	{
		[Fact]
		public void AnEmptyDateTimeReadAsATimeIsTheDefault()
		{
			DateTimeConverter converter = new DateTimeConverter();
			converter.Initialize(new ColumnInfo("d", 6, 0), CoreTypeConverter.Default.Clone(), CoreTypeConverter.Default.Clone());
			Assert.Null(converter.Convert("", 17, 0));
			Assert.Null(converter.Convert(null, 17, 0));
		}
	}
}
