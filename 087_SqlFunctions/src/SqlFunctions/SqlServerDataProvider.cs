/*
 * Adapts ReplicationDataAccess to SQL Server. ClearTableCache probes a table for Change Data
 * Capture, then Change Tracking, and records which one to use. CreateCacheStatement then creates a
 * replicator once from that flag and the active-window choice, and reuses it afterwards. Statement
 * text is produced with a SQL Server dialect, and SELECTs with both limit and offset are rewritten
 * into ROW_NUMBER paging. Type mappings depend on the server version, falling back to older types
 * when the version cannot be read. The class also turns procedure parameter rows and reader schema
 * tables into the library's metadata objects.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Provides the SQL Server implementation of the replication data access.
	/// </summary>
	internal class SqlServerDataProvider : ReplicationDataAccess {
		/// <summary>
		/// Created on the first CreateCacheStatement call and then returned as is, even if
		/// activeWindow or useChangeDataCapture differs on later calls.
		/// </summary>
		private IReplicator replicator;
        /// <summary>
        /// Defaults to CDC and is overwritten by each ClearTableCache call.
        /// </summary>
        private bool useChangeDataCapture = true;

        public SqlServerDataProvider (IDataConnection connection) : base(connection) {		
		}

        public static bool IsSqlProviderName(string providerName) {
			// Returns false when StringUtil2.ge is true for the name; otherwise the result of
			// StringUtil2.cF against the fixed provider string.
			return !StringUtil2.ge(providerName) && StringUtil2.cF(providerName, "System.Data.CData.SQL");
		}

		/// <summary>
		/// Returns the replication features supported by the SQL Server database.
		/// </summary>
		public override ProviderOptions ConfigureSettings() {
			Capabilities = base.ConfigureSettings();
			Capabilities.LoadMode = ProviderOptions.ModeFull;

			return Capabilities;
		}

		/// <summary>
		/// Creates a replicator for SQL Server data replication.
		/// </summary>
		public override IReplicator CreateCacheStatement(bool activeWindow) {
			// CDC with an active window uses CdcTimedQueryBuilder and without one
			// CdcBasicQueryBuilder. Change tracking uses ActiveWindowChangeProvider or
			// DeletedFlagChangeProvider in the same way.
			if(replicator == null) {
                if (this.useChangeDataCapture) {
                    if (activeWindow) {
                        replicator = new CdcTimedQueryBuilder(this);
                    } else {
                        replicator = new CdcBasicQueryBuilder(this);
                    }
                } else {
                    //Change Tracking
                    if (activeWindow) {
                        replicator = new ActiveWindowChangeProvider(this);
                    } else {
                        replicator = new DeletedFlagChangeProvider(this);
                    }
                }
			}

			return replicator;
		}

		/// <summary>
		/// Processes a SqlStatement to handle SQL Server-specific conversions.
		/// </summary>
		public override string BuildStatementText(SqlStatement statement) {
			// The catalog/schema modifier runs only when CreateQueryModifier returns one. The SQL
			// is always built with a new SqlServerDialect2 and RebuildOptions.
			SqlParser parser = new SqlParser(statement);
			CatalogSchemaModifier modifier = CreateQueryModifier();

			if(modifier != null){
				modifier.Modify(parser);
			}

			SqlServerDialect2 dialect = new SqlServerDialect2();

			return BuildQuery(parser, RebuildOptions, dialect);
		}

		/// <summary>
		/// Determines whether SQL Server Change Data Capture or SQL Server Change Tracking is enabled for the table.
		/// </summary>
		public override void ClearTableCache(SqlTable table) {
			// CDC is checked first, so a table with both features enabled uses CDC. Both probes
			// log and swallow their own errors, so a failed probe counts as "not enabled" and can
			// end in the exception below.
			if(this.IsChangeDataCaptureEnabled(table)) {
				useChangeDataCapture = true;
			} else if(this.IsChangeTrackingEnabled(table)) {
                useChangeDataCapture = false;
            } else {
                throw new ProviderException("Replicate", "Please enable the SQL Server Change Data Capture or SQL Server Change Tracking When ReplicationType is set to ChangeDataCapture");
            }
		}

		/// <summary>
		/// Returns the data provider used for SQL Server.
		/// </summary>
		protected internal override DataProvider CreateDialect(string catalog, string schema, TypedHashtable<string, string> properties) {
			return DataProvider.GetProvider("System.Data.CData.SQL");
		}

		/// <summary>
		/// Returns the SQL Server column type mappings.
		/// </summary>
		protected internal override ObjectList CreateTypeMappings() {
			// If reading the server version fails, the version stays 0, so every "> 8" branch
			// takes its older form: no max-length nvarchar, image instead of varbinary, and
			// datetime2 for date and time. The failure is only logged.
			ObjectList types = new ObjectList();
			int serverVersion = 0;

			try{
				serverVersion = GetServerVersion().D;
			}catch(Exception ex){ 
				LogMessage(RealDbDataAccessBase.InfoLogLevel, "[Sql Server] Retrieveing server version is failed. Error:{0}", new string[] { StringUtil2.QA(ex) });
			}

			// we'll use unicode strings by default
			ColumnTypeInfo nvarcharType = new ColumnTypeInfo();
			nvarcharType.TypeName = "nvarchar";
			nvarcharType.ProviderDbType = 16;
			// 4000 is the length for the sized nvarchar entry; the unbounded variant is added
			// separately below.
			nvarcharType.ColumnSize = 4000;
			nvarcharType.CreateFormat = "nvarchar({0})";
			nvarcharType.CreateParameters = "length";
			nvarcharType.DataType = "VARCHAR";
			nvarcharType.IsFixedLength = false;
			nvarcharType.IsFixedPrecisionScale = true;
			nvarcharType.Prefix = null;
			nvarcharType.all = null;
			nvarcharType.Synonyms = new string[]{"nvarchar", "varchar", "char", "nchar"};
			types.Add(nvarcharType);

			// Larger columns use the max-length entry, whose ColumnSize is int.MaxValue and whose
			// CreateFormat has no size placeholder.
			if(serverVersion > 8) {
				ColumnTypeInfo nvarcharMaxType = new ColumnTypeInfo();
				nvarcharMaxType.TypeName = "nvarchar";
				nvarcharMaxType.ProviderDbType = 16;
				nvarcharMaxType.ColumnSize = int.MaxValue;
				nvarcharMaxType.CreateFormat = "nvarchar";
				nvarcharMaxType.CreateParameters = "max length";
				nvarcharMaxType.DataType = "VARCHAR";
				nvarcharMaxType.IsFixedLength = true;
				nvarcharMaxType.IsFixedPrecisionScale = true;
				nvarcharMaxType.Prefix = null;
				nvarcharMaxType.all = null;
				nvarcharMaxType.Synonyms = new string[] { "nvarchar", "varchar", "char", "nchar" };
				types.Add(nvarcharMaxType);
			}

			ColumnTypeInfo bitType = new ColumnTypeInfo();
			bitType.TypeName = "bit";
			// Code 3 is the bit type here, which ReadProcedureParameterInfo relies on when it
			// forces the size to 1.
			bitType.ProviderDbType = 3;
			bitType.ColumnSize = 1;
			bitType.CreateFormat = "bit";
			bitType.CreateParameters = null;
			bitType.DataType = "BIT";
			bitType.IsFixedLength = true;
			bitType.IsFixedPrecisionScale = true;
			bitType.Prefix = null;
			bitType.all = null;
			bitType.Synonyms = new string[]{"bit"};
			types.Add(bitType);

			if(serverVersion > 8) {
				ColumnTypeInfo varbinaryType = new ColumnTypeInfo();
				varbinaryType.TypeName = "varbinary";
				varbinaryType.ProviderDbType = 1;
				varbinaryType.ColumnSize = 1000;
				varbinaryType.CreateFormat = "varbinary({0})";
				varbinaryType.CreateParameters = "length";
				varbinaryType.DataType = "BINARY";
				varbinaryType.IsFixedLength = false;
				varbinaryType.IsFixedPrecisionScale = true;
				varbinaryType.Prefix = null;
				varbinaryType.all = null;
				varbinaryType.Synonyms = new string[]{"image", "varbinary", "binary"};
				types.Add(varbinaryType);
				ColumnTypeInfo varbinaryMaxType = new ColumnTypeInfo();
				varbinaryMaxType.TypeName = "varbinary";
				varbinaryMaxType.ProviderDbType = 1;
				varbinaryMaxType.ColumnSize = int.MaxValue;
				varbinaryMaxType.CreateFormat = "varbinary";
				varbinaryMaxType.CreateParameters = "max length";
				varbinaryMaxType.DataType = "BINARY";
				varbinaryMaxType.IsFixedLength = true;
				varbinaryMaxType.IsFixedPrecisionScale = true;
				varbinaryMaxType.Prefix = null;
				varbinaryMaxType.all = null;
				varbinaryMaxType.Synonyms = new string[] { "image", "varbinary", "binary" };
				types.Add(varbinaryMaxType);
			} else {
				ColumnTypeInfo imageType = new ColumnTypeInfo();
				imageType.TypeName = "image";
				imageType.ProviderDbType = 1;
				imageType.ColumnSize = int.MaxValue;
				imageType.CreateFormat = "image";
				imageType.CreateParameters = null;
				imageType.DataType = "BINARY";
				imageType.IsFixedLength = true;
				imageType.IsFixedPrecisionScale = true;
				imageType.Prefix = null;
				imageType.all = null;
				imageType.Synonyms = new string[]{"image", "varbinary", "binary"};
				types.Add(imageType);
			}

			ColumnTypeInfo bigintType = new ColumnTypeInfo();
			bigintType.TypeName = "bigint";
			bigintType.ProviderDbType = 12;
			bigintType.ColumnSize = 19;
			bigintType.CreateFormat = "bigint";
			bigintType.CreateParameters = null;
			bigintType.DataType = "BIGINT";
			bigintType.IsFixedLength = true;
			bigintType.IsFixedPrecisionScale = true;
			bigintType.Prefix = null;
			bigintType.all = null;
			bigintType.Synonyms = new string[]{"bigint"};
			types.Add(bigintType);

			ColumnTypeInfo intType = new ColumnTypeInfo();
			intType.TypeName = "int";
			intType.ProviderDbType = 11;
			intType.ColumnSize = 10;
			intType.CreateFormat = "int";
			intType.CreateParameters = null;
			intType.DataType = "INTEGER";
			intType.IsFixedLength = true;
			intType.IsFixedPrecisionScale = true;
			intType.Prefix = null;
			intType.all = null;
			intType.Synonyms = new string[]{"int"};
			types.Add(intType);

			ColumnTypeInfo smallintType = new ColumnTypeInfo();
			smallintType.TypeName = "smallint";
			smallintType.ProviderDbType = 10;
			smallintType.ColumnSize = 5;
			smallintType.CreateFormat = "smallint";
			smallintType.CreateParameters = null;
			smallintType.DataType = "SMALLINT";
			smallintType.IsFixedLength = true;
			smallintType.IsFixedPrecisionScale = true;
			smallintType.Prefix = null;
			smallintType.all = null;
			smallintType.Synonyms = new string[]{"smallint"};
			types.Add(smallintType);

			ColumnTypeInfo floatType = new ColumnTypeInfo();
			floatType.TypeName = "float";
			floatType.ProviderDbType = 15;
			floatType.ColumnSize = 24;
			floatType.CreateFormat = "float({0})";
			floatType.CreateParameters = "precision";
			floatType.DataType = "FLOAT";
			floatType.IsFixedLength = true;
			floatType.IsFixedPrecisionScale = true;
			floatType.Prefix = null;
			floatType.all = null;
			floatType.Synonyms = new string[]{"float"};
			types.Add(floatType);

			ColumnTypeInfo doubleType = new ColumnTypeInfo();
			doubleType.TypeName = "float";
			doubleType.ProviderDbType = 8;
			doubleType.ColumnSize = 53;
			doubleType.CreateFormat = "float({0})";
			doubleType.CreateParameters = "precision";
			doubleType.DataType = "DOUBLE";
			doubleType.IsFixedLength = true;
			doubleType.IsFixedPrecisionScale = true;
			doubleType.Prefix = null;
			doubleType.all = null;
			doubleType.Synonyms = new string[]{"double"};
			types.Add(doubleType);

			ColumnTypeInfo decimalType = new ColumnTypeInfo();
			decimalType.TypeName = "decimal";
			decimalType.ProviderDbType = 7;
			decimalType.ColumnSize = 38;
			decimalType.CreateFormat = "decimal({0},{1})";
			decimalType.CreateParameters = "precision, scale";
			decimalType.DataType = "DECIMAL";
			decimalType.IsFixedLength = true;
			decimalType.IsFixedPrecisionScale = false;
			decimalType.Prefix = "38";
			decimalType.all = "0";
			decimalType.Synonyms = new string[] { "decimal", "money", "numeric"};
			types.Add(decimalType);

			if(serverVersion > 8) {
				ColumnTypeInfo dateType = new ColumnTypeInfo();
				dateType.TypeName = "date";
				dateType.ProviderDbType = 5;
				dateType.ColumnSize = 3;
				dateType.CreateFormat = "date";
				dateType.CreateParameters = null;
				dateType.DataType = "DATE";
				dateType.IsFixedLength = true;
				dateType.IsFixedPrecisionScale = true;
				dateType.Prefix = null;
				dateType.all = null;
				dateType.Synonyms = new string[]{"date"};
				types.Add(dateType);

				ColumnTypeInfo timeType = new ColumnTypeInfo();
				timeType.TypeName = "time";
				timeType.ProviderDbType = 17;
				timeType.ColumnSize = 5;
				timeType.CreateFormat = "time";
				timeType.CreateParameters = null;
				timeType.DataType = "TIME";
				timeType.IsFixedLength = true;
				timeType.IsFixedPrecisionScale = true;
				timeType.Prefix = null;
				timeType.all = null;
				timeType.Synonyms = new string[]{"time"};
				types.Add(timeType);
			} else {
				ColumnTypeInfo dateFallbackType = new ColumnTypeInfo();
				dateFallbackType.TypeName = "datetime2";
				dateFallbackType.ProviderDbType = 5;
				dateFallbackType.ColumnSize = 3;
				dateFallbackType.CreateFormat = "datetime2";
				dateFallbackType.CreateParameters = null;
				dateFallbackType.DataType = "DATE";
				dateFallbackType.IsFixedLength = true;
				dateFallbackType.IsFixedPrecisionScale = true;
				dateFallbackType.Prefix = null;
				dateFallbackType.all = null;
				dateFallbackType.Synonyms = new string[]{"date"};
				types.Add(dateFallbackType);

				ColumnTypeInfo timeFallbackType = new ColumnTypeInfo();
				timeFallbackType.TypeName = "datetime2";
				timeFallbackType.ProviderDbType = 17;
				timeFallbackType.ColumnSize = 5;
				timeFallbackType.CreateFormat = "datetime2";
				timeFallbackType.CreateParameters = null;
				timeFallbackType.DataType = "TIME";
				timeFallbackType.IsFixedLength = true;
				timeFallbackType.IsFixedPrecisionScale = true;
				timeFallbackType.Prefix = null;
				timeFallbackType.all = null;
				timeFallbackType.Synonyms = new string[]{"time"};
				types.Add(timeFallbackType);
			}

			ColumnTypeInfo timestampType = new ColumnTypeInfo();
            timestampType.TypeName = "datetime2";
            timestampType.ProviderDbType = 6;
            timestampType.ColumnSize = 8;
            timestampType.CreateFormat = "datetime2";
            timestampType.CreateParameters = null;
            timestampType.DataType = "TIMESTAMP";
			timestampType.IsFixedLength = true;
			timestampType.IsFixedPrecisionScale = true;
			timestampType.Prefix = null;
			timestampType.all = null;
			timestampType.Synonyms = new string[]{"datetime", "datetime2", "smalldatetime"};
			types.Add(timestampType);

			ColumnTypeInfo datetimeOffsetType = new ColumnTypeInfo();
			datetimeOffsetType.TypeName = "datetimeoffset(7)";
			datetimeOffsetType.ProviderDbType = -99;
			datetimeOffsetType.ColumnSize = 7;
			datetimeOffsetType.CreateFormat = "datetimeoffset(7)";
			datetimeOffsetType.CreateParameters = null;
			datetimeOffsetType.DataType = null;
			datetimeOffsetType.IsFixedLength = true;
			datetimeOffsetType.IsFixedPrecisionScale = true;
			datetimeOffsetType.Prefix = null;
			datetimeOffsetType.all = null;
			datetimeOffsetType.Synonyms = new string[]{"datetimeoffset"};
			types.Add(datetimeOffsetType);

			ColumnTypeInfo uuidType = new ColumnTypeInfo();
			uuidType.TypeName = "uniqueidentifier";
			uuidType.ProviderDbType = 9;
			uuidType.ColumnSize = 16;
			uuidType.CreateFormat = "uniqueidentifier";
			uuidType.CreateParameters = null;
			uuidType.DataType = "UUID";
			uuidType.IsFixedLength = false;
			uuidType.IsFixedPrecisionScale = false;
			uuidType.Prefix = null;
			uuidType.all = null;
			uuidType.Synonyms = new string[]{"uniqueidentifier"};
			types.Add(uuidType);

			return types;
		}

		/// <summary>
		/// Builds SQL Server-specific stored procedure parameter information to use in the generated query metadata.
		/// </summary>
		/// <remarks>
		/// The leading @ is removed from SQL Server parameter names.
		/// </remarks>
		protected internal override SpParameterInfo ReadProcedureParameterInfo(DataRowCursor row, string catalog, string schema, string procedure) {
			// Takes the name from specific_name, or PROCEDURE_NAME when StringUtil2.ge is true for
			// it, and the schema from specific_schema, defaulting to the passed schema. The
			// parameter's full name puts the "@" back: catalog "db", schema "dbo", procedure
			// "GetX" and parameter "@Id" give "[db].[dbo].[GetX].[@Id]" with the short name "Id".
			string specificName = row.GetString("specific_name");
			if(StringUtil2.ge(specificName)) {
				specificName = row.GetString("PROCEDURE_NAME");
			}

			string specificSchema = row.GetStringOrDefault("specific_schema", schema);

			string parameterName = row.GetString("parameter_name"); // @Name
			parameterName = parameterName.StartsWith("@") ? parameterName.Substring(1) : parameterName;

			int dataType = GetTypeCodeByName(row.GetString("data_type"));
			// Size precedence is datetime_precision, then numeric_precision, then
			// character_maximum_length, and 2000 when none of them gives a value.
			int columnSize = row.GetIntOrDefault("datetime_precision", row.GetIntOrDefault("numeric_precision", row.GetIntOrDefault("character_maximum_length", 2000)));
			if(dataType == 3){
				columnSize = 1;
			}
			int direction = GetParameterDirection(row.GetString("parameter_mode"));

			return new SpParameterInfo(row.GetInt("ordinal_position"), StringUtil2.QG("[{0}].[{1}].[{2}].[@{3}]", new string[] { catalog, specificSchema, specificName, parameterName }), catalog, specificSchema, specificName, parameterName, direction, dataType, columnSize, DataTypeSizing.w(dataType, columnSize), row.GetInt("numeric_scale"), false, false, RealDbDataAccessBase.GetTypeNameByCode(dataType), null, null);
		}

		/// <summary>
		/// Interprets a DbDataReader containing the schema to return a collection of MetaInfo for the resultset.
		/// </summary>
		protected internal override ItemList<MetaInfo> ReadSchemaMetaInfo(IDataReader reader, SqlStatement statement) {
			// Produces one MetaInfo per reader field, matched to the schema row at the same index.
			// Table name and alias come from the parsed statement only when its column count
			// equals the reader's field count; otherwise BaseTableName, then TableName, is used
			// and the alias equals the name. Optional schema columns are checked with IndexOf
			// before being read, and fall back to the ordinal, 0, false, or !isKey for IsNullable.
			DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			ItemList<MetaInfo> result = new ItemList<MetaInfo>();
			for(int i = 0; i < fieldCount; i++) {
				int ordinal = i;

				DataRow schemaRow = schemaTable.Rows[ordinal];
				string catalogName = null;
				try{
					// DataRow's indexer throws when the column does not exist, so a missing
					// BaseCatalogName just leaves the catalog null.
					catalogName = schemaRow["BaseCatalogName"] as string;
				}catch(Exception){ /*may not have this column*/}
				
				string schemaName = schemaRow["BaseSchemaName"] as string;
				string tableName = null;
				string tableAlias = null;
				if(statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount) {
					SqlTable table = RealDbDataAccessBase.GetResolvedTable(statement, i);
					if(table != null) {
						tableName = table.GetName();
						tableAlias = table.GetAlias();
					}
				}
				if(tableName == null) {
					try{
						tableName = schemaRow["BaseTableName"] as string;
					}catch{
						try{
							tableName = schemaRow["TableName"] as string;
						}catch{}
					}
					tableAlias = tableName;
				}
				string columnName = schemaRow["ColumnName"] as string;
				bool isKey = false;

				if(schemaTable.Columns.IndexOf("IsKey") > -1) {
					isKey = RealDbDataAccessBase.ToBoolOrDefault(schemaRow["IsKey"], false);
				}

				//Type
				int dataType = 16;
				// When DataType is not DBNull, the code comes from CompactDataType through
				// StringUtil2.z with 16 as the default. When both DataType and DataTypeName are
				// DBNull, the code stays 16, the code the nvarchar mapping uses.
				if(System.DBNull.Value.Equals(schemaRow["DataType"])) {
					if(System.DBNull.Value.Equals(schemaRow["DataTypeName"])) {
						dataType = 16;
					} else {
						dataType = this.GetTypeCodeByName((string)schemaRow["DataTypeName"]);
					}
				} else {
					dataType = StringUtil2.z((string)schemaRow["CompactDataType"], 16);
				}

				string typeName = SqlMetadataHelpers.CodeToTypeName(dataType);
				// Code 9 is the uniqueidentifier mapping, and it is reported under the type name
				// "UUID".
				if(dataType == 9){
					typeName = "UUID";
				}

				ItemList<string> typeAttributes = new ItemList<string>();
				typeAttributes.Add("SystemDataType");
				typeAttributes.Add(typeName);

				result.Add(new EvdeFen.Sql.MetaInfo((schemaTable.Columns.IndexOf("Ordinal") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(schemaRow["Ordinal"], ordinal) : ordinal // Ordinal
						, catalogName
						, schemaName
						, tableName
						, tableAlias
						, columnName
						, columnName
						, dataType
						, 0
						, (schemaTable.Columns.IndexOf("ColumnSize") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(schemaRow["ColumnSize"], 0) : 0 // ColumnSize
						, (schemaTable.Columns.IndexOf("NumericPrecision") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(schemaRow["NumericPrecision"], 0) : 0 // NumericPrecision
						, (schemaTable.Columns.IndexOf("NumericScale") > -1) ? RealDbDataAccessBase.ToInt32OrDefault(schemaRow["NumericScale"], 0) : 0 // NumericScale
						, false
						, false
						, false
						, (schemaTable.Columns.IndexOf("IsNullable") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(schemaRow["IsNullable"], !isKey) : !isKey // IsNullable
						, (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(schemaRow["IsReadOnly"], false) : false // IsReadOnly
						, isKey // IsKey
						, (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? RealDbDataAccessBase.ToBoolOrDefault(schemaRow["IsAutoIncrement"], false) : false // IsAutoIncrement
						, null
						, null
						, typeAttributes));
			}
			return result;
		}

		/// <summary>
		/// Builds SQL Server queries based on a SqlStatement given a set of options.
		/// </summary>
		/// <remarks>
		/// SELECT statements with both LIMIT and OFFSET set must have an ORDER BY clause and are paged with ROW_NUMBER.
		/// </remarks>
		private string BuildQuery(SqlParser parser, RebuildOptions options, Dialect dialect) {
			// Rewrites only when both limit and offset are positive, and throws if there is no
			// ORDER BY. With offset 20 and limit 10, the outer query keeps "RowNum >= 21 AND
			// RowNum < 31", ordered by RowNum. The outer and middle select lists are built from
			// the column aliases, so each selected column must have an alias that exists in the
			// inner result. Any other statement is built directly.
			SqlQueryStatement select = parser.GetSelect();

			SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
			builder.SetBuildOptions(options);

			if(select != null && select.GetLimit() > 0 && select.GetOffset() > 0) {
				if(select.GetOrderBy().Size() <= 0) {
					throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
				}

				int offset = select.GetOffset();
				int limit = select.GetLimit();

				select.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, "" + (select.GetLimit() + offset)));
				select.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, "" + limit));

				TextBuilder text = new TextBuilder();
				SqlCollection<SqlColumn> columns = select.GetColumns();
				text.oS("SELECT ").oS(BuildQualifiedColumns(columns, "RowConstrainedResult", options)).oS(" FROM (SELECT ROW_NUMBER() OVER (").oS(BuildOrderBy(select, options)).oS(") AS RowNum, ");
				text.oS(BuildQualifiedColumns(columns, "InnerQueryResult", options)).oS(" FROM ");
				
				// The clone loses ORDER BY, limit and offset, because ordering moves into
				// ROW_NUMBER() OVER and the row range moves to the outer WHERE.
				SqlQueryStatement innerSelect = (SqlQueryStatement) select.Clone();
				innerSelect.SetOrderBy(null);
				innerSelect.SetLimitExpr(null);
				innerSelect.SetOffsetExpr(null);

				text.oS("(").oS(builder.Build(innerSelect)).oS(") AS InnerQueryResult");
				text.oS(") AS RowConstrainedResult WHERE RowNum >= ").oS(offset + 1).oS(" AND RowNum < ").oS(limit + offset + 1).oS(" ORDER BY RowNum");
				return text.ToString();
			} 
			return builder.Build(parser.GetStatement());
		}

		/// <summary>
		/// Produces alias-qualified column references, for example the quoted "InnerQueryResult", a
		/// dot, then the quoted column alias, separated by ", ".
		/// </summary>
		private string BuildQualifiedColumns(SqlCollection<SqlColumn> columns, string tableAlias, RebuildOptions options) {
			TextBuilder text = new TextBuilder();
			foreach(SqlColumn column in columns) {
				if(text.P() > 0) {
					text.oS(", ");
				}
				text.oS(options.QuoteIdentifier(tableAlias)).oS(".").oS(options.QuoteIdentifier(column.GetAlias()));
			}
			return text.ToString();
		}

		/// <summary>
		/// Any sort order other than Asc is written as DESC. Two specs, a ascending and b
		/// descending, give "ORDER BY " + a + " ASC ," + b + " DESC ", with each name quoted by
		/// options.
		/// </summary>
		private string BuildOrderBy(SqlQueryStatement select, RebuildOptions options) {
			string orderBy = "ORDER BY ";
			for(int i = 0; i < select.GetOrderBy().Size(); i ++) {
				string separator = ",";
				SqlOrderSpec orderSpec = select.GetOrderBy().Get(i);
				string columnName = options.QuoteIdentifier(orderSpec.GetResolvedColumnName());
				bool ascending = orderSpec.GetOrder() == SortOrder.Asc;

				if(i == 0) {
					separator = "";
				}
				orderBy += separator + columnName + (ascending ? " ASC " : " DESC ");
			}
			return orderBy;
		}

        /// <summary>
        /// Reports true only when sys.change_tracking_tables has a row for the table's object id.
        /// Errors are logged and give false, and close failures are ignored so they cannot replace
        /// the result.
        /// </summary>
        private bool IsChangeTrackingEnabled(SqlTable table) {
			IResultSet resultSet = null;
			IDataStatement dataStatement = null;

			int objectId = -1;

			try {
				TextBuilder sql = new TextBuilder("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
				// Single quotes in the name are doubled because the name is embedded inside the
				// OBJECT_ID string literal.
				sql.oS(table.GetFullName()?.Replace("'", "''")).oS("')");

				SqlPassThroughStatement passThrough = new SqlPassThroughStatement((Dialect)null);
				passThrough.SetSqlText(sql.ToString());

				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(passThrough);

				dataStatement = CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));

				resultSet = ExecuteQuery(dataStatement, new QueryParameterCollection(), 0);
				if (resultSet.Next()) {
					// The value is read as type 11, the code of the int mapping, matching the int
					// object_id column.
					objectId = (int) resultSet.GetValue(0, 11);
				}				
			} catch(Exception ex) {
				LogQuery(StringUtil2.QA(ex), 2);
			} finally {
				if (resultSet != null) {
					try { resultSet.Close(); } catch(Exception) {}
				}
				if (dataStatement != null) {
					try { dataStatement.Close(); } catch(Exception) {}
				}
			}
			return (objectId != -1);
		}

		/// <summary>
		/// Uses the same help procedure and name resolution as CdcReplicatorBase.GetCdcInfo, and
		/// returns true when any row comes back. A failed call is logged and treated as disabled.
		/// </summary>
		private bool IsChangeDataCaptureEnabled(SqlTable table) {
			IResultSet resultSet = null;
			IDataStatement dataStatement = null;

			try {
				//Resolve the fullname of the table with no catalog name.
				string schemaName = table.GetSchema();
				string tableName = table.GetName();

				TableInfo[] tables = GetTables(table.GetCatalog(), schemaName, tableName, new string[] {"table"});
				if (tables != null && tables.Length == 1) {
					schemaName = tables[0].GetSchemaName();
					tableName = tables[0].GetTableName();
				}

				SqlPassThroughStatement passThrough = new SqlPassThroughStatement((Dialect)null);
				passThrough.SetSqlText("sys.sp_cdc_help_change_data_capture");

				QueryParameterCollection parameters = new QueryParameterCollection();
				parameters.Add(new QueryParameter("@source_schema", schemaName));
				parameters.Add(new QueryParameter("@source_name", tableName));

				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(passThrough);

				dataStatement = CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 4));

				resultSet = ExecuteQuery(dataStatement, parameters, 0);

				if(resultSet.Next()) {
					return true;
                }
			} catch (Exception ex) {
				LogQuery(StringUtil2.QA(ex), 2);
			} finally {
				if (resultSet != null) {
					try { resultSet.Close(); } catch(Exception) {}
				}
				if (dataStatement != null) {
					try { dataStatement.Close(); } catch(Exception) {}
				}
			}

			return false;
		}
	}
}
