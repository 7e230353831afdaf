using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The PostgreSQL change log's wal2json format read through the driver's JSON reader (Wal2JsonParser).</summary>
	public class ChangeLogParserTests
	{
		private static Wal2JsonParser Parser()
		{
			return new Wal2JsonParser { columns = new[] { new ColumnInfo("id", "id"), new ColumnInfo("name", "name"), new ColumnInfo("u", "u") } };
		}

		[Fact]
		public void ReadsChangesByColumnNameAndTheCommitTime()
		{
			Wal2JsonParser parser = Parser();
			var changes = parser.ParseLog("{\"xid\":5,\"timestamp\":\"2024-01-02 03:04:05+00\",\"change\":[" +
				"{\"kind\":\"update\",\"schema\":\"public\",\"table\":\"t\",\"columnnames\":[\"name\",\"id\",\"u\"],\"columntypes\":[\"text\",\"integer\",\"text\"],\"columnvalues\":[\"\\\"a\\\"\",7,\"null\"]}," +
				"{\"kind\":\"delete\",\"schema\":\"public\",\"table\":\"t\",\"oldkeys\":{\"keynames\":[\"id\"],\"keytypes\":[\"integer\"],\"keyvalues\":[8]}}]}");
			Assert.Equal("2024-01-02 03:04:05+00", parser.commitTimestamp);
			ChangeRecord update = changes.Dequeue();
			Assert.Equal(1, update.operation);
			Assert.Equal(new object[] { 7, "\"a\"", "null" }, update.values);
			ChangeRecord delete = changes.Dequeue();
			Assert.Equal(2, delete.operation);
			Assert.Equal(8, delete.values[0]);
			Assert.Empty(changes);
		}
	}
}
