/*
 * Reads Vertica catalog metadata (catalogs, schemas, tables, columns, primary and foreign keys) by
 * running queries against the v_catalog system views and turning the result cursors into the info
 * objects of the base class. It also merges rows from a source table into a target with a
 * generated MERGE statement, creates temp tables with CREATE TABLE ... LIKE, and maps Vertica and
 * CLR types to the program's integer type codes. The databaseName field is filled by
 * OpenConnection, and most public methods call EnsureConnected first, so the value is present
 * before it is written into the TABLE_CAT and PKTABLE_CAT literals. GetColumns calls
 * GetPrimaryKeyNames to mark key columns, and MergeRows reads the source columns through
 * GetColumns before ExecuteMerge builds its SQL from them.
 */
using System;
using System.Data;
using StatementType = EvdeFen.Sql.StatementType;
using System.Data.Common;
using System.Text;
using EvdeFen;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal class VerticaMetadataProvider : RealDbDataAccessBase
	{
		/// <summary>
		/// One static dialect instance is shared by every provider instance; it is used both for
		/// EncodeIdentifier and as the dialect handed to SqlBuilder in BuildStatementText.
		/// </summary>
		private static Dialect dialect = new VerticaDialect();
		/// <summary>
		/// Set only in OpenConnection and only when IsDefaultConnection holds; the metadata queries
		/// copy it as a literal into their catalog columns, so until then those columns carry
		/// whatever value it holds.
		/// </summary>
		private string databaseName;
		public VerticaMetadataProvider(IDataConnection connection)
			: base(connection)
		{
		}
		/// <summary>
		/// Adds nothing to the base settings.
		/// </summary>
		public override ProviderOptions ConfigureSettings()
		{
			return base.ConfigureSettings();
		}
		public override CatalogInfo[] GetCatalogs()
		{
			// The catalog is the current database as reported by the server's DBNAME() function,
			// returned in a single TABLE_CAT column that ReadCatalogs reads.
			EnsureConnected();
			LogQuery("Invoking getCatalogs()", RealDbDataAccessBase.DebugLogLevel);
			return ReadCatalogs(ExecuteSimpleQuery("SELECT DBNAME() AS TABLE_CAT", null));
		}
		public override SchemaInfo[] GetSchemas(string catalog)
		{
			EnsureConnected();
			LogQuery(StringUtil2.QG("Invoking getSchemas({0})", catalog), RealDbDataAccessBase.DebugLogLevel);
			string sql;
			TextBuilder builder = new TextBuilder();
			// The catalog column is the cached database name written as a string literal, so every
			// schema row reports the same catalog; the catalog argument is not part of the SQL and
			// is only passed on to ReadSchemas.
			builder.oS("SELECT '").oS(databaseName).oS("' AS TABLE_CAT, schema_name AS TABLE_SCHEM FROM v_catalog.schemata ORDER BY schema_name");
			sql = builder.ToString();
			DataRowCursor cursor = ExecuteSimpleQuery(sql, null);
			return ReadSchemas(cursor, catalog);
		}
		protected internal override TableInfo[] ReadTableInfos(string catalog, string schema, bool includeTables)
		{
			// Uses the ADO.NET connection schema collection "Tables" rather than a v_catalog
			// query; the restriction array is catalog, schema, any table name (null) and a table
			// type, which is "TABLE" when includeTables is true and "VIEW" otherwise.
			DataRowCursor cursor = new DataRowCursor(Connection.GetSchema("Tables", new string[] { catalog, schema, null, includeTables ? "TABLE" : "VIEW" }));
			return ReadTables(cursor, catalog, schema, includeTables);
		}
		public override ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
		{
			EnsureConnected();
			LogQuery(StringUtil2.QG("Invoking getColumns({0}, {1}, {2})", catalog, schema, tableName), RealDbDataAccessBase.DebugLogLevel);
			// Fetched first so ReadColumnInfo can set IsKey for a column by checking whether its
			// name is in this list.
			ItemList<string> primaryKeys = GetPrimaryKeyNames(catalog, schema, tableName);
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			StringBuilder stringBuilder = new StringBuilder();
			// The table name filter is always applied; catalog and schema filters are appended
			// only when StringUtil2.ge does not hold for them, each bound as a named parameter.
			queryParameterCollection.Add(new QueryParameter("table_name", tableName));
			stringBuilder.Append("WHERE c.table_name = @table_name");
			if (!StringUtil2.ge(catalog))
			{
				queryParameterCollection.Add(new QueryParameter("database_name", catalog));
				stringBuilder.Append(" AND sv.database_name=@database_name");
			}
			if (!StringUtil2.ge(schema))
			{
				queryParameterCollection.Add(new QueryParameter("schema_name", schema));
				stringBuilder.Append(" AND sv.schema_name=@schema_name");
			}
			StringBuilder stringBuilder2 = new StringBuilder();
			stringBuilder2.Append("SELECT c.ordinal_position,");
			stringBuilder2.Append("         sv.database_name,");
			stringBuilder2.Append("         sv.schema_name,");
			stringBuilder2.Append("         c.table_name,");
			stringBuilder2.Append("         c.column_name,");
			stringBuilder2.Append("         c.data_type,");
			stringBuilder2.Append("         c.data_type_name,");
			stringBuilder2.Append("         c.column_size,");
			stringBuilder2.Append("         c.decimal_digits as numeric_scale, c.is_nullable, c.is_identity, c.remarks ");
			// odbc_columns is left-joined to schemata joined to databases on the schema owner,
			// which is how each column row gets a database_name to compare with the catalog.
			stringBuilder2.Append("FROM (v_catalog.odbc_columns AS c ");
			stringBuilder2.Append("LEFT JOIN ");
			stringBuilder2.Append("    (SELECT s.schema_name,");
			stringBuilder2.Append("         d.database_name");
			stringBuilder2.Append("    FROM v_catalog.schemata AS s");
			stringBuilder2.Append("    LEFT JOIN v_catalog.databases AS d");
			stringBuilder2.Append("        ON s.schema_owner = d.owner_name) AS sv");
			stringBuilder2.Append("        ON sv.schema_name = c.schema_name ) AS csv ");
			// The WHERE text built above is appended after the joins, and rows come back in
			// ordinal_position order, so columns keep their table order.
			stringBuilder2.Append(stringBuilder.ToString());
			stringBuilder2.Append("    ORDER BY c.ordinal_position");
			string sql = stringBuilder2.ToString();
			DataRowCursor cursor = ExecuteSimpleQuery(sql, queryParameterCollection);
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
			if (cursor != null)
			{
				try
				{
					while (cursor.ReadNext())
					{
						string rowCatalog = cursor.GetString("database_name");
						string rowSchema = cursor.GetString("schema_name");
						// Rows are checked again against catalog and schema using StringUtil2.co;
						// a row whose database_name or schema_name fails that check is skipped,
						// even though the SQL filter already let it through.
						if (!StringUtil2.ge(catalog) && !StringUtil2.co(catalog, rowCatalog))
						{
							continue;
						}
						if (!StringUtil2.ge(schema) && !StringUtil2.co(schema, rowSchema))
						{
							continue;
						}
						// A null result from ReadColumnInfo is dropped without logging.
						ColumnInfo columnInfo = ReadColumnInfo(cursor, primaryKeys, rowCatalog, rowSchema, tableName);
						if (columnInfo != null)
						{
							LogQuery(StringUtil2.QG("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetColumnName(), columnInfo.GetDataTypeName(), columnInfo.GetDataType().ToString(), columnInfo.GetColumnSize().ToString(), columnInfo.GetPrecision().ToString(), columnInfo.GetScale().ToString(), columnInfo.GetIsKey().ToString() ?? ""), RealDbDataAccessBase.DebugLogLevel);
							columns.Add(columnInfo);
						}
					}
				}
				finally
				{
					// Cursor reset runs even when reading throws, and any error from the reset is
					// ignored so it cannot hide the original exception.
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
			LogQuery("Success getColumns. columnCount:" + columns.CM(), RealDbDataAccessBase.DebugLogLevel);
			// When the cursor is null or no row passes the filters, the result is an empty
			// ColumnInfo array.
			return columns.f(typeof(ColumnInfo));
		}
		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string tableName)
		{
			EnsureConnected();
			LogQuery(StringUtil2.QG("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, tableName), RealDbDataAccessBase.DebugLogLevel);
			// Schema and table names are run through EncodeIdentifier before being bound as
			// parameters, and the encoded schema is also what ReadPrimaryKeys receives.
			schema = EncodeIdentifier(schema);
			tableName = EncodeIdentifier(tableName);
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			TextBuilder whereClause = new TextBuilder();
			if (!StringUtil2.ge(schema))
			{
				// P() decides whether this condition opens with " WHERE " or is joined with " AND
				// ", so the two optional filters can appear in any combination, including none.
				if (whereClause.P() > 0)
				{
					whereClause.oS(" AND ");
				}
				else
				{
					whereClause.oS(" WHERE ");
				}
				whereClause.oS("table_schema=@table_schema");
				queryParameterCollection.Add(new QueryParameter("table_schema", schema));
			}
			if (!StringUtil2.ge(tableName))
			{
				if (whereClause.P() > 0)
				{
					whereClause.oS(" AND ");
				}
				else
				{
					whereClause.oS(" WHERE ");
				}
				whereClause.oS("TABLE_NAME=@table_name");
				queryParameterCollection.Add(new QueryParameter("table_name", tableName));
			}
			TextBuilder query = new TextBuilder();
			// No catalog filter is applied in SQL; TABLE_CAT is the cached database name as a
			// literal. KEY_SEQ is the key column's ordinal_position, and rows are sorted by table
			// then key sequence.
			query.oS("select '").oS(databaseName).oS("' as TABLE_CAT, ");
			query.oS(" table_schema as TABLE_SCHEM,");
			query.oS(" table_name as TABLE_NAME,");
			query.oS(" column_name as COLUMN_NAME,");
			query.oS(" ordinal_position as KEY_SEQ,");
			query.oS(" constraint_name as PK_NAME");
			query.oS(" from v_catalog.primary_keys ");
			query.oS(whereClause);
			query.oS(" order by TABLE_CAT, TABLE_SCHEM, TABLE_NAME, KEY_SEQ");
			string sql = query.ToString();
			DataRowCursor cursor = ExecuteSimpleQuery(sql, queryParameterCollection);
			return ReadPrimaryKeys(cursor, catalog, schema);
		}
		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int foreignKeyType)
		{
			EnsureConnected();
			LogQuery(StringUtil2.QG("Invoking getForeignKeys({0}, {1}, {2}, {3})", catalog, schema, tableName, foreignKeyType.ToString()), RealDbDataAccessBase.DebugLogLevel);
			// As in GetPrimaryKeys, names are encoded before binding, and the encoded schema is
			// passed on to ReadForeignKeys.
			schema = EncodeIdentifier(schema);
			tableName = EncodeIdentifier(tableName);
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			TextBuilder whereClause = new TextBuilder();
			if (!StringUtil2.ge(schema))
			{
				if (whereClause.P() > 0)
				{
					whereClause.oS(" AND ");
				}
				else
				{
					whereClause.oS(" WHERE ");
				}
				// For foreignKeyType 2 the schema and the table are matched on the primary_keys
				// side. Any other value matches both on the foreign_keys side.
				if (foreignKeyType == 2)
				{
					whereClause.oS("primary_keys.table_schema=@table_schema");
				}
				else
				{
					whereClause.oS("foreign_keys.table_schema=@table_schema");
				}
				queryParameterCollection.Add(new QueryParameter("table_schema", schema));
			}
			if (!StringUtil2.ge(tableName))
			{
				if (whereClause.P() > 0)
				{
					whereClause.oS(" AND ");
				}
				else
				{
					whereClause.oS(" WHERE ");
				}
				if (foreignKeyType == 2)
				{
					whereClause.oS("primary_keys.table_name=@table_name");
				}
				else
				{
					whereClause.oS("foreign_keys.table_name=@table_name");
				}
				queryParameterCollection.Add(new QueryParameter("table_name", tableName));
			}
			TextBuilder query = new TextBuilder();
			// Both PKTABLE_CAT and FKTABLE_CAT are the same cached database name, so the two sides
			// of a key always report one catalog.
			query.oS("select '").oS(databaseName).oS("' as PKTABLE_CAT,");
			query.oS(" primary_keys.table_schema as PKTABLE_SCHEM,");
			query.oS(" primary_keys.table_name as PKTABLE_NAME, ");
			query.oS(" primary_keys.column_name as PKCOLUMN_NAME, ");
			query.oS("'").oS(databaseName).oS("' as FKTABLE_CAT,");
			query.oS(" foreign_keys.table_schema as FKTABLE_SCHEM,");
			query.oS(" foreign_keys.table_name as FKTABLE_NAME,");
			query.oS(" foreign_keys.column_name as FKCOLUMN_NAME,");
			query.oS(" primary_keys.ordinal_position as KEY_SEQ,");
			// The update rule, delete rule and deferrability columns are fixed literals for every
			// row, not values read from the catalog.
			query.oS(" 3 as foreign_key_update_rule,");
			query.oS(" 3 as foreign_key_delete_rule,");
			query.oS(" foreign_keys.constraint_name as FK_NAME,");
			query.oS(" primary_keys.constraint_name as PK_NAME,");
			query.oS(" 7 as DEFERRABILITY");
			query.oS(" from v_catalog.primary_keys");
			query.oS(" join v_catalog.foreign_keys");
			// A foreign key row is paired with a primary key row when its referenced table, schema
			// and column equal the primary key's table, schema and column.
			query.oS(" on primary_keys.table_name = foreign_keys.reference_table_name");
			query.oS(" and primary_keys.table_schema = foreign_keys.reference_table_schema");
			query.oS(" and primary_keys.column_name = foreign_keys.reference_column_name ");
			query.oS(whereClause);
			// Sort order follows the same side the filter used: type 2 sorts by the primary key
			// table, any other value by the foreign key table.
			if (foreignKeyType == 2)
			{
				query.oS(" order by PKTABLE_CAT, PKTABLE_SCHEM, PKTABLE_NAME, KEY_SEQ");
			}
			else
			{
				query.oS(" order by FKTABLE_CAT, FKTABLE_SCHEM, FKTABLE_NAME, KEY_SEQ");
			}
			string sql = query.ToString();
			DataRowCursor cursor = ExecuteSimpleQuery(sql, queryParameterCollection);
			return ReadForeignKeys(cursor, catalog, schema);
		}
		internal override ItemList<string> GetPrimaryKeyNames(string catalog, string schema, string tableName)
		{
			LogQuery(StringUtil2.QG("Invoking GetPrimaryKeysInternal({0}, {1}, {2})", catalog, schema, tableName), RealDbDataAccessBase.DebugLogLevel);
			ItemList<string> keyNames = new ItemList<string>();
			// A table name for which StringUtil2.ge holds returns an empty list at once, without
			// connecting or querying.
			if (StringUtil2.ge(tableName))
			{
				return keyNames;
			}
			EnsureConnected();
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			StringBuilder stringBuilder = new StringBuilder();
			queryParameterCollection.Add(new QueryParameter("table_name", tableName));
			stringBuilder.Append("WHERE table_name = @table_name");
			if (!StringUtil2.ge(catalog))
			{
				queryParameterCollection.Add(new QueryParameter("database_name", catalog));
				stringBuilder.Append(" AND database_name=@database_name");
			}
			if (!StringUtil2.ge(schema))
			{
				queryParameterCollection.Add(new QueryParameter("schema_name", schema));
				stringBuilder.Append(" AND schema_name=@schema_name");
			}
			StringBuilder stringBuilder2 = new StringBuilder();
			// Same schemata-to-databases join as GetColumns, here joined on the key's table_schema
			// so database_name can be filtered by catalog.
			stringBuilder2.Append("SELECT column_name FROM v_catalog.primary_keys AS pk");
			stringBuilder2.Append(" LEFT JOIN");
			stringBuilder2.Append(" (SELECT s.schema_name, d.database_name FROM v_catalog.schemata AS s LEFT JOIN v_catalog.databases AS d ON s.schema_owner = d.owner_name) AS sv");
			stringBuilder2.Append(" ON sv.schema_name = pk.table_schema ");
			stringBuilder2.Append(stringBuilder.ToString());
			string sql = stringBuilder2.ToString();
			DataRowCursor cursor = ExecuteSimpleQuery(sql, queryParameterCollection);
			// Only column names are collected, one per key row; a composite key yields several
			// names.
			while (cursor.ReadNext())
			{
				keyNames.Add(cursor.GetString("column_name"));
			}
			return keyNames;
		}
		public override void MergeRows(SqlTable sourceTable, SqlTable targetTable, ParseOptions options)
		{
			// Both tables must be present and named; the error reports "UNKNOWN" for both names
			// because they cannot be relied on here.
			if (sourceTable == null || StringUtil2.ge(sourceTable.GetName()) || targetTable == null || StringUtil2.ge(targetTable.GetName()))
			{
				throw ProviderMessages.CreateError(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required.");
			}
			ColumnInfo[] columns = null;
			Exception error = null;
			// The target is rebuilt from normalized catalog, schema and name before being used in
			// the MERGE and in error messages; the source keeps its names as given.
			SqlTable normalizedTarget = new SqlTable(NormalizeIdentifier(targetTable.GetCatalog()), NormalizeIdentifier(targetTable.GetSchema()), NormalizeIdentifier(targetTable.GetName()));
			try
			{
				columns = GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName());
			}
			catch (Exception ex)
			{
				error = ex;
			}
			finally
			{
				// The check sits in finally so it runs whether GetColumns threw or returned; a
				// thrown error is reported through StringUtil2.QA, while a null or empty result
				// without an error gets the fixed message. When GetColumns succeeds with columns,
				// execution continues.
				if (columns == null || columns.Length == 0)
				{
					string message = "Failed to retrieve the source table schema";
					throw ProviderMessages.CreateError(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", sourceTable.GetFullName(), BuildTableName(normalizedTarget), (error != null) ? StringUtil2.QA(error) : message);
				}
			}
			try
			{
				// Any failure while building or running the MERGE is rewrapped into the same
				// provider error format, with the source full name and the built target name.
				ExecuteMerge(sourceTable, columns, normalizedTarget, options);
			}
			catch (Exception ex)
			{
				throw ProviderMessages.CreateError(GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", sourceTable.GetFullName(), BuildTableName(normalizedTarget), StringUtil2.QA(ex));
			}
		}
		public override SqlTable CreateTempTable(SqlTable sourceTable, SqlTable tempTable, bool dropExisting, ParseOptions options)
		{
			// Both names are built with double quotes as the identifier quote character.
			string sourceName = sourceTable.GetFullName('"');
			string tempName = tempTable.GetFullName('"');
			if (dropExisting)
			{
				string sql = "DROP TABLE IF EXISTS " + tempName;
				try
				{
					// The temp table is dropped first only when dropExisting is true; IF EXISTS
					// lets a missing table pass, and any other failure becomes a
					// ProviderException.
					ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
				}
				catch (Exception ex)
				{
					throw new ProviderException("VerticaDataAccess", "Drop temporary table failed. " + ex.Message);
				}
			}
			TextBuilder builder = new TextBuilder();
			// Vertica's LIKE ... INCLUDING PROJECTIONS makes the temp table copy the source
			// table's definition together with its projections.
			builder.oS("CREATE TABLE ").oS(tempName).oS(" LIKE ")
				.oS(sourceName)
				.oS(" INCLUDING PROJECTIONS");
			try
			{
				ExecuteNonQuery(new SQLQuery(new SqlParser(builder.ToString(), null, StatementType.UNKNOWN), 1), null, 0);
				// The temp table object passed in is returned unchanged once the statement
				// succeeds.
				return tempTable;
			}
			catch (Exception ex)
			{
				throw new ProviderException("VerticaDataAccess", "Create temporary table failed. " + ex.Message);
			}
		}
		public override string BuildStatementText(SqlStatement statement)
		{
			SqlParser sqlParser = new SqlParser(statement);
			// The query modifier, when set, edits the parser's statement in place before the
			// build.
			if (QueryModifier != null)
			{
				QueryModifier.Modify(sqlParser);
			}
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(dialect);
			sqlBuilder.SetBuildOptions(RebuildOptions);
			// For a merge statement the builder works on the original statement after
			// RewriteMergeUpdateColumns rather than on the parser's statement, so changes the
			// modifier made to the parser are not part of that output.
			if (statement is SqlMergeStatement)
			{
				return sqlBuilder.Build(RewriteMergeUpdateColumns((SqlMergeStatement)statement));
			}
			return sqlBuilder.Build(sqlParser.GetStatement());
		}
		protected internal override void OpenConnection(bool reconnect)
		{
			base.OpenConnection(reconnect);
			if (IsDefaultConnection)
			{
				// Only the default connection records its database name; see the databaseName
				// field for where it is used.
				databaseName = Connection.Database;
			}
		}
		protected internal override ColumnInfo ReadColumnInfo(DataRowCursor cursor, ItemList<string> primaryKeys, string catalog, string schema, string tableName)
		{
			// The table name comes from the row when present, else from the argument; the column
			// size falls back to 2000 when the column_size value is absent.
			string table = cursor.GetStringOrDefault("table_name", tableName);
			string columnName = cursor.GetString("column_name");
			string dataTypeName = cursor.GetString("data_type_name");
			int typeCode = GetTypeCodeByName(dataTypeName);
			int columnSize = cursor.GetIntOrDefault("column_size", 2000);
			ItemList<string> properties = new ItemList<string>();
			// The properties list holds name/value pairs: the Vertica type name under
			// SystemDataType and the searchability derived from the numeric data_type under
			// isSearchable.
			properties.Add("SystemDataType");
			properties.Add(dataTypeName);
			properties.Add("isSearchable");
			properties.Add(GetIsSearchable(cursor.GetInt("data_type"), ""));
			bool isNullable = StringUtil2.cS(cursor.GetString("is_nullable"), defaultValue: false);
			bool isIdentity = cursor.GetBool("is_identity");
			// The index is ordinal_position minus one, so Vertica's first column (position 1)
			// becomes index 0. IsKey is true only when the column name appears in primaryKeys,
			// which is matched case-sensitively by Contains on exact text.
			return new ColumnInfo(cursor.GetInt("ordinal_position") - 1, catalog, schema, table, columnName, typeCode, 0, columnSize, DataTypeSizing.w(typeCode, columnSize), cursor.GetInt("numeric_scale"), false, true, false, isNullable, false, primaryKeys.Contains(columnName), isIdentity, null, null, properties);
		}
		protected internal override SpParameterInfo ReadProcedureParameterInfo(DataRowCursor cursor, string catalog, string schema, string procedureName)
		{
			// Values are read by position in the row: 2 schema, 3 procedure, 4 parameter name, 5
			// direction, 6 type name, 8 precision, 9 length, 10 scale, 13 remarks, 18 ordinal, 19
			// nullability. When column 3 is missing the procedure falls back to the catalog
			// argument.
			string parameterSchema = cursor.GetStringAtOrDefault(2, schema);
			string parameterName = cursor.GetStringAtOrDefault(4, "");
			string procedure = cursor.GetStringAtOrDefault(3, catalog);
			int direction = cursor.GetIntAtOrDefault(5, 0);
			string typeName = cursor.GetStringAt(6);
			int typeCode = GetTypeCodeByName(typeName);
			int precision = cursor.GetIntAt(8);
			int length = cursor.GetIntAt(9);
			int scale = cursor.GetIntAt(10);
			string remarks = cursor.GetStringAt(13);
			int ordinal = cursor.GetIntAt(18);
			bool isNullable = cursor.GetBoolAt(19);
			// For catalog "db", schema "s", procedure "p" and parameter "x" the full name is
			// "[db].[s].[p].[@x]".
			string fullName = StringUtil2.QG("[{0}].[{1}].[{2}].[@{3}]", catalog, parameterSchema, procedure, parameterName);
			// The stored type name is derived from the type code, not the raw name read from
			// column 6.
			return new SpParameterInfo(ordinal, fullName, catalog, parameterSchema, procedure, parameterName, direction, typeCode, length, precision, scale, isNullable, false, RealDbDataAccessBase.GetTypeNameByCode(typeCode), remarks, null);
		}
		protected internal override string GetProviderName()
		{
			return "Vertica";
		}
		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
		{
			return null;
		}
		protected internal override DataProvider CreateDialect(string providerName, string connectionString, TypedHashtable<string, string> properties)
		{
			// Every argument is ignored; the provider is always looked up by the Vertica client's
			// invariant name.
			return DataProvider.GetProvider("Vertica.Data.VerticaClient");
		}
		protected internal override CatalogSchemaModifier CreateQueryModifier()
		{
			// The modifier is built over this provider with both flags set to true;
			// BuildStatementText applies it to each parsed statement.
			return new CatalogSchemaModifier(this, true, true);
		}
		/// <summary>
		/// Catalog and schema are read from the TABLE_CAT and TABLE_SCHEM aliases that the catalog,
		/// schema and primary key queries above produce.
		/// </summary>
		protected internal override string GetCatalogName2(DataRowCursor cursor)
		{
			return cursor.GetString("TABLE_CAT");
		}
		protected internal override string GetSchemaName2(DataRowCursor cursor)
		{
			return cursor.GetString("TABLE_SCHEM");
		}
		protected internal override object ConvertValue(object value, int typeCode, int size)
		{
			// Date values are turned into time values according to the base class StoreGmtDateTime
			// setting; every other value goes through the base conversion.
			if (value is DateValue)
			{
				return ReadTimeValue((DateValue)value, base.StoreGmtDateTime);
			}
			return base.ConvertValue(value, typeCode, size);
		}
		protected internal override ObjectList CreateTypeMappings()
		{
			// Each ProviderDbType here is the same integer code that GetTypeCodeByName and
			// MapClrTypeToTypeCode return, which is how a read column type is matched to a mapping
			// entry.
			ObjectList typeMappings = new ObjectList();
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "VARCHAR",
				ProviderDbType = 16,
				ColumnSize = 65000,
				CreateFormat = "VARCHAR({0})",
				CreateParameters = "length",
				DataType = "VARCHAR",
				IsFixedLength = false,
				IsFixedPrecisionScale = false,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "LONG VARCHAR",
				ProviderDbType = 16,
				ColumnSize = int.MaxValue,
				CreateFormat = "LONG VARCHAR",
				CreateParameters = null,
				DataType = "VARCHAR",
				IsFixedLength = false,
				IsFixedPrecisionScale = false,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "BOOLEAN",
				ProviderDbType = 3,
				ColumnSize = 1,
				CreateFormat = "BOOLEAN",
				CreateParameters = null,
				DataType = "BIT",
				IsFixedLength = true,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "BINARY",
				ProviderDbType = 1,
				ColumnSize = 65000,
				CreateFormat = "BINARY({0})",
				CreateParameters = "length",
				DataType = "BINARY",
				IsFixedLength = false,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "LONG VARBINARY",
				ProviderDbType = 1,
				ColumnSize = int.MaxValue,
				CreateFormat = "LONG VARBINARY",
				CreateParameters = null,
				DataType = "BINARY",
				IsFixedLength = false,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "BIGINT",
				ProviderDbType = 12,
				ColumnSize = 19,
				CreateFormat = "BIGINT",
				CreateParameters = null,
				DataType = "BIGINT",
				IsFixedLength = true,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "INTEGER",
				ProviderDbType = 11,
				ColumnSize = 10,
				CreateFormat = "INTEGER",
				CreateParameters = null,
				DataType = "INTEGER",
				IsFixedLength = true,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "SMALLINT",
				ProviderDbType = 10,
				ColumnSize = 5,
				CreateFormat = "SMALLINT",
				CreateParameters = null,
				DataType = "SMALLINT",
				IsFixedLength = true,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			// Two FLOAT entries exist: code 15 with size 24 and data type FLOAT, and code 8 with
			// size 53 and data type DOUBLE. GetTypeCodeByName returns 8 for "Float", so columns
			// read from the catalog land on the 53-digit entry.
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "FLOAT",
				ProviderDbType = 15,
				ColumnSize = 24,
				CreateFormat = "FLOAT",
				CreateParameters = null,
				DataType = "FLOAT",
				IsFixedLength = true,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "FLOAT",
				ProviderDbType = 8,
				ColumnSize = 53,
				CreateFormat = "FLOAT",
				CreateParameters = null,
				DataType = "DOUBLE",
				IsFixedLength = true,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			// CreateFormat takes precision and scale in that order, e.g. precision 10 and scale 2
			// give "DECIMAL(10,2)".
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "DECIMAL",
				ProviderDbType = 7,
				ColumnSize = 38,
				CreateFormat = "DECIMAL({0},{1})",
				CreateParameters = "precision, scale",
				DataType = "DECIMAL",
				IsFixedLength = true,
				IsFixedPrecisionScale = false,
				Prefix = "38",
				Suffix = "0"
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "DATE",
				ProviderDbType = 5,
				ColumnSize = 3,
				CreateFormat = "DATE",
				CreateParameters = null,
				DataType = "DATE",
				IsFixedLength = true,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "TIME",
				ProviderDbType = 17,
				ColumnSize = 5,
				CreateFormat = "TIME",
				CreateParameters = null,
				DataType = "TIME",
				IsFixedLength = true,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "TIMESTAMP",
				ProviderDbType = 6,
				ColumnSize = 8,
				CreateFormat = "TIMESTAMP",
				CreateParameters = null,
				DataType = "TIMESTAMP",
				IsFixedLength = true,
				IsFixedPrecisionScale = true,
				Prefix = null,
				Suffix = null
			});
			typeMappings.Add(new ColumnTypeInfo
			{
				TypeName = "UUID",
				ProviderDbType = 9,
				ColumnSize = 16,
				CreateFormat = "UUID",
				CreateParameters = null,
				DataType = "UUID",
				IsFixedLength = false,
				IsFixedPrecisionScale = false,
				Prefix = null,
				Suffix = null
			});
			return typeMappings;
		}
		protected internal override int GetTypeCodeByName(string typeName)
		{
			// Any name for which StringUtil2.Q with "interval" holds, ignoring case, maps to 16
			// before the switch is reached.
			if (StringUtil2.Q(typeName, "interval", ignoreCase: true))
			{
				return 16;
			}
			// The switch compares exact, case-sensitive text such as "Varchar" or "Integer"; any
			// other spelling or unlisted name returns -99.
			switch (typeName)
			{
			case "Binary":
			case "Varbinary":
			case "Long Varbinary":
				return 1;
			case "Boolean":
				return 3;
			case "Time":
			case "TimeTz":
				return 17;
			case "Date":
				return 5;
			case "Timestamp":
			case "TimestampTz":
				return 6;
			case "Float":
				return 8;
			case "Integer":
				return 11;
			case "Numeric":
				return 7;
			case "Char":
			case "Varchar":
			case "Long Varchar":
				return 16;
			case "Uuid":
				return 9;
			// The spatial names are lower case here, unlike the other entries, and map to the same
			// code as the binary types.
			case "geometry":
			case "geography":
				return 1;
			default:
				return -99;
			}
		}
		protected internal override RebuildOptions CreateRebuildOptions()
		{
			// Identifiers are wrapped as "\"{0}\"" and parameters are written with "?"
			// placeholders.
			return new RebuildOptions("\"{0}\"", "?", useDbPropertyComponents: true, separateAtAndColon: false, useSchemaName: true, concatAsFunction: false, trailingShiftPositions: false);
		}
		protected internal override void AddParameter(DbCommand command, int index, string name, int typeCode, object value, int direction)
		{
			base.AddParameter(command, index, name, typeCode, value, direction);
		}
		protected internal override ItemList<MetaInfo> ReadSchemaMetaInfo(IDataReader reader, SqlStatement statement)
		{
			// One schema table row is read per result field, by field position.
			DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			ItemList<MetaInfo> metaInfos = new ItemList<MetaInfo>();
			for (int i = 0; i < fieldCount; i++)
			{
				int ordinal = i;
				DataRow dataRow = schemaTable.Rows[ordinal];
				string catalogName = null;
				// A missing BaseCatalogName column makes the DataRow indexer throw; the error is
				// swallowed and the catalog stays null.
				try
				{
					catalogName = dataRow["BaseCatalogName"] as string;
				}
				catch (Exception)
				{
				}
				string schemaName = dataRow["BaseSchemaName"] as string;
				string tableName = null;
				string tableAlias = null;
				// The table name and alias come from the parsed statement only when it lists
				// exactly as many columns as the reader returned, so field i can be matched to
				// statement column i.
				if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
				{
					SqlTable sqlTable = RealDbDataAccessBase.GetResolvedTable(statement, i);
					if (sqlTable != null)
					{
						tableName = sqlTable.GetName();
						tableAlias = sqlTable.GetAlias();
					}
				}
				// Fallback order is BaseTableName, then TableName when the first column is
				// missing; in this path the alias is always set equal to the table name.
				if (tableName == null)
				{
					try
					{
						tableName = (dataRow["BaseTableName"] as string);
					}
					catch
					{
						try
						{
							tableName = (dataRow["TableName"] as string);
						}
						catch
						{
						}
					}
					tableAlias = tableName;
				}
				string columnName = dataRow["ColumnName"] as string;
				int typeCode = 16;
				// With no CLR type the type name from the row is mapped by GetTypeCodeByName, and
				// with neither the code stays 16; otherwise the CLR type and ProviderType choose
				// the code.
				if (DBNull.Value.Equals(dataRow["DataType"]))
				{
					if (DBNull.Value.Equals(dataRow["DataTypeName"]))
					{
						typeCode = 16;
					}
					else
					{
						typeCode = GetTypeCodeByName((string)dataRow["DataTypeName"]);
					}
				}
				else
				{
					Type type = (Type)dataRow["DataType"];
					typeCode = MapClrTypeToTypeCode(type, (int)dataRow["ProviderType"]);
				}
				string typeName = SqlMetadataHelpers.CodeToTypeName(typeCode);
				// Code 9 gets the name "UUID" instead of the name CodeToTypeName gives.
				if (typeCode == 9)
				{
					typeName = "UUID";
				}
				ItemList<string> properties = new ItemList<string>();
				properties.Add("SystemDataType");
				properties.Add(typeName);
				// Each optional schema column (Ordinal, ColumnSize, NumericPrecision,
				// NumericScale, IsNullable, IsReadOnly, IsAutoIncrement) is read only when IndexOf
				// finds it; otherwise ordinal falls back to the loop index, sizes to 0 and flags
				// to false. The column name is passed twice, as name and label.
				metaInfos.Add(new MetaInfo((schemaTable.Columns.IndexOf("Ordinal") <= -1) ? i : RealDbDataAccessBase.ToInt32OrDefault(dataRow["Ordinal"], ordinal), catalogName, schemaName, tableName, tableAlias, columnName, columnName, typeCode, 0, (schemaTable.Columns.IndexOf("ColumnSize") <= -1) ? 0 : RealDbDataAccessBase.ToInt32OrDefault(dataRow["ColumnSize"], 0), (schemaTable.Columns.IndexOf("NumericPrecision") <= -1) ? 0 : RealDbDataAccessBase.ToInt32OrDefault(dataRow["NumericPrecision"], 0), (schemaTable.Columns.IndexOf("NumericScale") <= -1) ? 0 : RealDbDataAccessBase.ToInt32OrDefault(dataRow["NumericScale"], 0), false, false, false, (schemaTable.Columns.IndexOf("IsNullable") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(dataRow["IsNullable"], defaultValue: false) : false, (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(dataRow["IsReadOnly"], defaultValue: false) : false, false, (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(dataRow["IsAutoIncrement"], defaultValue: false) : false, null, null, properties));
			}
			return metaInfos;
		}
		public static bool IsVerticaProvider(string providerName)
		{
			// A provider name for which StringUtil2.ge holds gives false without a comparison.
			if (!StringUtil2.ge(providerName))
			{
				return StringUtil2.cF(providerName, "Vertica.Data.VerticaClient");
			}
			return false;
		}
		private string EncodeIdentifier(string name)
		{
			try
			{
				// The name is quoted with double quotes on both sides; if the dialect throws, the
				// error is logged at info level and the name is returned unencoded, so the caller
				// still gets a value.
				return dialect.EncodeIdentifier(name, "\"", "\"");
			}
			catch (Exception ex)
			{
				LogMessage(RealDbDataAccessBase.InfoLogLevel, "Unable to encode identity '{0}' string. Error: {1}", name, ex.Message);
				return name;
			}
		}
		private SqlStatement RewriteMergeUpdateColumns(SqlMergeStatement statement)
		{
			SqlCollection<SqlMergeOpSpec> mergeOpSpec = statement.GetMergeOpSpec();
			SqlCollection<SqlMergeOpSpec> newOpSpecs = new SqlCollection<SqlMergeOpSpec>();
			for (int i = 0; i < mergeOpSpec.Size(); i++)
			{
				// Each update spec is rebuilt with fresh columns; insert and any other op specs
				// are kept as the same objects.
				if (mergeOpSpec.Get(i) is SqlMergeUpdateSpec)
				{
					SqlCollection<SqlColumn> updateColumns = ((SqlMergeUpdateSpec)mergeOpSpec.Get(i)).GetUpdateColumns();
					SqlCollection<SqlColumn> newColumns = new SqlCollection<SqlColumn>();
					for (int j = 0; j < updateColumns.Size(); j++)
					{
						SqlColumn sqlColumn = updateColumns.Get(j);
						// Each new column is created with null as the first constructor argument,
						// keeping the column name, alias and value expression of the original.
						newColumns.Add(new SqlGeneralColumn(null, sqlColumn.GetColumnName(), sqlColumn.GetAlias(), sqlColumn.GetValueExpr()));
					}
					SqlMergeUpdateSpec item = new SqlMergeUpdateSpec(newColumns);
					newOpSpecs.Add(item);
				}
				else
				{
					newOpSpecs.Add(mergeOpSpec.Get(i));
				}
			}
			// The statement is changed in place and the same instance is returned.
			statement.SetMergeOpSpec(newOpSpecs);
			return statement;
		}
		private void ExecuteMerge(SqlTable sourceTable, ColumnInfo[] columns, SqlTable targetTable, ParseOptions options)
		{
			string sourceName = BuildTableName(sourceTable);
			// S and D are the fixed aliases of the source and target throughout the generated SQL.
			string sourceAlias = "S";
			string targetName = BuildTableName(targetTable);
			string targetAlias = "D";
			TextBuilder keyCondition = new TextBuilder();
			TextBuilder columnCondition = new TextBuilder();
			TextBuilder updateSet = new TextBuilder();
			TextBuilder insertColumns = new TextBuilder();
			TextBuilder insertValues = new TextBuilder();
			foreach (ColumnInfo columnInfo in columns)
			{
				string sourceColumn = QuoteIdentifier(columnInfo.GetColumnName());
				string targetColumn = sourceColumn;
				// Columns that TableOperations.IsKeyColumn accepts go into the ON key condition;
				// the rest go into a condition comparing all non-key columns. Every column, key or
				// not, is also added to the UPDATE SET list and both INSERT lists.
				if (TableOperations.IsKeyColumn(columnInfo, options))
				{
					if (keyCondition.P() > 0)
					{
						keyCondition.oS(" AND ");
					}
					keyCondition.oS(targetAlias).oS(".").oS(targetColumn);
					keyCondition.oS("=");
					keyCondition.oS(sourceAlias).oS(".").oS(sourceColumn);
				}
				else
				{
					if (columnCondition.P() > 0)
					{
						columnCondition.oS(" AND ");
					}
					columnCondition.oS(targetAlias).oS(".").oS(targetColumn);
					columnCondition.oS("=");
					columnCondition.oS(sourceAlias).oS(".").oS(sourceColumn);
				}
				if (updateSet.P() > 0)
				{
					updateSet.oS(", ");
				}
				updateSet.oS(targetColumn);
				updateSet.oS("=");
				updateSet.oS(sourceAlias).oS(".").oS(sourceColumn);
				if (insertColumns.P() > 0)
				{
					insertColumns.oS(", ");
				}
				insertColumns.oS(targetColumn);
				if (insertValues.P() > 0)
				{
					insertValues.oS(", ");
				}
				insertValues.oS(sourceAlias).oS(".").oS(sourceColumn);
			}
			TextBuilder mergeSql = new TextBuilder();
			mergeSql.oS("MERGE INTO ").oS(targetName).oS(" AS ")
				.oS(targetAlias)
				.oS(" USING ")
				.oS(" ")
				.oS(sourceName)
				.oS(" AS ")
				.oS(sourceAlias)
				.oS(" ON (")
				.oS((keyCondition.P() > 0) ? keyCondition : columnCondition)
				.oS(")")
				.oS(" WHEN MATCHED THEN")
				.oS(" UPDATE SET ")
				.oS(updateSet)
				.oS(" WHEN NOT MATCHED THEN")
				.oS(" INSERT (")
				.oS(insertColumns)
				.oS(")")
				.oS(" VALUES (")
				.oS(insertValues)
				.oS(");");
			DataRowCursor cursor = null;
			try
			{
				// The MERGE runs through ExecuteSimpleQuery with an empty parameter collection,
				// since all names are already written into the text.
				cursor = ExecuteSimpleQuery(mergeSql.ToString(), new QueryParameterCollection());
			}
			finally
			{
				// The cursor is reset only if the call returned one, and a reset failure is
				// ignored so the merge's own error, if any, propagates.
				if (cursor != null)
				{
					try
					{
						cursor.ResetCursor();
					}
					catch (Exception)
					{
					}
				}
			}
		}
		private int MapClrTypeToTypeCode(Type type, int providerType)
		{
			if (type == typeof(string))
			{
				return 16;
			}
			if (type == typeof(TimeSpan))
			{
				return 17;
			}
			// Unsigned types map to the same codes as the signed types of equal width, and byte
			// shares the code of sbyte.
			if (type == typeof(sbyte))
			{
				return 2;
			}
			if (type == typeof(ushort))
			{
				return 10;
			}
			if (type == typeof(uint))
			{
				return 11;
			}
			if (type == typeof(ulong))
			{
				return 12;
			}
			if (type == typeof(bool))
			{
				return 3;
			}
			if (type == typeof(byte))
			{
				return 2;
			}
			if (type == typeof(short))
			{
				return 10;
			}
			if (type == typeof(int))
			{
				return 11;
			}
			if (type == typeof(long))
			{
				return 12;
			}
			if (type == typeof(float))
			{
				return 15;
			}
			if (type == typeof(double))
			{
				return 8;
			}
			if (type == typeof(decimal))
			{
				return 7;
			}
			// DateTime is split by the provider type: 91 maps to the date code, 92 to the time
			// code, and any other value to the timestamp code.
			if (type == typeof(DateTime))
			{
				if (providerType == 91)
				{
					return 5;
				}
				if (providerType == 92)
				{
					return 17;
				}
				return 6;
			}
			if (type == typeof(DateTimeOffset))
			{
				return 6;
			}
			if (type == typeof(Guid))
			{
				return 9;
			}
			// DBNull and any type not listed here both map to 13.
			if (type == typeof(DBNull))
			{
				return 13;
			}
			if (type == typeof(byte[]))
			{
				return 1;
			}
			return 13;
		}
	}
}
