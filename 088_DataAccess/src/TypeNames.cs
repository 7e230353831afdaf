using System.Data;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The metadata helpers of the driver (type names and codes, the sys_ tables, the table kinds), held by no part of
	/// 088: following 087's readable twin SqlMetadataHelpers, whose members its callers call at the same places
	/// (f/GetTypeName/GetName CodeToTypeName in the same messages and type listings, a TypeNameToCode after CAST's
	/// normalisation, o GetBinaryTypeCode of a schema column, M GetBaseTableName, k IsConnectionSystemTable (088's schema
	/// GoogleAnalytics where 087's has Connect) and IsSystemTable, i IsKnownSystemTable, g IsDualTable, O EmptyForeignKeys, jfs/BaseTimeTicks UnixEpochTicks, F CreateColumn).
	/// The type codes are the engine's, System.Data.DbType's values.
	/// </summary>
	internal static partial class TypeNames
	{
		/// <summary>The DateTime ticks at the Unix epoch.</summary>
		public static long jfs = 621355968000000000L;
		public static long BaseTimeTicks = jfs;

		public static ForeignKeyInfo[] O = new ForeignKeyInfo[0];

		private static readonly string[] SystemTablesByPrefix = { "sys_catalogs", "sys_schemas", "sys_tables", "sys_tablecolumns", "sys_procedures", "sys_procedureparameters", "sys_keycolumns" };

		/// <summary>One name per type code ("int" for Int32); an unknown code gives "string".</summary>
		public static string f(int typeCode) { return SqlTypeTable.CodeToTypeName(typeCode); }

		public static string GetTypeName(int typeCode) { return f(typeCode); }

		public static string GetName(int typeCode) { return f(typeCode); }

		/// <summary>The code of a type name, names compared as written (087's twin): SqlTypeTable's.</summary>
		public static int a(string typeName) { return SqlTypeTable.TypeNameToCode(typeName, false); }

		/// <summary>
		/// A column's metadata from its texts, as 087's SqlMetadataHelpers.CreateColumn builds it at the same calls (the
		/// procedure parameters listed as columns): the type code of the type name, its binary kind, the sizes of its
		/// length and scale texts; a text key (or typed) column is held to MaxKeyColumnSize, else to 255; the flags read
		/// from the texts as the twin reads them, the arguments handed to ColumnInfo in the twin's order.
		/// </summary>
		public static ColumnInfo F(string catalog, string schema, string table, string name, string columnSize, int ordinal, string dataType, bool key, bool nonNullable, string precision, string scale, string typeName, string description, bool isReadonly, string references, bool version)
		{
			int typeCode = a(dataType);
			int binaryKind = o(dataType);
			int[] sizes = ColumnSizing.a(typeCode, columnSize, description);
			int size = sizes[0];
			int precisionSize = sizes[1];
			int scaleSize = sizes[2];
			if (key && (int)DbType.String == typeCode)
			{
				int maxKeySize = AppConfig.l.GetConfigAsInteger(DbOptions.MaxKeyColumnSize);
				if (maxKeySize > 0)
				{
					size = System.Math.Min(maxKeySize, size);
				}
				else
				{
					size = System.Math.Min(255, size);
					if (precisionSize > size)
					{
						precisionSize = size;
					}
				}
			}
			bool keyable = precision != null ? StringUtil.ParseBool(precision, false) : !key;
			bool updateable = references != null ? StringUtil.ParseBool(references, false) : key && nonNullable;
			return new ColumnInfo(ordinal, catalog, schema, table, table, name, name, typeCode, binaryKind, size, precisionSize, scaleSize, isReadonly, updateable, version, keyable, nonNullable, key, false, scale, null, (System.Collections.Hashtable)null);
		}

		/// <summary>The binary kind of a "binary..." type name longer than "binary": RAW 2, STREAM 3, any other 1; else 0.</summary>
		public static int o(string typeName) { return SqlTypeTable.BinaryKind(typeName, false); }

		/// <summary>The table name without its "#Cache", "#Deleted" or "#Temp" suffix.</summary>
		public static string M(string tableName) { return SqlTypeTable.BaseTableName(tableName); }

		/// <summary>Whether the name is one of the driver's sys_ tables or procedures (the listing ones by prefix).</summary>
		public static bool k(string tableName)
		{
			if (tableName == null || !tableName.StartsWith("sys_", System.StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			foreach (string prefix in SystemTablesByPrefix)
			{
				if (tableName.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			foreach (string prefix in new[] { "sys_querystats", "sys_syncstatus", "sys_call", "sys_sps", "sys_spparams", "sys_data", "sys_transaction", "sys_connect", "sys_tableTypes", "sys_resultset_close" })
			{
				if (tableName.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			foreach (string name in new[] { "sys_primarykeys", "sys_foreignkeys", "sys_connection_props", "sys_connection_properties", "sys_sqlinfo", "sys_options", "sys_identity", "sys_indexes", "sys_schema_files", "sys_connection_hierarchy", "sys_disconnect", "sys_information", "sys_extensionColumns", "sys_installtriallicense", "sys_activatelicense" })
			{
				if (string.Equals(tableName, name, System.StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>A known sys_ table whose catalog is empty or "EvdeFen" and whose schema is empty or "GoogleAnalytics".</summary>
		public static bool k(string catalog, string schema, string tableName)
		{
			return tableName != null && tableName.StartsWith("sys_", System.StringComparison.OrdinalIgnoreCase) && i(tableName)
				&& (string.IsNullOrEmpty(catalog) || string.Equals(catalog, "EvdeFen", System.StringComparison.OrdinalIgnoreCase))
				&& (string.IsNullOrEmpty(schema) || string.Equals(schema, "GoogleAnalytics", System.StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Whether the name is exactly one of the sys_ tables (case ignored).</summary>
		public static bool i(string name) { return SqlTypeTable.IsKnownSystemTable(name); }

		/// <summary>The placeholder table DUAL.</summary>
		public static bool g(string catalog, string schema, string tableName)
		{
			return string.Equals(tableName, "dual", System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
