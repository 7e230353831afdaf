using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The version start time of the flashback query keeps its afternoon hour.</summary>
	public class FlashbackStartTimeTests
	{
		[Fact]
		public void TheStartTimeIsWrittenAndReadWithA24HourMask()
		{
			FlashbackProviderBase.TableVersionInfo version = new FlashbackProviderBase.TableVersionInfo { TableName = "\"T\"", MinimumVersion = 1, CurrentVersion = 2 };

			string sql = new ActiveRowsFlashback(null, false, false).BuildSelectQuery(version, new ColumnInfo[0]);

			Assert.Contains("TO_CHAR(versions_starttime, 'yyyy-mm-dd\"T\"HH24:MI:SS')", sql);
		}
	}
}
