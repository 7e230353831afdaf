using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>Greater-than and less-than conditions between two timestamp values.</summary>
	public class ValueComparerTimestampOrderTests
	{
		private static DateTimeValue Timestamp(int hour)
		{
			DateTimeValue value = new DateTimeValue(new DateTime(2024, 3, 5, hour, 0, 0));
			value.ic(1);
			return value;
		}

		[Fact]
		public void LaterTimestampIsBigger()
		{
			ValueComparer comparer = new ValueComparer(null);
			Assert.True(comparer.Compare(Timestamp(10), Timestamp(9), ComparisonType.BIGGER));
			Assert.False(comparer.Compare(Timestamp(9), Timestamp(10), ComparisonType.BIGGER_EQUAL));
		}

		[Fact]
		public void EarlierTimestampIsSmaller()
		{
			ValueComparer comparer = new ValueComparer(null);
			Assert.True(comparer.Compare(Timestamp(9), Timestamp(10), ComparisonType.SMALLER));
			Assert.True(comparer.Compare(Timestamp(9), Timestamp(9), ComparisonType.SMALLER_EQUAL));
		}
	}
}
