using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// The execution modes of a statement, the bits of its CommandBehavior: schema only (H), key info (g), a single row
	/// (F), read sequentially (IsCacheable): ProviderUtilities' logs and the page readers test a mode with them.
	/// </summary>
	internal static class ExecutionModes
	{
		public static bool H(int mode) { return (mode & (int)System.Data.CommandBehavior.SchemaOnly) != 0; }

		public static bool g(int mode) { return (mode & (int)System.Data.CommandBehavior.KeyInfo) != 0; }

		public static bool F(int mode) { return (mode & (int)System.Data.CommandBehavior.SingleRow) != 0; }

		public static bool IsCacheable(int mode) { return (mode & (int)System.Data.CommandBehavior.SequentialAccess) != 0; }
	}

	/// <summary>The value kinds of JSON nodes under the name ProviderUtilities.MapTypeCode gives them (F string, m boolean, iaj number): JsonNodeKind's.</summary>
	internal abstract class ColumnTypeCodes<T> : JsonNodeKind<T> where T : JsonNodeKind<T>
	{
		private ColumnTypeCodes() : base(0, null, null, 0, null)
		{
		}
	}

	/// <summary>The options of a column listing (GetIndexes, ListIndexesOperation): three flags that no caller explains; the listing gives every column.</summary>
	internal sealed class ColumnQueryOptions
	{
		public bool S;
		public bool y;
		public bool H;
	}

	/// <summary>The indexes gathered by ProviderUtilities.GetIndexes: u adds one, F gives them all.</summary>
	internal sealed class IndexBuilder
	{
		private readonly ItemList<IndexInfo> items = new ItemList<IndexInfo>();

		public void u(IndexInfo item) { items.Add(item); }

		public IndexInfo[] F() { return items.ToArray(); }
	}

	/// <summary>The foreign keys gathered by ProviderUtilities.GetForeignKeys: u adds one, V gives them all.</summary>
	internal sealed class ForeignKeyBuilder
	{
		private readonly ItemList<ForeignKeyInfo> items = new ItemList<ForeignKeyInfo>();

		public void u(ForeignKeyInfo item) { items.Add(item); }

		public ForeignKeyInfo[] V() { return items.ToArray(); }
	}

	/// <summary>A table name read from a tokenizer ("catalog.schema.table", "schema.table" or "table"), as the engine's grammar reads it.</summary>
	internal static class TableNameReader
	{
		public static SqlTable k(SqlTokenizer tokenizer) { return SqlFunctions.AliasHelper.ParseTableName(tokenizer, null); }
	}

	/// <summary>
	/// The key names of the driver's metadata (following 087's SqlMetadataHelpers: BuildPrimaryKeyName,
	/// BuildForeignKeyName, EmptyForeignKeys): d no foreign keys; l a primary key's name "PK[_catalog][_schema]_table_column";
	/// E a foreign key's name "FK[_catalog][_schema]_table_column_REF[_catalog][_schema]_table_column" (catalogs and
	/// schemas only when the engine options SupportsMultipleCatalogs/SupportsMultipleSchemas say so); a name of 128
	/// characters or more is made of parts cut to 27 (primary) or 12 (foreign) characters, with a hash of the full name.
	/// </summary>
	internal static partial class TimeConstants
	{
		public static readonly ForeignKeyInfo[] d = new ForeignKeyInfo[0];

		private static bool Multiple(DbOptions option) { return DataAccessFactory.GlobalConfig.GetConfigAsBoolean(option, false); }

		public static string l(string catalog, string schema, string table, string column)
		{
			TextBuilder2 name = new TextBuilder2();
			name.nwd("PK");
			if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil2.Tk(catalog)) { name.nwd("_").nwd(catalog); }
			if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil2.Tk(schema)) { name.nwd("_").nwd(schema); }
			name.nwd("_").nwd(table);
			name.nwd("_").nwd(column);
			if (name.t() < 128)
			{
				return name.ToString();
			}
			TextBuilder2 shorter = new TextBuilder2();
			shorter.nwd("PK");
			if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil2.Tk(catalog)) { shorter.nwd("_").nwd(MakeShorter(catalog, 27)); }
			if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil2.Tk(schema)) { shorter.nwd("_").nwd(MakeShorter(schema, 27)); }
			shorter.nwd("_").nwd(MakeShorter(table, 27));
			shorter.nwd("_").nwd(MakeShorter(column, 27));
			shorter.nwd("_").nwd(ShortHash(name.ToString()));
			return shorter.ToString();
		}

		public static string E(ColumnInfo column, string catalog, string schema, string table, string refColumn)
		{
			string[] parts = { column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), catalog, schema, table, refColumn };
			string full = ForeignKeyName(parts, 0);
			return full.Length < 128 ? full : ForeignKeyName(parts, 12) + "_" + ShortHash(full);
		}

		private static string ForeignKeyName(string[] p, int size)
		{
			TextBuilder2 name = new TextBuilder2();
			name.nwd("FK");
			if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil2.Tk(p[0])) { name.nwd("_").nwd(Cut(p[0], size)); }
			if (Multiple(DbOptions.SupportsMultipleSchemas) && !StringUtil2.Tk(p[1])) { name.nwd("_").nwd(Cut(p[1], size)); }
			name.nwd("_").nwd(Cut(p[2], size));
			name.nwd("_").nwd(Cut(p[3], size));
			name.nwd("_REF");
			if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil2.Tk(p[4])) { name.nwd("_").nwd(Cut(p[4], size)); }
			if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil2.Tk(p[5])) { name.nwd("_").nwd(Cut(p[5], size)); }
			name.nwd("_").nwd(Cut(p[6], size));
			name.nwd("_").nwd(Cut(p[7], size));
			return name.ToString();
		}

		private static string Cut(string text, int size) { return size == 0 ? text : MakeShorter(text, size); }

		/// <summary>A name cut to the size with its original length appended: ("CustomerAddresses", 12) gives "CustomerA_17".</summary>
		private static string MakeShorter(string longName, int preferredSize)
		{
			if (longName == null || longName.Length <= preferredSize)
			{
				return longName;
			}
			string postFix = "_" + longName.Length;
			return longName.Substring(0, preferredSize - postFix.Length) + postFix;
		}

		/// <summary>A 16-bit hash of the name (times 31 plus each character, wrapping), as 4 hex digits.</summary>
		private static string ShortHash(string objectName)
		{
			short hash = 0;
			for (int i = 0; i < objectName.Length; ++i)
			{
				hash = unchecked((short)(hash * 31 + objectName[i]));
			}
			return ((ushort)hash).ToString("X4");
		}
	}

	/// <summary>ProviderUtilities' names for the connection, its tables, statements and values.</summary>
	internal static class ProviderUtilitiesNames
	{
		/// <summary>The connection's driver profile (the Profile property's settings): this build reads none, so yt gives none and gL no settings; a Profile the user sets is refused.</summary>
		public static object yt(this IConnection connection)
		{
			if (!StringUtil2.Tk(connection.GetConnectionProperty("Profile")))
			{
				throw new MelmeTro.MIRORELException("Profile", "The Profile connection property is not available: driver profiles are not part of this build.");
			}
			return null;
		}

		public static VariableDictionary<string, string> gL(this IConnection connection) { return new VariableDictionary<string, string>(); }

		/// <summary>The columns of the tables that match (the options' flags are not told by the callers).</summary>
		public static ColumnInfo[] V(this IConnection connection, string catalog, string schema, string table, ColumnQueryOptions options) { return connection.GetColumns(catalog, schema, table); }

		public static ColumnInfo[] GetColumns(this IConnection connection, string catalog, string schema, string table, ColumnQueryOptions options) { return connection.V(catalog, schema, table, options); }

		/// <summary>The tables that match, with the views when asked.</summary>
		public static InternalTableResolver r(this IConnection connection, string catalog, string schema, string table, bool withViews)
		{
			InternalTableResolver tables = connection.S(catalog, schema, table);
			if (withViews)
			{
				foreach (TableInfo view in connection.Y(catalog, schema, table, null))
				{
					tables.u(view);
				}
			}
			return tables;
		}

		/// <summary>The table of the name (without case); an unknown name raises the list's error.</summary>
		public static TableInfo r(this InternalTableResolver tables, string name) { return tables.N(name); }

		/// <summary>An extra information of the table of the name (SharePointOperationBase: its "internaltablename").</summary>
		public static string fQ(this InternalTableResolver tables, string name, string info) { return tables.N(name).GetExtraInfo(info); }

		/// <summary>Keeps the tables that the kind shows: 1001 drops the hidden ones; another kind keeps those of the catalog.</summary>
		public static void F(this InternalTableResolver tables, int kind, string catalog)
		{
			if (kind == 1001)
			{
				tables.o().RemoveAll(table => table.GetIsHidden());
				tables.W();
			}
			else
			{
				tables.Filter(kind, StringUtil2.Tk(catalog) ? null : catalog, null);
			}
		}

		/// <summary>The procedure that a CALL/EXEC statement names, null for another statement.</summary>
		public static SqlTable GetStoredProcedureName(this SqlParser parser)
		{
			SqlCallSPStatement call = parser.GetStatement() as SqlCallSPStatement;
			return call == null ? null : new SqlTable(call.GetSPName());
		}

		/// <summary>Whether a column has no value expression.</summary>
		public static bool IsValueNull(this SqlColumn column) { return column.GetValueExpr() == null; }

		/// <summary>A value as text (an empty value: the default given); the engine writes values in the invariant culture.</summary>
		public static string GetValueAsString(this SqlValue value, string defaultValue, System.Globalization.CultureInfo culture) { return value.GetValueAsString(defaultValue); }

		/// <summary>The enumerator of an engine list.</summary>
		public static ItemEnumerator<T> a<T>(this SqlFunctions.ItemList<T> list) { return new ItemEnumerator<T>(System.Linq.Enumerable.ToArray(list)); }
	}

	/// <summary>ProviderUtilities' list and escaping helpers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>An array as a list to walk.</summary>
		public static string[] wE(string[] values) { return values ?? new string[0]; }

		/// <summary>A list's items as an array.</summary>
		public static string[] UZ(ItemList<string> values) { return values.ToArray(); }

		/// <summary>A comma-separated list, its items trimmed or not.</summary>
		public static string[] Lj(string text, bool trim) { return Split(text, trim); }

		/// <summary>A name escaped for an XML attribute of a generated schema (the two flags are not told by the callers).</summary>
		public static string Eu(string text, bool first, bool second) { return EE(text); }

		/// <summary>A name escaped for an XML attribute of a generated schema (the other branch of the same choice; the callers do not tell how it differs).</summary>
		public static string Ec(string text) { return EE(text); }
	}
}

namespace OAuthClient
{
	/// <summary>The HTTP request errors of ProviderUtilities.CreateHttpSettingsFrom: S makes the error of a code, H the message of a URL that is not http or https.</summary>
	internal static partial class ErrorFactory
	{
		public static readonly string H = "The URL must use the http or https scheme.";

		public static System.Exception S(string code, string message, object[] args) { return new MelmeTro.MIRORELException(code, c(message, args)); }
	}
}
