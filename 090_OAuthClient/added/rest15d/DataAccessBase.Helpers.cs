using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class DataAccessBase
	{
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

		// 087's BuildTableName as the subclasses call it.
		public string JO(SqlTable table) => BuildTableName(table);

		// 087's GetParent: the access a nested access hands its work to; 090's accesses stand alone.
		protected internal DataAccessBase g() => null;
	}

	// 087's ErrorFactory2: a the error of a code (087 d), q the formatted message (087 b).
	internal static class ErrorFactory2
	{
		public static Exception a(string code, string message, params object[] args) => ErrorFactory.Y(code, message, args);
		public static string q(string message, params object[] args) => ErrorFactory.c(message, args);
	}
}
