using System;

namespace SqlFunctions
{
	/// <summary>
	/// The type name of a column that the sys_tablecolumns rows show (MetadataTable's column rows, j(info, extension)),
	/// following its readable twin in 090, SchemaBuilder.GetDataTypeName (src/OdbcProviderServices.cs): the
	/// data type extension's name first, then the column's own name, read again through its type code when it is one of
	/// the engine's type names, and the name of the column's type code when it has none (gp, 087's names of the codes).
	/// </summary>
	internal static partial class DataTypeSizing
	{
		private static readonly string[] EngineTypeNames = { "string", "longvarchar", "tinyint", "int", "integer", "int32", "long", "int64", "bigint", "short", "int16", "smallint", "bool", "boolean", "float", "real", "double", "decimal", "numeric", "datetime", "timestamp", "date", "time", "timespan", "binary", "varbinary", "longvarbinary", "uuid" };

		public static string j(EvdeFen.Sql.ColumnInfo columnInfo, EvdeFen.Sql.IDataTypeExtension dataTypeExtension)
		{
			string text = null;
			if (dataTypeExtension != null)
			{
				text = dataTypeExtension.GetDataTypeName(columnInfo);
				if (!string.IsNullOrEmpty(text))
				{
					return text;
				}
			}
			text = columnInfo.GetDataTypeName();
			if (!string.IsNullOrEmpty(text))
			{
				if (Array.Exists(EngineTypeNames, name => string.Equals(name, text, StringComparison.OrdinalIgnoreCase)))
				{
					text = gp(SqlMetadataHelpers.TypeNameToCode(text.ToLowerInvariant()));
				}
			}
			else
			{
				text = gp(columnInfo.GetDataType());
			}
			return text;
		}
	}
}
