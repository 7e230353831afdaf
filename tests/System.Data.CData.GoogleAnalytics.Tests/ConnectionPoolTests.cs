using System.Threading;
using System.Threading.Tasks;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The driver's pool of engine connections (ConnectionPool) handing out and taking back connections.</summary>
	public class ConnectionPoolTests
	{
		private sealed class TestSql : DataAccess.Sql
		{
			public TestSql() : base("test") { }
			public override void OpenConnection() { }
			public override void CloseConnection() { }
		}

		private sealed class TestSqlBuilder : ISqlBuilder
		{
			public DataAccess.Sql BuildSql(string text) { return new TestSql(); }
		}

		[Fact]
		public void WithoutAWaitTimeTheRoomABrokenConnectionLeavesServesTheOneWaiting()
		{
			ConnectionPool pool = new ConnectionPool("test", null, null, new ColumnIndex(), new PoolSettings(0, 1, 60000, 0, 0, true, false), new TestSqlBuilder());
			DataAccess.Sql first = pool.GetConnection();
			Task<DataAccess.Sql> waiting = Task.Run(() => pool.GetConnection());
			Thread.Sleep(200);

			first.SetState(DataAccess.Sql.StateBroken);
			pool.ReturnConnection(first);

			Assert.True(waiting.Wait(TimeSpan.FromSeconds(10)));
			Assert.NotSame(first, waiting.Result);
			pool.Dispose();
		}
	}
}
