using System;
using System.Data;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The drivers' type-name table, once for 088 (TypeNames) and 090 (TimeConstants), as 087's
	/// SqlMetadataHelpers holds it: a type name to the engine's type code (System.Data.DbType's) and back, the binary kind
	/// of a type name, the known sys_ tables and a table's name without its #Cache/#Deleted/#Temp suffix. anyCase: names
	/// compared without case (090), else as written (087, 088).
	/// </summary>
	public static class SqlTypeTable
	{
		private static readonly string[] Names = { "string longvarchar", "tinyint", "int integer int32", "long int64 bigint", "short int16 smallint", "bool boolean", "float real", "double", "decimal numeric", "datetime timestamp", "date", "time timespan", "binary varbinary longvarbinary", "uuid" };
		private static readonly DbType[] Types = { DbType.String, DbType.Byte, DbType.Int32, DbType.Int64, DbType.Int16, DbType.Boolean, DbType.Single, DbType.Double, DbType.Decimal, DbType.DateTime, DbType.Date, DbType.Time, DbType.Binary, DbType.Guid };
		private static readonly string[] SystemTables = { "sys_catalogs", "sys_schemas", "sys_tables", "sys_tablecolumns", "sys_procedures", "sys_procedureparameters", "sys_keycolumns", "sys_primarykeys", "sys_foreignkeys", "sys_connection_props", "sys_connection_properties", "sys_sqlinfo", "sys_querystats", "sys_syncstatus", "sys_options", "sys_identity", "sys_indexes", "sys_schema_files", "sys_connection_hierarchy", "sys_call", "sys_sps", "sys_spparams", "sys_data", "sys_transaction", "sys_connect", "sys_disconnect", "sys_information", "sys_tableTypes", "sys_resultset_close", "sys_extensionColumns" };

		/// <summary>The code of a type name: null gives 13 (Object), DATA_TYPE_NOT_SPECIFIED -99; an "xs:" prefix is dropped, a "System." prefix dropped and the rest lower-cased; "binary:..." names are Binary; unknown names String.</summary>
		public static int TypeNameToCode(string typeName, bool anyCase)
		{
			if (typeName == null)
			{
				return (int)DbType.Object;
			}
			typeName = typeName.StartsWith("xs:") ? typeName.Substring(3) : typeName.StartsWith("System.") ? typeName.Substring(7).ToLower() : typeName;
			StringComparison comparison = anyCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			for (int i = 0; i < Names.Length; i++)
			{
				if (Array.Exists(Names[i].Split(' '), name => string.Equals(name, typeName, comparison)))
				{
					return (int)Types[i];
				}
			}
			if (string.Equals(typeName, "DATA_TYPE_NOT_SPECIFIED", comparison))
			{
				return -99;
			}
			return BinaryKind(typeName, anyCase) > 0 ? (int)DbType.Binary : (int)DbType.String;
		}

		/// <summary>One name per type code ("int" for Int32); an unknown code gives "string".</summary>
		public static string CodeToTypeName(int typeCode)
		{
			int i = Array.IndexOf(Types, (DbType)typeCode);
			return i < 0 ? "string" : Names[i].Split(' ')[0];
		}

		/// <summary>The binary kind of a "binary..." type name longer than "binary": RAW 2, STREAM 3, any other 1; else 0.</summary>
		public static int BinaryKind(string typeName, bool anyCase)
		{
			if (typeName.Length <= 6 || string.Compare(typeName, 0, "binary", 0, 6, anyCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) != 0)
			{
				return 0;
			}
			string kind = typeName.Length > 7 ? typeName.Substring(7).ToUpper() : "";
			return kind == "RAW" ? 2 : kind == "STREAM" ? 3 : 1;
		}

		/// <summary>Whether the name is exactly one of the sys_ tables (case ignored).</summary>
		public static bool IsKnownSystemTable(string name)
		{
			return Array.Exists(SystemTables, table => string.Equals(table, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The table name without its "#Cache", "#Deleted" or "#Temp" suffix.</summary>
		public static string BaseTableName(string tableName)
		{
			foreach (string suffix in new[] { "#Cache", "#Deleted", "#Temp" })
			{
				if (tableName != null && tableName.Length > suffix.Length && tableName.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
				{
					return tableName.Substring(0, tableName.Length - suffix.Length);
				}
			}
			return tableName;
		}
	}
}
