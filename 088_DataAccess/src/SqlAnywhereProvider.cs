/*
 * Supplies SQL Anywhere metadata and type handling on top of the SQL Server metadata base.
 * Catalogs play no part: most lookups null the catalog argument, and the hand-written key queries
 * return NULL catalog columns. This matches SqlAnywhereDatabaseInfo, which reports no catalog or
 * schema support and hands out one shared SqlAnywhereDialect. Schemas come from sys.sysuser, and
 * primary and foreign keys from joins over the sys tables, filtered by optional schema and table
 * values bound as ? parameters. Columns, tables and procedures come from connection schema
 * collections. Booleans travel as integers, and the type map picks its date and time entries by
 * server version.
 */
using System;
using EvdeFen.Sql;
using System.Text;
using System.Data;

namespace DataAccess
{
	internal class SqlAnywhereProvider : SqlServerStandardMetadata
	{
		/// <summary>
		/// One static instance shared by every provider object; CreateDialect returns it whatever
		/// its arguments.
		/// </summary>
		public static AssemblyLoader SqlAnywhereInfo = new SqlAnywhereDatabaseInfo();

		public SqlAnywhereProvider(IDataConnection connection) : base(connection) { }
		
		public override ProviderCapabilities GetCache(){
			ProviderCapabilities capabilities = base.GetCache();
			capabilities.I = true; //Support upsert by connection.
			return capabilities; 
		}

		/// <summary>
		/// The catalog argument is discarded. The query lists every sys.sysuser row as a schema
		/// with a NULL catalog, with no filtering, and ReadSchemas then receives null for catalog.
		/// </summary>
		public override SchemaInfo[] GetSchemas(string catalog)
		{
			catalog = null;
			EnsureConnected();
			TableReader reader = ExecuteSimpleQuery("SELECT user_name as TABLE_SCHEMA, NULL as TABLE_CATALOG FROM sys.sysuser", (QueryParameterCollection)null);
			return ReadSchemas(reader, catalog);
		}

		/// <summary>
		/// catalog is nulled, and schema and table pass through NormalizeIdentifier, before both
		/// the primary-key lookup and the schema collection call, so the two see the same names.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			catalog = null;
			schema = NormalizeIdentifier(schema);
			table = NormalizeIdentifier(table);
			EnsureConnected();
			n(StringUtil.YR("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.columnLogLevel);
			// Primary keys are fetched first so ReadColumns can be given the key column names; a
			// null result leaves the name list empty rather than failing.
			PrimaryKeyInfo[] primaryKeys = GetPrimaryKeys(catalog, schema, table);
			ItemList2<string> keyColumns = new ItemList2<string>();
			if (primaryKeys != null)
			{
				foreach (PrimaryKeyInfo primaryKey in primaryKeys)
				{
					keyColumns.Add(primaryKey.GetColumnName());
				}
			}
			// The restrictions are {schema, table}; a null entry leaves that restriction open in a
			// GetSchema call.
			TableReader reader = new TableReader(dbConnection.GetSchema("Columns", new string[]{schema, table}));
			return ReadColumns(reader, keyColumns, catalog, schema, table);
		}

		/// <summary>
		/// Only nulls the catalog before delegating; schema, table and types reach the base
		/// unchanged.
		/// </summary>
		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
		{
			catalog = null;
			return base.GetTables(catalog, schema, table, types);
		}
		
		/// <summary>
		/// Only the schema goes into the restriction array; procedure is handed to ReadProcedures
		/// together with the rows.
		/// </summary>
		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			catalog = null;
			EnsureConnected();
			n(StringUtil.YR("Invoking getProcedures({0}, {1}, {2})", catalog, schema, procedure), RealDbDataAccess.api);
			TableReader reader = new TableReader(dbConnection.GetSchema("Procedures", new string[]{schema}));
			return ReadProcedures(reader, catalog, schema, procedure);
		}

