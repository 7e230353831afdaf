using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>Wal2JsonParser: a delete's old key lands in the slot of the key column it names.</summary>
	public class Wal2JsonDeleteKeyTests
	{
		private static ColumnInfo Column(int ordinal, string name, int type, bool key)
		{
			return new ColumnInfo(ordinal, "", "public", "clients", "", name, null, type, 0, 0, 0, false, false, false, true, true, key, false, null, null, null);
		}

		[Fact]
		public void ADeleteKeyGoesToItsNamedColumn()
		{
			Wal2JsonParser parser = new Wal2JsonParser();
			parser.columns = new ColumnInfo[] { Column(1, "nom", 16, false), Column(2, "id", 11, true) };

			ChangeRecord delete = parser.ParseLog("{\"xid\":7,\"change\":[{\"kind\":\"delete\",\"schema\":\"public\",\"table\":\"clients\","
				+ "\"oldkeys\":{\"keynames\":[\"id\"],\"keytypes\":[\"integer\"],\"keyvalues\":[42]}}]}").Dequeue();

			Assert.Equal(2, delete.operation);
			Assert.Null(delete.values[0]);
			Assert.Equal("42", Convert.ToString(delete.values[1]));
		}
	}
}
