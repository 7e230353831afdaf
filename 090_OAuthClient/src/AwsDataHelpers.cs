using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>The date reads of AmazonAdoUtilsV2: a value read in its own form (the two flags of its one caller, false and true, are not told by it and change nothing), Em the seconds since 1970.</summary>
	public partial class DateParser
	{
		public static DateParser E(string text, bool first, bool second) { return F(text); }

		public long Em() { return this.ToUnixTime(); }
	}

	/// <summary>A value read as a column's data type (AmazonAdoUtilsV2.FormatValue): dates (5), datetimes (6) and times (17) as a DateParser (null when the text is no date), the rest as the text.</summary>
	internal partial class SessionSettings
	{
		public object x(string value, int dataType, int flags)
		{
			if (dataType == 5 || dataType == 6 || dataType == 17)
			{
				try
				{
					return DateParser.k(value, dataType == 5);
				}
				catch (System.FormatException)
				{
					return null;
				}
			}
			return value;
		}
	}

	/// <summary>The short names that the AWS code uses on the connection, its bulk rows and its column lists.</summary>
	internal static class AwsConnectionNames
	{
		/// <summary>The connection's id in its logs and caches: the user connection's name.</summary>
		public static string yi(this IConnection connection) { return connection.GetConnectionProperty("_userconnection"); }

		/// <summary>The rows of a bulk-row table.</summary>
		public static RowSource S(this BulkRowsManager rows, SqlTable table) { return rows.GetRowSource(table); }

		/// <summary>Whether the list holds an item of that name (without case).</summary>
		public static bool x(this IndexedList<ColumnInfo> list, string name)
		{
			foreach (ColumnInfo item in list.o())
			{
				if (string.Equals(item.GetColumnName(), name, System.StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