		/// <summary>
		/// Restrictions are {schema, procedure}, so a null procedure leaves that restriction open.
		/// </summary>
		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			catalog = null;
			EnsureConnected();
			n(StringUtil.YR("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), RealDbDataAccess.api);
			TableReader reader = new TableReader(dbConnection.GetSchema("ProcedureParameters", new string[]{schema, procedure}));
			return ReadProcedureParameters(reader, catalog, schema, procedure);
		}

		/// <summary>
		/// catalog is passed on, but the query in ReadCDataColumns never filters on it and returns
		/// NULL as CatalogName.
		/// </summary>
		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			EnsureConnected();
			n(StringUtil.YR("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.api);
			return ReadCDataColumns(catalog, schema, table);
		}

		/// <summary>
		/// direction is passed through to pick which side of the key the schema and table filters
		/// apply to.
		/// </summary>
		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction)
		{
			EnsureConnected();
			n(StringUtil.YR("Invoking getForeignKeys({0}, {1}, {2}, {3})", catalog, schema, table, direction + ""), RealDbDataAccess.api);
			return GetForeignKeyRows(catalog, schema, table, direction);
		}

		/// <summary>
		/// baseTables chooses the third restriction, "BASE" or "VIEW"; the second restriction is
		/// left null.
		/// </summary>
		protected internal override TableInfo[] GetTableInfos(string catalog, string schema, bool baseTables)
		{
			TableReader reader = new TableReader(dbConnection.GetSchema("Tables", new string[]{schema, null, baseTables ? "BASE" : "VIEW"}));
			return ReadTables(reader, catalog, schema, baseTables);
		}
			
		protected internal override NameAndTypeNormalizer CreateSqlModifier()
		{
			return new NameAndTypeNormalizer(this, false, true);
		}
		
		protected internal override AssemblyLoader CreateDialect(string catalog, string schema, KeyValueMap<string, string> properties)
		{
			return SqlAnywhereInfo;
		}

		/// <summary>
		/// Only a name matching "bit" under StringUtil.Iq is special-cased, returning 3, the same
		/// value as X on the bit entry in CreateTypeMap. Every other name goes to the base mapping.
		/// </summary>
		protected internal override int MapTypeNameToCode(string typeName)
		{
			if (StringUtil.Iq(typeName, "bit"))
			{
				return 3;
			}
			return base.MapTypeNameToCode(typeName);
		}
		
		/// <summary>
		/// Boolean parameters are declared as Int32. ConvertValue turns bool values into 1 or 0, so
		/// a parameter's declared type and its value agree; the two overrides need to change
		/// together.
		/// </summary>
		protected internal override DbType MapDbType(DbType type)
		{
			if(type == DbType.Boolean){
				return DbType.Int32;
			}
			return type;
		}

		/// <summary>
		/// Example: true becomes the int 1 and false becomes 0, without looking at typeCode or
		/// size. Values that are not bool go to the base conversion.
		/// </summary>
		public override Object ConvertValue(Object value, int typeCode, int size)
		{
			if(value is bool){
				return ((bool) value) ? 1 : 0;
			}
			return base.ConvertValue(value, typeCode, size);
		}
		
		public override string GetServerName()
		{
			return "SQLAnywhereDataAccess";
		}

		/// <summary>
		/// A new list is built on every call. The server version is read first because it decides
		/// which date and time entries are added further down.
		/// </summary>
		protected internal override ObjectList CreateTypeMap()
		{
			ObjectList typeMap = new ObjectList();
			int majorVersion = 0;
			// Any exception while reading the version is caught and passed to l, leaving
			// majorVersion at 0. A failed read therefore yields the same map as a version of 8 or
			// lower.
			try
			{
				majorVersion = GetServerVersion().P;
			}
			catch (Exception e)
			{
				l(RealDbDataAccess.columnLogLevel, "[Sql Server] Retrieveing server version is failed. Error:{0}", StringUtil.sw(e));
			}

			DataTypeInfo2 nvarcharType = new DataTypeInfo2();
			nvarcharType.G = "nvarchar";
			nvarcharType.X = 0x10;
			nvarcharType.N = 0x7fff;
			nvarcharType.y = "nvarchar({0})";
			nvarcharType.i = "length";
			nvarcharType.C = "VARCHAR";
			nvarcharType.Y = false;
			nvarcharType.p = true;
			nvarcharType.m = null;
			nvarcharType.T = null;
			typeMap.Add(nvarcharType);

			DataTypeInfo2 ntextType = new DataTypeInfo2();
			ntextType.G = "ntext";
			ntextType.X = 0x10;
			ntextType.N = int.MaxValue;
			ntextType.y = "ntext";
			ntextType.i = null;
			ntextType.C = "VARCHAR";
			ntextType.Y = true;
			ntextType.p = true;
			ntextType.m = null;
			ntextType.T = null;
			typeMap.Add(ntextType);

			DataTypeInfo2 ncharType = new DataTypeInfo2();
			ncharType.G = "nchar";
			ncharType.X = 0x17;
			ncharType.N = 0x7fff;
			ncharType.y = "nchar({0})";
			ncharType.i = "length";
			ncharType.C = "CHAR";
			ncharType.Y = false;
			ncharType.p = true;
			ncharType.m = null;
			ncharType.T = null;
			typeMap.Add(ncharType);

			// Second ntext entry: X 0x17 like nchar, plus O set to 0x10, the X value of nvarchar
			// and the first ntext entry.
			DataTypeInfo2 longCharType = new DataTypeInfo2();
			longCharType.G = "ntext";
			longCharType.O = 0x10;
			longCharType.X = 0x17;
			longCharType.N = int.MaxValue;
			longCharType.y = "ntext";
			longCharType.i = null;
			longCharType.C = "CHAR";
			longCharType.Y = true;
			longCharType.p = true;
			longCharType.m = null;
			longCharType.T = null;
			typeMap.Add(longCharType);

			DataTypeInfo2 bitType = new DataTypeInfo2();
			bitType.G = "bit";
			bitType.X = 0x3;
			bitType.N = 0x1;
			bitType.y = "bit";
			bitType.i = null;
			bitType.C = "BIT";
			bitType.Y = true;
			bitType.p = true;
			bitType.m = null;
			bitType.T = null;
			bitType.K = new string[]{"bit"};
			typeMap.Add(bitType);

			DataTypeInfo2 binaryType = new DataTypeInfo2();
			binaryType.G = "binary";
			binaryType.X = 0x1;
			binaryType.N = 0x7fff;
			binaryType.y = "binary({0})";
			binaryType.i = "length";
			binaryType.C = "BINARY";
			binaryType.Y = false;
			binaryType.p = true;
			binaryType.m = null;
			binaryType.T = null;
			// binary and varbinary both list "image" in K, so that name appears in two entries,
			// each followed by its own type name.
			binaryType.K = new string[]{"image", "binary"};
			typeMap.Add(binaryType);

			DataTypeInfo2 varbinaryType = new DataTypeInfo2();
			varbinaryType.G = "varbinary";
			varbinaryType.X = 0x1;
			varbinaryType.N = 0x7fff;
			varbinaryType.y = "varbinary({0})";
			varbinaryType.i = "length";
			varbinaryType.C = "VARBINARY";
			varbinaryType.Y = false;
			varbinaryType.p = true;
			varbinaryType.m = null;
			varbinaryType.T = null;
			varbinaryType.K = new string[]{"image", "varbinary"};
			typeMap.Add(varbinaryType);

			DataTypeInfo2 bigintType = new DataTypeInfo2();
			bigintType.G = "bigint";
			bigintType.X = 0xc;
			bigintType.N = 0x13;
			bigintType.y = "bigint";
			bigintType.i = null;
			bigintType.C = "BIGINT";
			bigintType.Y = true;
			bigintType.p = true;
			bigintType.m = null;
			bigintType.T = null;
			bigintType.K = new string[]{"bigint"};
			typeMap.Add(bigintType);

			DataTypeInfo2 intType = new DataTypeInfo2();
			intType.G = "int";
			intType.X = 0xb;
			intType.N = 0xa;
			intType.y = "int";
			intType.i = null;
			intType.C = "INTEGER";
			intType.Y = true;
			intType.p = true;
			intType.m = null;
			intType.T = null;
			intType.K = new string[]{"int"};
			typeMap.Add(intType);

			DataTypeInfo2 smallintType = new DataTypeInfo2();
			smallintType.G = "smallint";
			smallintType.X = 0xa;
			smallintType.N = 0x5;
			smallintType.y = "smallint";
			smallintType.i = null;
			smallintType.C = "SMALLINT";
			smallintType.Y = true;
			smallintType.p = true;
			smallintType.m = null;
			smallintType.T = null;
			smallintType.K = new string[]{"smallint"};
			typeMap.Add(smallintType);

			DataTypeInfo2 floatType = new DataTypeInfo2();
			floatType.G = "float";
			floatType.X = 0xf;
			floatType.N = 0x18;
			floatType.y = "float({0})";
			floatType.i = "precision";
			floatType.C = "FLOAT";
			floatType.Y = true;
			floatType.p = true;
			floatType.m = null;
			floatType.T = null;
			floatType.K = new string[]{"float"};
			typeMap.Add(floatType);

			// The DOUBLE entry reuses the float text with a precision placeholder. It is told
			// apart from the FLOAT entry only by X, N, C and K.
			DataTypeInfo2 doubleType = new DataTypeInfo2();
			doubleType.G = "float";
			doubleType.X = 0x8;
			doubleType.N = 0x35;
			doubleType.y = "float({0})";
			doubleType.i = "precision";
			doubleType.C = "DOUBLE";
			doubleType.Y = true;
			doubleType.p = true;
			doubleType.m = null;
			doubleType.T = null;
			doubleType.K = new string[]{"double"};
			typeMap.Add(doubleType);

			DataTypeInfo2 decimalType = new DataTypeInfo2();
			decimalType.G = "decimal";
			decimalType.X = 0x7;
			decimalType.N = 0x26;
			decimalType.y = "decimal({0},{1})";
			decimalType.i = "precision, scale";
			decimalType.C = "DECIMAL";
			decimalType.Y = true;
			decimalType.p = false;
			decimalType.m = "38";
			decimalType.T = "0";
			// K for decimal also takes in money and numeric, so all three names lead to this one
			// entry.
			decimalType.K = new string[]{"decimal", "money", "numeric"};
			typeMap.Add(decimalType);

			// Example: a major version of 9 or more adds native date and time entries. A version
			// of 8 or lower, or 0 after a failed read, instead adds datetime entries that keep the
			// X, N, C and K values of date and time.
			if (majorVersion > 8)
			{
				DataTypeInfo2 dateType = new DataTypeInfo2();
				dateType.G = "date";
				dateType.X = 0x5;
				dateType.N = 0x3;
				dateType.y = "date";
				dateType.i = null;
				dateType.C = "DATE";
				dateType.Y = true;
				dateType.p = true;
				dateType.m = null;
				dateType.T = null;
				dateType.K = new string[]{"date"};
				typeMap.Add(dateType);

				DataTypeInfo2 timeType = new DataTypeInfo2();
				timeType.G = "time";
				timeType.X = 0x11;
				timeType.N = 0x5;
				timeType.y = "time";
				timeType.i = null;
				timeType.C = "TIME";
				timeType.Y = true;
				timeType.p = true;
				timeType.m = null;
				timeType.T = null;
				timeType.K = new string[]{"time"};
				typeMap.Add(timeType);
			}
			else
			{
				DataTypeInfo2 dateAsDatetimeType = new DataTypeInfo2();
				dateAsDatetimeType.G = "datetime";
				dateAsDatetimeType.X = 0x5;
				dateAsDatetimeType.N = 0x3;
				dateAsDatetimeType.y = "datetime";
				dateAsDatetimeType.i = null;
				dateAsDatetimeType.C = "DATE";
				dateAsDatetimeType.Y = true;
				dateAsDatetimeType.p = true;
				dateAsDatetimeType.m = null;
				dateAsDatetimeType.T = null;
				dateAsDatetimeType.K = new string[]{"date"};
				typeMap.Add(dateAsDatetimeType);

				DataTypeInfo2 timeAsDatetimeType = new DataTypeInfo2();
				timeAsDatetimeType.G = "datetime";
				timeAsDatetimeType.X = 0x11;
				timeAsDatetimeType.N = 0x5;
				timeAsDatetimeType.y = "datetime";
				timeAsDatetimeType.i = null;
				timeAsDatetimeType.C = "TIME";
				timeAsDatetimeType.Y = true;
				timeAsDatetimeType.p = true;
				timeAsDatetimeType.m = null;
				timeAsDatetimeType.T = null;
				timeAsDatetimeType.K = new string[]{"time"};
				typeMap.Add(timeAsDatetimeType);
			}

			// Added in both branches, so with version 8 or lower three entries share the type text
			// datetime, told apart by X, N, C and K.
			DataTypeInfo2 datetimeType = new DataTypeInfo2();
			datetimeType.G = "datetime";
			datetimeType.X = 0x6;
			datetimeType.N = 0x8;
			datetimeType.y = "datetime";
			datetimeType.i = null;
			datetimeType.C = "TIMESTAMP";
			datetimeType.Y = true;
			datetimeType.p = true;
			datetimeType.m = null;
			datetimeType.T = null;
			datetimeType.K = new string[]{"datetime"};
			typeMap.Add(datetimeType);

			return typeMap;
		}

		/// <summary>
		/// The optional filters are built first, and then the fixed SELECT is inserted in front of
		/// them. Each " AND " therefore lands after the query's own WHERE condition on
		/// idx.index_category.
		/// </summary>
		protected internal PrimaryKeyInfo[] ReadCDataColumns(string catalog, string schema, string table) {
			ItemList2<PrimaryKeyInfo> keys = new ItemList2<PrimaryKeyInfo>();
			try {
				TextBuffer sql = new TextBuffer();
				QueryParameterCollection parameters = new QueryParameterCollection();
				// A null schema or table drops that filter, so all schemas or tables match. The ?
				// markers and their parameters are added in the same order, schema before table,
				// and must stay aligned.
				if (schema != null) {
					sql.Append(" AND ");
					sql.Append(" u.user_name = ?");
					parameters.Add(new QueryParameter("schema", (object)schema));
				}
				if (table != null) {
					sql.Append(" AND ");
					sql.Append(" t.table_name = ?");
					parameters.Add(new QueryParameter("table", (object)table));
				}
				// Example: schema s and table null give the fixed query followed by " AND
				// u.user_name = ?", with one parameter.
				sql.Insert(0, "SELECT (i.sequence + 1) as KeySeq, c.column_name as ColumnName, t.table_name as TableName, idx.index_name as KeyName, u.user_name as SchemaName, NULL as CatalogName\nFROM \nsys.sysidxcol as i \nleft join sys.SYSTABCOL c on i.column_id = c.column_id and i.table_id = c.table_id \nleft join sys.SYSTAB t on c.table_id = t.table_id \nleft join sys.sysidx idx on i.table_id = idx.table_id and i.index_id = idx.index_id \nleft join sys.sysuser u on t.creator = u.user_id\nwhere idx.index_category = 1");
				TableReader reader = null;
				// The reader is closed in finally even when reading a row throws. Any exception
				// from building, querying or reading is rethrown by the outer catch as a
				// ProviderException built from it.
				try {
					reader = ExecuteSimpleQuery(sql.ToString(), parameters);
					while (reader.Advance()) {
						// KeySeq is the stored sequence plus one, so sequence 0 gives 1; catalog
						// always comes back as NULL from the query, and the last argument is null
						// for every key.
						PrimaryKeyInfo pk = new PrimaryKeyInfo(reader.GetShort("KeySeq"), reader.GetString("KeyName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), null);
						keys.Add(pk);
					}
				} finally {
					if (reader != null) {
						reader.Close();
					}
				}
			} catch (Exception e) {
				throw new ProviderException("RealDbDataAccess", ExceptionMessages.J(e));
			}
			// Reached only when the query and reading succeed, since the catch above always
			// rethrows.
			n("Success getPrimaryKeyInfos. Count:" + keys.tG(), RealDbDataAccess.api);
			return keys.T(typeof(PrimaryKeyInfo));
		}
		/// <summary>
		/// direction 1 filters on the referencing side: tf, joined through f.foreign_table_id, and
		/// its creator uf. Any other value filters on the referenced side: tp, joined through
		/// f.primary_table_id, and up.
		/// </summary>
		protected internal ForeignKeyInfo[] GetForeignKeyRows(string catalog, string schema, string table, int direction) {
			ItemList2<ForeignKeyInfo> keys = new ItemList2<ForeignKeyInfo>();
			try {
				TextBuffer sql = new TextBuffer();
				QueryParameterCollection parameters = new QueryParameterCollection();
				string schemaColumn = "";
				string tableColumn = "";
				if (direction == 1) {
					schemaColumn = "uf.user_name";
					tableColumn = "tf.table_name";
				} else {
					schemaColumn = "up.user_name";
					tableColumn = "tp.table_name";
				}
				// The fixed query has no WHERE, so the first condition added opens one and the
				// second is joined with AND. Example: direction 1, schema s and table t give "
				// WHERE  uf.user_name = ? AND  tf.table_name = ?" with parameters in that order.
				if (schema != null) {
					if (sql.GetLength() == 0) {
						sql.Append(" WHERE ");
					} else {
						sql.Append(" AND ");
					}
					sql.Append(" ").Append(schemaColumn).Append(" = ?");
					parameters.Add(new QueryParameter("schema", (object)schema));
				}
				if (table != null) {
					if (sql.GetLength() == 0) {
						sql.Append(" WHERE ");
					} else {
						sql.Append(" AND ");
					}
					sql.Append(" ").Append(tableColumn).Append(" = ?");
					parameters.Add(new QueryParameter("table", (object)table));
				}

				// Inserting the SELECT at position 0 puts the filters after the last join, and the
				// trailing newline of the fixed text keeps them separate from it.
				sql.Insert(0, "SELECT (i.sequence + 1) as KeySeq, idx.index_name as ForeignKeyName, idxp.index_name as PrimaryKeyName, NULL as CatalogName, uf.user_name as SchemaName, tf.table_name as TableName, cf.column_name as ColumnName, \nNULL as ReferencedCatalogName, up.user_name as ReferencedSchemaName, tp.table_name as ReferencedTableName,  cp.column_name as ReferencedColumnName\nFROM \nsys.SYSFKEY as f\nright join sys.sysidxcol as i on f.foreign_index_id = i.index_id and f.foreign_table_id = i.table_id \nleft join sys.SYSTAB tf on f.foreign_table_id = tf.table_id \nleft join sys.SYSTAB tp on f.primary_table_id = tp.table_id \nleft join sys.SYSTABCOL cf on i.column_id = cf.column_id and i.table_id = cf.table_id \nleft join sys.SYSTABCOL cp on i.primary_column_id = cp.column_id and f.primary_table_id = cp.table_id \nleft join sys.sysidx idx on i.table_id = idx.table_id and i.index_id = idx.index_id\nleft join sys.sysidx idxp on f.primary_table_id = idxp.table_id and f.primary_index_id = idxp.index_id\nleft join sys.sysuser uf on tf.creator = uf.user_id\nleft join sys.sysuser up on tp.creator = up.user_id\n");
				
				TableReader reader = null;
				try {
					reader = ExecuteSimpleQuery(sql.ToString(), parameters);
					while (reader.Advance()) {
						// Each result row becomes one ForeignKeyInfo. The referenced names are
						// passed before the referencing ones, both key names follow, and every row
						// gets the same 0x7.
						ForeignKeyInfo fk = new ForeignKeyInfo(reader.GetShort("KeySeq"), reader.GetString("ReferencedCatalogName"), reader.GetString("ReferencedSchemaName"), reader.GetString("ReferencedTableName"), reader.GetString("ReferencedColumnName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), reader.GetString("PrimaryKeyName"), reader.GetString("ForeignKeyName"), 0x7, null);
						keys.Add(fk);
					}
				} finally {
					if (reader != null) {
						reader.Close();
					}
				}
			} catch (Exception e) {
				throw new ProviderException("RealDbDataAccess", ExceptionMessages.J(e));
			}
			n("Success getCDataForeignKeyInfos. Count:" + keys.tG(), RealDbDataAccess.api);
			return keys.T(typeof(ForeignKeyInfo));
		}
		
		/// <summary>
		/// Null or empty names return false; otherwise StringUtil.IL compares against the same
		/// string that GetProviderName returns below.
		/// </summary>
		public static bool IsSqlAnywhereName(string name)
		{
			return !StringUtil.IsNullOrEmpty(name) && StringUtil.IL(name, "Sap.Data.SQLAnywhere");
		}
	}
	
	/// <summary>
	/// Fixed dialect description handed out by SqlAnywhereProvider.CreateDialect through its static
	/// SqlAnywhereInfo field.
	/// </summary>
	internal sealed class SqlAnywhereDatabaseInfo : AssemblyLoader
	{
		/// <summary>
		/// One dialect object shared by all instances, including those made by CreateInstance.
		/// </summary>
		private static EvdeFen.Sql.Dialect dialect = new SqlAnywhereDialect();

		/// <summary>
		/// Taken from SqlAnywhereDialect.Y once, when the class is initialised, and shared by every
		/// instance.
		/// </summary>
		public static EvdeFen.Sql.RebuildOptions rebuildOptions = SqlAnywhereDialect.Y;
		
		public override string GetProviderName()
		{
			return "Sap.Data.SQLAnywhere";
		}

		public override EvdeFen.Sql.Dialect GetDialect()
		{
			return dialect;
		}

		public override EvdeFen.Sql.RebuildOptions GetRebuildOptions()
		{
			return rebuildOptions;
		}

		/// <summary>
		/// This override and the following ones through FormatIdentity return fixed null, 0 or
		/// false values, and none of them reads instance state.
		/// </summary>
		public override string GetCatalogPrefix()
		{
			return null;
		}

		public override string GetSchemaPrefix()
		{
			return null;
		}

		public override string GetQuotePrefix()
		{
			return null;
		}
		
		public override string GetQuoteSuffix()
		{
			return null;
		}

		public override string GetParameterMarker()
		{
			return null;
		}

		protected internal override int GetMaxNameLength()
		{
			return 0;
		}

		public override string GetStatementSeparator()
		{
			return null;
		}

		public override string GetNullOrderClause()
		{
			return null;
		}

		public override string GetProcedureKeyword()
		{
			return null;
		}

		public override string GetTypeSuffix(bool flag, int size)
		{
			return null;
		}

		/// <summary>
		/// Neither schemas nor catalogs are reported as supported, consistent with the provider
		/// nulling catalog arguments in its metadata calls.
		/// </summary>
		public override bool SupportsSchemas()
		{
			return false;
		}

		public override bool SupportsCatalogs()
		{
			return false;
		}

		public override bool SupportsIdentity()
		{
			return false;
		}

		public override string FormatIdentity(string seed, string increment)
		{
			return null;
		}
		
		/// <summary>
		/// Returns a fresh object, which still shares the static dialect and rebuildOptions with
		/// every other instance.
		/// </summary>
		protected internal override AssemblyLoader CreateInstance()
		{
			return new SqlAnywhereDatabaseInfo();
		}
	}
}
