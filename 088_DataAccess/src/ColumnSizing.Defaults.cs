namespace DataAccess
{
	internal static partial class ColumnSizing
	{
		// StatementColumnResolver's constant column: its result stands in ColumnInfo's precision place, after the size: q (as U(int, int)).
		public static int GetDefaultColumnScale(int dataType, int length) { return q(dataType, length); }

		// StatementColumnResolver's constant column: its result stands in ColumnInfo's scale place: GetDefaultScale (as U(int)).
		public static int GetDefaultColumnPrecision(int dataType) { return GetDefaultScale(dataType); }

		private static readonly string[] EngineTypeNames = { "string", "longvarchar", "tinyint", "int", "integer", "int32", "long", "int64", "bigint", "short", "int16", "smallint", "bool", "boolean", "float", "real", "double", "decimal", "numeric", "datetime", "timestamp", "date", "time", "timespan", "binary", "varbinary", "longvarbinary", "uuid" };

		/// <summary>ColumnTable's type name of a column, 087's DataTypeSizing.j at its twin's place (following 090's
		/// SchemaBuilder.GetDataTypeName): the extension's name first, then the column's own, read again through its code
		/// when it is one of the engine's type names, else the name of the column's type code (TypeNames.f).</summary>
		public static string E(EvdeFen.Sql.ColumnInfo column, EvdeFen.Sql.IDataTypeExtension extension)
		{
			string text = null;
			if (extension != null)
			{
				text = extension.GetDataTypeName(column);
				if (!string.IsNullOrEmpty(text))
				{
					return text;
				}
			}
			text = column.GetDataTypeName();
			if (!string.IsNullOrEmpty(text))
			{
				if (System.Array.Exists(EngineTypeNames, name => string.Equals(name, text, System.StringComparison.OrdinalIgnoreCase)))
				{
					text = TypeNames.f(TypeNames.a(text.ToLowerInvariant()));
				}
			}
			else
			{
				text = TypeNames.f(column.GetDataType());
			}
			return text;
		}
	}
}
