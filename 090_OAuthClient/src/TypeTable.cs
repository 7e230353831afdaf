using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>Whether a table's script exists (TimeConstants.r, like 087's ProbeResult).</summary>
	internal enum FileCheckResult
	{
		Exists,
		ColumnsScript,
		DataScript
	}

	/// <summary>
	/// The driver's type table and metadata helpers, like 087's SqlMetadataHelpers: a type's name to the engine's type
	/// code (System.Data.DbType's, nbU) and back (nbR/GetTypeName), the binary kind of a type name (nbL), the system
	/// tables and scripts (IsSystemTable, nbf), a table's name without its #Cache/#Deleted/#Temp suffix (nbs), a column
	/// (E) and a procedure parameter (K) made from the texts of a script, and whether a table's script exists (r).
	/// </summary>
	internal static partial class TimeConstants
	{
		/// <summary>The type code of a type name ("xs:" and "System." dropped, names without case); String for a name not known, Object (13) for none.</summary>
		public static int nbU(string typeName) { return SqlTypeTable.TypeNameToCode(typeName, true); }

		/// <summary>The binary kind of a type name: 0 not binary ("binary" alone too), 2 binary:raw, 3 binary:stream, 1 any other binary:...</summary>
		public static int nbL(string typeName) { return SqlTypeTable.BinaryKind(typeName, true); }

		/// <summary>The name of a type code ("string" for a code not known).</summary>
		public static string nbR(int type) { return SqlTypeTable.CodeToTypeName(type); }

		public static string GetTypeName(int type) { return nbR(type); }

		/// <summary>A system table or script of the driver (sys_tables, sys_tables.rsd, ...).</summary>
		public static bool IsSystemTable(string name)
		{
			return name != null && name.StartsWith("sys_", StringComparison.OrdinalIgnoreCase) && SqlTypeTable.IsKnownSystemTable(Path.GetFileNameWithoutExtension(name));
		}

		/// <summary>True when the name is a system table's or script's of the driver (its own procedures' scripts are looked up among the embedded ones first).</summary>
		public static bool nbf(string name) { return IsSystemTable(name); }

		/// <summary>The table's name without its #Cache, #Deleted or #Temp suffix.</summary>
		public static string nbs(string table) { return SqlTypeTable.BaseTableName(table); }

		/// <summary>Where a table's data comes from: its own script (Exists: the table's .rsd in the Location folder or among the embedded scripts), else sys_tablecolumns, else sys_data.</summary>
		public static FileCheckResult r(string location, ResourceProvider scripts, string table)
		{
			if (!string.IsNullOrEmpty(table) && SqlUtilities.IsDeletedTable(table))
			{
				return FileCheckResult.DataScript;
			}
			if (!string.IsNullOrEmpty(table) && (!string.IsNullOrEmpty(location) && File.Exists(Path.Combine(location, table + ".rsd")) || scripts.B(table + ".rsd")))
			{
				return FileCheckResult.Exists;
			}
			if (!string.IsNullOrEmpty(location) && File.Exists(Path.Combine(location, "sys_tablecolumns.rsd")) || scripts.B("sys_tablecolumns.rsd"))
			{
				return FileCheckResult.ColumnsScript;
			}
			if (!string.IsNullOrEmpty(location) && File.Exists(Path.Combine(location, "sys_data.rsd")) || scripts.B("sys_data.rsd"))
			{
				return FileCheckResult.DataScript;
			}
			return FileCheckResult.Exists;
		}

		/// <summary>A column from the texts of a script or a derived list: its type by name, its size, precision and scale by the driver's size rules, a string key column's size capped to the key limit.</summary>
		public static ColumnInfo E(string catalog, string schema, string table, string name, string columnSize, int ordinal, string dataType, bool key, bool notNullable, string precision, string scale, string typeName, string description, bool readOnly, string references, bool version)
		{
			int type = nbU(dataType);
			ResultDataType sizes = ColumnSizeBase.Rules().k(type, Number(columnSize, -1), precision, scale, key);
			bool updatable = references != null ? StringUtil2.kd(references, false) : key && notNullable;
			return new ColumnInfo(ordinal, catalog, schema, table, name, type, nbL(dataType), sizes.ColumnSize, sizes.Precision, sizes.Scale, false, updatable, version, !notNullable, readOnly, key, false, description, references, null);
		}

		/// <summary>A procedure parameter from the texts of a script: its direction (IN/INPUT 1, INOUT 2, OUT/OUTPUT 4, RESULT_COLUMN 6, else 0) and its type by name (string when none).</summary>
		public static SpParameterInfo K(string catalog, string schema, string procedure, string name, string direction, bool nullable, bool required, string dataType, string columnSize, string scale, string description, int ordinal, ItemList<string> extraInfo)
		{
			int kind = 0;
			switch ((direction ?? "").ToUpper())
			{
				case "IN":
				case "INPUT":
					kind = 1;
					break;
				case "INOUT":
					kind = 2;
					break;
				case "OUT":
				case "OUTPUT":
					kind = 4;
					break;
				case "RESULT_COLUMN":
					kind = 6;
					break;
			}
			if (StringUtil2.Tk(dataType))
			{
				dataType = "string";
			}
			int type = nbU(dataType);
			ResultDataType sizes = ColumnSizeBase.Rules().k(type, Number(columnSize, -1), null, scale, false);
			return new SpParameterInfo(ordinal, "[" + catalog + "][" + schema + "][" + procedure + "][@" + name + "]", catalog, schema, procedure, name, kind, type, sizes.ColumnSize, sizes.Precision, sizes.Scale, nullable, required, nbR(type), description, extraInfo);
		}

		/// <summary>The qualified name of a column, "[table][column]" with the aliases when they are set (087's ColumnQualifiedName).</summary>
		public static string nbJ(ColumnInfo column)
		{
			string table = string.IsNullOrEmpty(column.GetTableAlias()) ? column.GetTableName() : column.GetTableAlias();
			string name = string.IsNullOrEmpty(column.GetColumnAlias()) ? column.GetColumnName() : column.GetColumnAlias();
			return "[" + table + "][" + name + "]";
		}

		/// <summary>True for a type name of the driver's table (087's IsKnownTypeName).</summary>
		public static bool nbv(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				return false;
			}
			foreach (string known in new[] { "string", "tinyint", "int", "integer", "int32", "long", "int64", "bigint", "short", "int16", "bool", "boolean", "float", "real", "double", "decimal", "numeric", "datetime", "timestamp", "date", "time", "timespan", "binary", "varbinary", "longvarbinary", "uuid" })
			{
				if (string.Equals(known, typeName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The column size, precision and scale of a type from the texts given (087's ComputeColumnSizes), by the connection's size rules.</summary>
		public static int[] l(IDataConnection connection, int type, string columnSize, string precision, string scale, bool key)
		{
			ColumnSizeBase rules = connection is IConnection ? ((IConnection)connection).ya() : ColumnSizeBase.Rules();
			ResultDataType sizes = rules.k(type, Number(columnSize, -1), precision, scale, key);
			return new int[] { sizes.ColumnSize, sizes.Precision, sizes.Scale };
		}

		private static int Number(string text, int fallback)
		{
			int value;
			return int.TryParse(text, out value) ? value : fallback;
		}
	}

	/// <summary>The size, precision and scale of a column of a type (k, E: the script's info of version 20 and later, and earlier; the callers do not tell them apart) and its column size (Tn).</summary>
	internal abstract partial class ColumnSizeBase
	{
		/// <summary>The rules without a connection.</summary>
		internal static ColumnSizeBase Rules()
		{
			if (d == null)
			{
				d = new ColumnSizeRules(null);
			}
			return d;
		}

		public ResultDataType k(int type, int size, string precision, string scale, bool key)
		{
			int digits;
			int places;
			return new ResultDataType(type, this.GetColumnSize(type, size, key), int.TryParse(precision, out digits) ? digits : this.GetDefaultSize(type), int.TryParse(scale, out places) ? places : this.GetDefaultPrecision(type));
		}

		public ResultDataType E(int type, int size, string precision, string scale, bool key) { return this.k(type, size, precision, scale, key); }

		public int Tn(int type, int size, bool key) { return this.GetColumnSize(type, size, key); }
	}

	/// <summary>The driver's embedded scripts for a schema (like 087's ScriptRegistry.ForConnection): the repo holds none for REST.</summary>
	internal sealed partial class ResourceProvider
	{
		public static ResourceProvider Create(string schema) { return new ResourceProvider(); }

		/// <summary>True when the script is embedded.</summary>
		public bool B(string name) { return this.x(name) != null; }

		/// <summary>The names of the embedded scripts.</summary>
		public string[] D()
		{
			List<string> names = new List<string>();
			foreach (System.Collections.DictionaryEntry entry in this.scripts)
			{
				names.Add((string)entry.Key);
			}
			return names.ToArray();
		}
	}
}
