using System.Data;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The metadata helpers of the driver (type names and codes, the sys_ tables, the table kinds), held by no part of
	/// 088: ported from 087's readable twin SqlMetadataHelpers, whose members its callers call at the same places
	/// (f/GetTypeName/GetName CodeToTypeName in the same messages and type listings, a TypeNameToCode after CAST's
	/// normalisation, o GetBinaryTypeCode of a schema column, M GetBaseTableName, k IsConnectionSystemTable (088's schema
	/// GoogleAnalytics where 087's has Connect) and IsSystemTable, i IsKnownSystemTable, g IsDualTable, O EmptyForeignKeys, jfs/BaseTimeTicks UnixEpochTicks, F CreateColumn).
	/// The type codes are the engine's, System.Data.DbType's values.
	/// </summary>
	internal static class TypeNames
	{
		/// <summary>The DateTime ticks at the Unix epoch.</summary>
		public static long jfs = 621355968000000000L;
		public static long BaseTimeTicks = jfs;

		public static ForeignKeyInfo[] O = new ForeignKeyInfo[0];

		private static readonly string[] SystemTablesByPrefix = { "sys_catalogs", "sys_schemas", "sys_tables", "sys_tablecolumns", "sys_procedures", "sys_procedureparameters", "sys_keycolumns" };
		private static readonly string[] KnownSystemTables = { "sys_catalogs", "sys_schemas", "sys_tables", "sys_tablecolumns", "sys_procedures", "sys_procedureparameters", "sys_keycolumns", "sys_primarykeys", "sys_foreignkeys", "sys_connection_props", "sys_connection_properties", "sys_sqlinfo", "sys_querystats", "sys_syncstatus", "sys_options", "sys_identity", "sys_indexes", "sys_schema_files", "sys_connection_hierarchy", "sys_call", "sys_sps", "sys_spparams", "sys_data", "sys_transaction", "sys_connect", "sys_disconnect", "sys_information", "sys_tableTypes", "sys_resultset_close", "sys_extensionColumns" };

		/// <summary>One name per type code ("int" for Int32); an unknown code gives "string".</summary>
		public static string f(int typeCode)
		{
			switch ((DbType)typeCode)
			{
				case DbType.String: return "string";
				case DbType.Byte: return "tinyint";
				case DbType.Int32: return "int";
				case DbType.Int64: return "long";
				case DbType.Int16: return "short";
				case DbType.Boolean: return "bool";
				case DbType.Single: return "float";
				case DbType.Double: return "double";
				case DbType.Decimal: return "decimal";
				case DbType.DateTime: return "datetime";
				case DbType.Date: return "date";
				case DbType.Time: return "time";
				case DbType.Binary: return "binary";
				case DbType.Guid: return "uuid";
			}
			return "string";
		}

		public static string GetTypeName(int typeCode) { return f(typeCode); }

		public static string GetName(int typeCode) { return f(typeCode); }

		/// <summary>
		/// The code of a type name: null gives 13 (Object), "DATA_TYPE_NOT_SPECIFIED" -99; an "xs:" prefix is dropped, a
		/// "System." prefix dropped and the rest lower-cased; the names are compared as written (087's twin); "binary..."
		/// names are Binary; unknown names String.
		/// </summary>
		public static int a(string typeName)
		{
			if (typeName == null)
			{
				return (int)DbType.Object;
			}
			if (typeName.StartsWith("xs:"))
			{
				typeName = typeName.Substring(3);
			}
			else if (typeName.StartsWith("System."))
			{
				typeName = typeName.Substring(7).ToLower();
			}
			switch (typeName)
			{
				case "string": case "longvarchar": return (int)DbType.String;
				case "int": case "integer": case "int32": return (int)DbType.Int32;
				case "long": case "int64": case "bigint": return (int)DbType.Int64;
				case "short": case "int16": case "smallint": return (int)DbType.Int16;
				case "tinyint": return (int)DbType.Byte;
				case "bool": case "boolean": return (int)DbType.Boolean;
				case "float": case "real": return (int)DbType.Single;
				case "double": return (int)DbType.Double;
				case "decimal": case "numeric": return (int)DbType.Decimal;
				case "datetime": case "timestamp": return (int)DbType.DateTime;
				case "date": return (int)DbType.Date;
				case "time": case "timespan": return (int)DbType.Time;
				case "binary": case "varbinary": case "longvarbinary": return (int)DbType.Binary;
				case "uuid": return (int)DbType.Guid;
				case "DATA_TYPE_NOT_SPECIFIED": return -99;
			}
			return o(typeName) > 0 ? (int)DbType.Binary : (int)DbType.String;
		}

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
		public static int o(string typeName)
		{
			if (typeName.Length > 6 && string.CompareOrdinal("binary", 0, typeName, 0, 6) == 0)
			{
				if (typeName.Length > 7)
				{
					string kind = typeName.Substring(7).ToUpper();
					if (kind.Equals("RAW"))
					{
						return 2;
					}
					if (kind.Equals("STREAM"))
					{
						return 3;
					}
				}
				return 1;
			}
			return 0;
		}

		/// <summary>The table name without its "#Cache", "#Deleted" or "#Temp" suffix.</summary>
		public static string M(string tableName)
		{
			if (SqlUtilities.IsCacheTable(tableName))
			{
				return tableName.Substring(0, tableName.Length - "#Cache".Length);
			}
			if (SqlUtilities.IsDeletedTable(tableName))
			{
				return tableName.Substring(0, tableName.Length - "#Deleted".Length);
			}
			if (SqlUtilities.IsTempTable(tableName))
			{
				return tableName.Substring(0, tableName.Length - "#Temp".Length);
			}
			return tableName;
		}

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
		public static bool i(string name)
		{
			foreach (string table in KnownSystemTables)
			{
				if (string.Equals(table, name, System.StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The placeholder table DUAL.</summary>
		public static bool g(string catalog, string schema, string tableName)
		{
			return string.Equals(tableName, "dual", System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
