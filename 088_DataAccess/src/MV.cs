using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Firebird over ODBC, which ConnectionFactory makes when MV.f(providerName) holds: 087's FirebirdDialect at the
	/// same place of 087's DataAccessFactory, matching it member for member over 088's ODBC back end (OdbcProvider, 087's
	/// OdbcDialect): column and key metadata are read from the RDB$ system tables.
	/// </summary>
	internal class MV : OdbcProvider
	{
		public MV(EvdeFen.Sql.IDataConnection connection) : base(connection)
		{
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			EnsureConnected();
			Log(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), columnLogLevel);
			// Key names are fetched first so that CreateColumnInfo can flag key columns while reading each row.
			ItemList2<string> keyColumns = this.GetPrimaryKeyNames(catalog, schema, table);
			TextBuffer sql = new TextBuffer();
			sql.Append("SELECT ");
			sql.Append("  null AS TABLE_CATALOG, ");
			sql.Append("  null AS TABLE_SCHEMA, ");
			sql.Append("  rfr.rdb$relation_name AS TABLE_NAME, ");
			sql.Append("  rfr.rdb$field_name AS COLUMN_NAME, ");
			sql.Append("  null AS COLUMN_DATA_TYPE, ");
			sql.Append("  fld.rdb$field_sub_type AS COLUMN_SUB_TYPE, ");
			sql.Append("  CAST(fld.rdb$field_length AS integer) AS COLUMN_SIZE, ");
			sql.Append("  CAST(fld.rdb$field_precision AS integer) AS NUMERIC_PRECISION, ");
			sql.Append("  CAST(fld.rdb$field_scale AS integer) AS NUMERIC_SCALE, ");
			sql.Append("  CAST(fld.rdb$character_length AS integer) AS CHARACTER_MAX_LENGTH, ");
			sql.Append("  CAST(fld.rdb$field_length AS integer) AS CHARACTER_OCTET_LENGTH, ");
			sql.Append("  rfr.rdb$field_position AS ORDINAL_POSITION, ");
			sql.Append("  null AS DOMAIN_CATALOG, ");
			sql.Append("  null AS DOMAIN_SCHEMA, ");
			sql.Append("  rfr.rdb$field_source AS DOMAIN_NAME, ");
			sql.Append("  null AS SYSTEM_DATA_TYPE, ");
			sql.Append("  rfr.rdb$default_source AS COLUMN_DEFAULT, ");
			sql.Append("  fld.rdb$computed_source AS COMPUTED_SOURCE, ");
			sql.Append("  fld.rdb$dimensions AS COLUMN_ARRAY, ");
			sql.Append("  coalesce(fld.rdb$null_flag, rfr.rdb$null_flag) AS COLUMN_NULLABLE, ");
			sql.Append("  0 AS IS_READONLY, ");
			// The type name comes from RDB$FIELD_TYPE. For the integer storage types 7, 8 and 16,
			// RDB$FIELD_SUB_TYPE also applies: 0 means the plain integer, 1 NUMERIC and 2 DECIMAL.
			// GetTypeCodeByName consumes these names, so the two must stay in step.
			sql.Append("  CASE fld.RDB$FIELD_TYPE ");
			sql.Append("    WHEN 7 THEN ");
			sql.Append("      CASE fld.RDB$FIELD_SUB_TYPE ");
			sql.Append("        WHEN 0 THEN 'SMALLINT' ");
			sql.Append("        WHEN 1 THEN 'NUMERIC' ");
			sql.Append("        WHEN 2 THEN 'DECIMAL' ");
			sql.Append("      END ");
			sql.Append("    WHEN 8 THEN ");
			sql.Append("      CASE fld.RDB$FIELD_SUB_TYPE ");
			sql.Append("        WHEN 0 THEN 'INTEGER' ");
			sql.Append("        WHEN 1 THEN 'NUMERIC' ");
			sql.Append("        WHEN 2 THEN 'DECIMAL' ");
			sql.Append("      END ");
			sql.Append("    WHEN 9 THEN 'QUAD' ");
			sql.Append("    WHEN 10 THEN 'FLOAT' ");
			sql.Append("    WHEN 12 THEN 'DATE' ");
			sql.Append("    WHEN 13 THEN 'TIME' ");
			sql.Append("    WHEN 14 THEN 'CHAR' ");
			sql.Append("    WHEN 16 THEN ");
			sql.Append("      CASE fld.RDB$FIELD_SUB_TYPE ");
			sql.Append("        WHEN 0 THEN 'BIGINT' ");
			sql.Append("        WHEN 1 THEN 'NUMERIC' ");
			sql.Append("        WHEN 2 THEN 'DECIMAL' ");
			sql.Append("      END ");
			sql.Append("    WHEN 27 THEN 'DOUBLE' ");
			sql.Append("    WHEN 35 THEN 'TIMESTAMP' ");
			sql.Append("    WHEN 37 THEN 'VARCHAR' ");
			sql.Append("    WHEN 40 THEN 'CSTRING' ");
			sql.Append("    WHEN 45 THEN 'BLOB_ID' ");
			// Blob names carry their subtype, e.g. 'BLOB SUB_TYPE 1'. An unlisted type 99 yields
			// 'RDB$FIELD_TYPE: 99?', which falls to the default code.
			sql.Append("    WHEN 261 THEN 'BLOB SUB_TYPE ' || fld.RDB$FIELD_SUB_TYPE ");
			sql.Append("    ELSE 'RDB$FIELD_TYPE: ' || fld.RDB$FIELD_TYPE || '?' ");
			sql.Append("  END FIELD_TYPE, ");
			sql.Append("  null AS CHARACTER_SET_CATALOG, ");
			sql.Append("  null AS CHARACTER_SET_SCHEMA, ");
			sql.Append("  cs.rdb$character_set_name AS CHARACTER_SET_NAME, ");
			sql.Append("  null AS COLLATION_CATALOG, ");
			sql.Append("  null AS COLLATION_SCHEMA, ");
			sql.Append("  coll.rdb$collation_name AS COLLATION_NAME, ");
			sql.Append("  rfr.rdb$description AS DESCRIPTION, ");
			sql.Append("  rfr.rdb$identity_type AS IDENTITY_TYPE ");
			sql.Append("FROM rdb$relation_fields rfr ");
			sql.Append("  LEFT JOIN rdb$fields fld ON rfr.rdb$field_source = fld.rdb$field_name ");
			sql.Append("  LEFT JOIN rdb$character_sets cs ON cs.rdb$character_set_id = fld.rdb$character_set_id ");
			sql.Append("  LEFT JOIN rdb$collations coll ON (coll.rdb$collation_id = fld.rdb$collation_id AND coll.rdb$character_set_id = fld.rdb$character_set_id) ");
			// rdb$types holds rows for several enumerated fields. The WHERE clause keeps only the
			// RDB$FIELD_TYPE rows, so each column appears once per matching type row.
			sql.Append("  LEFT JOIN rdb$types rt ON (rt.RDB$TYPE  = fld.rdb$field_type) ");
			// Quotes in the table name are doubled, and the relation name must match exactly.
			sql.Append("WHERE rt.rdb$field_name = 'RDB$FIELD_TYPE                 ' AND rfr.rdb$relation_name = '").Append(table == null ? null : table.Replace("'", "''")).Append("'");
			TableReader reader = ExecuteSimpleQuery(sql.ToString(), (QueryParameterCollection)null);
			return ReadColumns(reader, keyColumns, catalog, schema, table);
		}

		internal override ItemList2<string> GetPrimaryKeyNames(string catalog, string schema, string table)
		{
			TextBuffer sql = new TextBuffer();
			ItemList2<string> keyNames = new ItemList2<string>();
			sql.Append("SELECT sg.rdb$field_name AS field_name FROM rdb$indices ix ");
			sql.Append("LEFT JOIN rdb$index_segments sg ON ix.rdb$index_name = sg.rdb$index_name ");
			sql.Append("LEFT JOIN rdb$relation_constraints rc ON rc.rdb$index_name = ix.rdb$index_name ");
			// Only segments of the table's PRIMARY KEY constraint index are returned, one row per key column.
			sql.Append("WHERE rc.rdb$constraint_type = 'PRIMARY KEY' AND rc.rdb$relation_name = '").Append(table == null ? null : table.Replace("'", "''")).Append("'");
			TableReader reader = ExecuteSimpleQuery(sql.ToString(), (QueryParameterCollection)null);
			while (reader.Advance())
			{
				keyNames.Add(SqlFunctions.StringUtil2.oe(reader.GetString("FIELD_NAME")));
			}
			return keyNames;
		}

		protected internal override ColumnInfo CreateColumnInfo(TableReader reader, ItemList2<string> keyColumns, string catalog, string schema, string table)
		{
			string tableCatalog = SqlFunctions.StringUtil2.oe(reader.GetString("TABLE_CATALOG", catalog));
			string tableSchema = SqlFunctions.StringUtil2.oe(reader.GetString("TABLE_SCHEMA", schema));
			string tableName = SqlFunctions.StringUtil2.oe(reader.GetString("TABLE_NAME", table));
			string columnName = SqlFunctions.StringUtil2.oe(reader.GetString("COLUMN_NAME"));
			string fieldType = SqlFunctions.StringUtil2.oe(reader.GetString("FIELD_TYPE"));
			int typeCode = this.MapTypeNameToCode(fieldType);
			// Only IDENTITY_TYPE 1 marks a column as identity.
			bool isIdentity = reader.GetInt("IDENTITY_TYPE") == 1;
			int columnSize = reader.GetInt("COLUMN_SIZE", 2000);
			ItemList2<string> extraInfo = new ItemList2<string>();
			extraInfo.Add("SystemDataType");
			extraInfo.Add(fieldType);
			extraInfo.Add("isSearchable");
			extraInfo.Add("true");
			// Columns of type code 3 are always given a size of 1, as in the ODBC back end.
			if (typeCode == 3)
			{
				columnSize = 1;
			}
			return new ColumnInfo(reader.GetInt("ORDINAL_POSITION"), tableCatalog, tableSchema, tableName, columnName, typeCode, 0, columnSize, reader.GetInt("NUMERIC_PRECISION", 0), reader.GetInt("NUMERIC_SCALE", 0), false, true, false, reader.GetInt("IS_NULLABLE") != 1, reader.GetInt("IS_READONLY") == 1, keyColumns.Contains(columnName), isIdentity, SqlFunctions.StringUtil2.oe(reader.GetString("DESCRIPTION")), null, extraInfo);
		}

		public override string ProviderName()
		{
			return "FireBird";
		}

		// 087's OdbcConnectionProvider, the ConfiguredNamedDialect of "System.Data.Odbc" (as OdbcProvider makes it).
		protected internal override AssemblyLoader CreateDialect(string providerName, string connectionString, KeyValueMap<string, string> properties)
		{
			return new ConfiguredNamedDialect("System.Data.Odbc");
		}

		// The checks run in this order and the first match wins; VARCHAR, CHAR, CSTRING and anything unlisted are 16, both blob forms 1.
		protected internal override int MapTypeNameToCode(string typeName)
		{
			if (StringUtil.CQ(typeName, "SMALLINT", true)) return 10;
			if (StringUtil.Iq("INTEGER", typeName)) return 11;
			if (StringUtil.Iq("BIGINT", typeName)) return 12;
			if (StringUtil.CQ(typeName, "NUMERIC", true)) return 21;
			if (StringUtil.Iq("DECIMAL", typeName)) return 7;
			if (StringUtil.Iq("FLOAT", typeName)) return 15;
			if (StringUtil.Iq("DOUBLE", typeName)) return 8;
			if (StringUtil.Iq("DATE", typeName)) return 5;
			if (StringUtil.Iq("TIME", typeName)) return 17;
			if (StringUtil.Iq("TIMESTAMP", typeName)) return 6;
			if (StringUtil.CQ(typeName, "VARCHAR", true)) return 16;
			if (StringUtil.CQ(typeName, "CHAR", true)) return 16;
			if (StringUtil.CQ(typeName, "CSTRING", true)) return 16;
			if (StringUtil.Iq("BLOB_ID", typeName)) return 1;
			if (StringUtil.CQ(typeName, "BLOB SUB_TYPE ", true)) return 1;
			return 16;
		}

		// 087's IsFirebird check (CreateException), compared as OdbcProvider compares "System.Data.Odbc".
		public static bool f(string providerName)
		{
			return !StringUtil.IsNullOrEmpty(providerName) && StringUtil.IL(providerName, "System.Data.Odbc:FireBird");
		}
	}
}
