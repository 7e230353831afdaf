using System;
using System.Collections;
using EvdeFen.Sql;

namespace OAuthClient
{
	// Written for the data operations of DataAccessFactory's closure (src/OAuthClient.9.cs and the files it reaches; out of
	// the build with them, 2026-12-14, restdata8): their names for what the classes hold, one line each.

	/// <summary>The response headers and cookies a request captured (XmlGetOperation3: S the headers, l the cookies).</summary>
	internal static class HeaderCapturingHandlerNames
	{
		public static VariableDictionary<string, string> S(this HeaderCapturingHandler handler) { return handler.GetHeaders2(); }

		public static VariableDictionary<string, string> l(this HeaderCapturingHandler handler) { return handler.GetCookieValues(); }
	}

	/// <summary>An item's key index (XmlStreamTablesParser: c the number of keys, k the index of a key).</summary>
	internal static class KeyIndexNames
	{
		public static int c(this Hashtable index) { return index.Count; }

		public static object k(this Hashtable index, object key) { return index[key]; }
	}

	public static partial class StringUtil2
	{
		/// <summary>The text, or the default when it is null or empty (XmlGetOperation2's and XmlSchemaOperation's name of kq).</summary>
		public static string GetString(string text, string defaultValue) { return kq(text, defaultValue); }
	}

	internal abstract partial class IConnection
	{
		/// <summary>The tables of a catalog, schema and name pattern (HttpAdoOperation's name of S).</summary>
		public InternalTableResolver GetTableResolver(string catalog, string schema, string table) { return this.S(catalog, schema, table); }
	}

	internal sealed partial class InternalTableResolver
	{
		/// <summary>True when a table of the name is in the list (x).</summary>
		public bool TableExists(string name) { return this.x(name); }

		/// <summary>The table of the name, case ignored; null when none.</summary>
		public TableInfo GetTable(string name)
		{
			foreach (TableInfo table in this.o())
			{
				if (string.Equals(table.GetTableName(), name, StringComparison.OrdinalIgnoreCase))
				{
					return table;
				}
			}
			return null;
		}
	}
}
