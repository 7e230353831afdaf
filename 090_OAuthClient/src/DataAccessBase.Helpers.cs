global using ExceptionFactory = OAuthClient.ErrorFactory2;
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class DataAccessBase
	{
		// The key of a table's change-tracking state (087's MySQL and PostgreSQL CDC readers): catalog, schema and table in
		// lower case, joined with dots, an empty catalog or schema left out.
		internal static string TableStateKey(string catalog, string schema, string table)
		{
			return (StringUtil2.Tk(catalog) ? "" : catalog.ToLower() + ".") + (StringUtil2.Tk(schema) ? "" : schema.ToLower() + ".") + table.ToLower();
		}

		// 087's NormalizeIdentifier: trimmed and cased as the back end stores names.
		protected internal string hy(string identifier)
		{
			if (!StringUtil2.Tk(identifier))
			{
				if (BuildOptions.GetStoresUpperCaseIdentifiers()) identifier = identifier.Trim().ToUpper();
				else if (BuildOptions.GetStoresLowercaseIdentifiers()) identifier = identifier.Trim().ToLower();
			}
			return identifier;
		}

		// 087's ExecuteNonQuery: runs a statement and closes its result.
		protected internal void i(SQLQuery query, QueryParameterCollection parameters, int behavior)
		{
			IDataStatement statement = null;
			IResultSet result = null;
			try
			{
				statement = CreateStatement(query);
				result = ExecuteQuery(statement, parameters, behavior);
			}
			finally
			{
				result?.Close();
				statement?.Close();
			}
		}

		// 087's ExecuteSimpleQuery for a statement without rows: the text run as it is on the connection (in the open transaction).
		protected internal int ExecuteText(string sql)
		{
			Us();
			using (DbCommand command = anr.CreateCommand())
			{
				command.CommandText = sql;
				command.Transaction = transaction;
				SetCommandTimeout(command, commandTimeout);
				Y("Invoking executeText. SQL: " + sql, amf);
				return command.ExecuteNonQuery();
			}
		}

		// The same with the default behaviour.
		protected internal void i(SQLQuery query, QueryParameterCollection parameters) => i(query, parameters, 0);

		// 087's ExecuteSimpleQuery: the rows of a query on the connection, its parameters bound by name.
		protected internal DataReaderWrapper H(string sql, QueryParameterCollection parameters)
		{
			DbCommand command = anr.CreateCommand();
			command.CommandText = sql;
			command.Transaction = transaction;
			System.Reflection.PropertyInfo bindByName = command.GetType().GetProperty("BindByName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
			bindByName?.SetValue(command, true, new object[0]);
			SetCommandTimeout(command, commandTimeout);
			for (int n = 0; parameters != null && n < parameters.Size(); n++)
			{
				AddQueryParameter(command, parameters.Get(n), n + 1);
			}
			Y("Invoking executeSimpleQuery. SQL: " + sql, amf);
			return new DataReaderWrapper(command.ExecuteReader());
		}

		// 087's Connection (the open DbConnection).
		protected internal DbConnection ConnectionInfo => anr;

		// 088's GetServerVersion: the connection's server version as y (major) and the minor part, read once.
		private ServerVersion serverVersion;
		public ServerVersion t()
		{
			if (anr == null) throw hL("The connection is not open.");
			if (serverVersion == null)
			{
				string[] parts = (anr.ServerVersion ?? "").Split('.');
				serverVersion = new ServerVersion(StringUtil2.kW(parts[0], 0), parts.Length > 1 ? StringUtil2.kW(parts[1], 0) : 0);
			}
			return serverVersion;
		}

		// 087's BuildTableName as the subclasses call it.
		public string JO(SqlTable table) => BuildTableName(table);

		// 087's MaxIdentifierLength ("tablenamemaxsize"; -1 none).
		protected internal int L = -1;

		// 087's TruncateName/TruncateTable: a table name longer than maxLength is cut and ends in _ and four hex digits of its hash.
		protected internal static SqlTable Id(SqlTable table, int maxLength)
		{
			string name = table.GetName();
			if (name.Length <= maxLength || maxLength <= 0) return table;
			name = IU(name, maxLength);
			return new SqlTable(table.GetCatalog(), table.GetSchema(), name, table.HasAlias() ? table.GetAlias() : null, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
		}

		// 087's TruncateName (MySqlDataAccess's IU of a name).
		protected internal static string IU(string name, int maxLength)
		{
			if (maxLength <= 0 || name.Length <= maxLength) return name;
			string suffix = "_" + ((uint)name.GetHashCode() % 65535u).ToString("X4");
			return name.Substring(0, Math.Max(maxLength - suffix.Length, 0)) + suffix;
		}

		// 087's GetHashSuffix: the hash of catalog_schema_table without its sign.
		public string B(string catalog, string schema, string table)
		{
			int hash = (catalog + "_" + schema + "_" + table).GetHashCode();
			return "" + (hash > 0 ? hash : -hash);
		}

		// 087's ConvertValue, DropTable and CreateTempTableAs as the subclasses call them.
		public object nL(object value, int type, int scale) => ConvertValue(value, type, scale);
		public void mI(SqlTable table, bool ifExists) => DropTempTable(table, ifExists);
		public void X(SqlTable table, string select, string groupBy, bool temporary) => CreateTempCopy(table, select, groupBy, temporary);

		// 087's GetParent: the access a nested access hands its work to; 090's accesses stand alone.
		protected internal DataAccessBase g() => null;
	}

	// 088's PageWindow as its GetServerVersion fills it: y the major version, Minor the minor one.
	internal sealed class ServerVersion
	{
		public readonly int y, Minor;
		public ServerVersion(int major, int minor) { y = major; Minor = minor; }
	}

	// DatabricksDataAccess's name of the ADD COLUMN option (087 compares with 0, SqlAlterOptions.ADD_COLUMN).
	internal static class AlterOption
	{
		public const SqlAlterOptions AddColumn = SqlAlterOptions.ADD_COLUMN;
	}

	// 087's ErrorFactory2: a the error of a code (087 d), q the formatted message (087 b); ExceptionFactory is SnowflakeDataProvider's name of it.
	internal static class ErrorFactory2
	{
		public static Exception a(string code, string message, params object[] args) => ErrorFactory.Y(code, message, args);
		public static string q(string message, params object[] args) => ErrorFactory.c(message, args);
	}
}

namespace EvdeFen.Sql
{
	internal static partial class QueryType
	{
		// SnowflakeDataProvider's query kind of its DDL (088's SnowflakeAccess passes 1).
		public const int CMD_UPDATE = 1;
	}
}
