using EvdeFen.Sql;

namespace DataAccess
{
	internal static partial class TypeNames
	{
		// 087's SqlMetadataHelpers.BuildPrimaryKeyName: PK_[catalog_][schema_]table_column, parts cut to 27 characters and a hash added past 127
		public static string f(string catalog, string schema, string table, string column)
		{
			string full = KeyName("PK", catalog, schema, table, column, null, null, null, null, 0);
			return full.Length < 128 ? full : KeyName("PK", catalog, schema, table, column, null, null, null, null, 27) + "_" + ShortHash(full);
		}

		// 087's SqlMetadataHelpers.BuildForeignKeyNameFull: FK_[catalog_][schema_]table_column_REF_[catalog_][schema_]table_column of the column and
		// the column it references, parts cut to 12 characters and a hash added past 127
		public static string Y(ColumnInfo column, string catalog, string schema, string table, string columnName)
		{
			string full = KeyName("FK", column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), catalog, schema, table, columnName, 0);
			return full.Length < 128 ? full : KeyName("FK", column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), catalog, schema, table, columnName, 12) + "_" + ShortHash(full);
		}

		private static string KeyName(string prefix, string catalog, string schema, string table, string column, string refCatalog, string refSchema, string refTable, string refColumn, int size)
		{
			bool catalogs = AppConfig.l.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false);
			bool schemas = AppConfig.l.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false);
			System.Text.StringBuilder name = new System.Text.StringBuilder(prefix);
			if (catalogs && !string.IsNullOrEmpty(catalog)) name.Append('_').Append(Shorter(catalog, size));
			if (schemas && !string.IsNullOrEmpty(schema)) name.Append('_').Append(Shorter(schema, size));
			name.Append('_').Append(Shorter(table, size)).Append('_').Append(Shorter(column, size));
			if (prefix == "FK")
			{
				name.Append("_REF");
				if (catalogs && !string.IsNullOrEmpty(refCatalog)) name.Append('_').Append(Shorter(refCatalog, size));
				if (schemas && !string.IsNullOrEmpty(refSchema)) name.Append('_').Append(Shorter(refSchema, size));
				name.Append('_').Append(Shorter(refTable, size)).Append('_').Append(Shorter(refColumn, size));
			}
			return name.ToString();
		}

		// 087's SqlMetadataHelpers.MakeShorter: the first characters and "_" with the full length
		private static string Shorter(string name, int size)
		{
			if (size == 0 || name == null || name.Length <= size) return name;
			string postFix = "_" + name.Length;
			return name.Substring(0, size - postFix.Length) + postFix;
		}

		// 087's SqlMetadataHelpers.ShortHash: a 16-bit hash of the full name, as four hex digits
		private static string ShortHash(string name)
		{
			short hash = 0;
			foreach (char c in name) hash = (short)(hash * 31 + c);
			return ((ushort)hash).ToString("X4");
		}
	}
}
