/*
 * Adapts the shared DataAccessBase machinery to MySQL. Column metadata is read by querying
 * sys_tablecolumns through the connection and turning each row into a ColumnInfo, optionally
 * tagged with the origin found in SYS_FOREIGNKEYS. MySQL-specific SQL text is composed for
 * upserts, sync-history updates, table copies, update joins and table locks, and each statement is
 * passed to the base execution methods. The table-name limit L is settled in InitializeSettings
 * and reused wherever names go through Id or IU and inside the SqlRewriter visitor, which also
 * turns INDEXOF into INSTR minus one. The sync handler is created on first request and then cached
 * on the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using StatementType = EvdeFen.Sql.StatementType;
using EvdeFen.Sql;
using CData;

using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// An implementation of DataAccess for MySQL.
	/// </summary>
	internal class MySqlDataAccess : DataAccessBase
	{
		/// <summary>
		/// Name reported by GetProductName and quoted in the merge-not-supported error; the public
		/// constructor fixes it to MySQL.
		/// </summary>
		private string productName;
		/// <summary>
		/// Created lazily by GetSyncHandler and kept for the life of this instance, so only the
		/// first call's arguments decide its kind.
		/// </summary>
		private ISyncHandler syncHandler;

		/// <summary>
		/// Passes a null hint, so GetConnectionTarget falls back to resolving the target from the
		/// scheme.
		/// </summary>
		public MySqlDataAccess(IDataConnection commandImp) : this(commandImp, "MySQL", null) { }
		/// <summary>
		/// Lets related dialects reuse this class with their own product name and a fixed
		/// connection target stored in anp.
		/// </summary>
		protected internal MySqlDataAccess(IDataConnection commandImp, String syntaxName, ConnectionTarget syntaxNameHint) : base(commandImp)
		{
			productName = syntaxName;
			anp = syntaxNameHint;
		}

		/// <summary>
		/// Starts from the base capabilities and overrides a set of values for MySQL; the result is
		/// also left in d, so each call rewrites that shared object.
		/// </summary>
		public override ConnectionSettings7 GetCapabilities()
		{
			d = base.GetCapabilities();
			d.t = true;
			d.X = new String[] { "database", "server" };
			d.P = true;
			d.app = true;
			d.apt = true;
			d.aps = ConnectionSettings7.U;
			d.B = false;
			d.R = true;
			return d;
		}

		public override string GetDataAccessName() { return "MySQLDataAccess"; }
		protected internal override String[] GetSupportedFeatures() { return UL(); }
		/// <summary>
		/// Gets a list of all available schemas.
		/// </summary>
		/// <returns>An array of schemas.</returns>
		public override SchemaInfo[] GetSchemas(String schema)
		{
			// Us runs before the request is logged and passed to hI; GetColumns, GetPrimaryKeys
			// and GetForeignKeys start the same way.
			Us();
			Y(StringUtil2.ut("Invoking getSchemas({0})", new String[] { schema }), amf);
			return hI(schema);
		}
		/// <summary>
		/// Gets a list of all available columns.
		/// </summary>
		/// <returns>An array of columns.</returns>
		public override ColumnInfo[] GetColumns(String catalog, String schema, String table, string column)
		{
			Us();
			// When a catalog is given but StringUtil2.Tk holds for schema, the catalog value is
			// moved into schema and catalog is cleared, so later filters treat it as the schema.
			if ((!StringUtil2.Tk(catalog) && StringUtil2.Tk(schema))) { schema = catalog; catalog = null; }
			Y(StringUtil2.ut("Invoking getColumns({0}, {1}, {2})", new String[] { catalog, schema, table }), T);
			try
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				QueryParameterCollection commandParameters = new QueryParameterCollection();

				// Each filter starts with WHERE if nothing was appended yet and with AND
				// otherwise, and its value goes in as a named parameter instead of being spliced
				// into the text.
				if ((schema != null))
				{
					if ((sb.Length == 0))
					{
						sb.Append(" WHERE ");
					}
					else
					{
						sb.Append(" AND ");
					}

					sb.Append(" SchemaName = @schema");
					commandParameters.Add(new QueryParameter("schema", schema));
				}

				if ((table != null))
				{
					// The table name is passed through IU with the length limit L before it is
					// used as the filter value.
					table = IU(table, L);
					if ((sb.Length == 0))
					{
						sb.Append(" WHERE ");
					}
					else
					{
						sb.Append(" AND ");
					}

					sb.Append(" TableName = @table");
					commandParameters.Add(new QueryParameter("table", table));
				}

				// The SELECT prefix is inserted last so the filter order does not matter; with
				// both filters the text becomes SELECT * FROM sys_tablecolumns WHERE  SchemaName =
				// @schema AND  TableName = @table.
				sb.Insert(0, "SELECT * FROM sys_tablecolumns");
				DataReaderWrapper sys_tablecolumnsCursor = null;
				try
				{
					ForeignKeyColumn[] originalTables = null;
					// Foreign-key origins are looked up only when the bit DataAccessBase.h is set
					// in V() and a table name is present, because the lookup is filtered by table.
					if ((V() & DataAccessBase.h) > 0 && !StringUtil2.Tk(table))
					{
						originalTables = GetForeignColumns(catalog, schema, table);
					}

					// The foreign-key query runs and finishes before this cursor is opened, so the
					// two readers are never open together.
					sys_tablecolumnsCursor = H(sb.ToString(), commandParameters);
					return BuildColumnInfos(sys_tablecolumnsCursor, originalTables);
				}
				finally //Ensure the cursor is clean up properly.
				{
					if (sys_tablecolumnsCursor != null)
					{
						// D is called in the finally block so it runs whether BuildColumnInfos
						// returns or throws.
						sys_tablecolumnsCursor.D();
					}
				}
			}
			catch (System.Exception ex)
			{
				// Every failure, including failures from the metadata queries, is rethrown as an
				// MIRORELException.
				throw new MIRORELException("MySQLDataContext", ErrorText.H(ex));
			}
		}
		/// <summary>
		/// Gets a list of all primary keys for a given table.
		/// </summary>
		/// <param name="table">A structure representing a specific table.</param>
		/// <returns>An array of primary keys.</returns>
		public override PrimaryKeyInfo[] GetPrimaryKeys(String catalog, String schema, String table)
		{
			Us();
			// Same catalog-to-schema move as in GetColumns; GetForeignKeys passes its arguments on
			// unchanged.
			if ((!StringUtil2.Tk(catalog) && StringUtil2.Tk(schema))) { schema = catalog; catalog = null; }
			Y(StringUtil2.ut("Invoking getPrimaryKeys({0}, {1}, {2})", new String[] { catalog, schema, table }), amf);
			return P(catalog, schema, table);
		}
		/// <summary>
		/// Gets a list of all foreign keys for a given table.
		/// </summary>
		/// <param name="catalog">The catalog.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="table">The table.</param>
		/// <returns>An array of foreign keys.</returns>
		public override ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String table, int direction)
		{
			Us();
			Y(StringUtil2.ut("Invoking getForeignKeys({0}, {1}, {2}, {3})", new String[] { catalog, schema, table, (direction + "") }), amf);
			return o(catalog, schema, table, direction);
		}
		#region DDL
		public override ColumnChangeResult nQ(IResultSet rows, SqlTable tableHint, CastContext option)
		{
			// The base method receives option.k() rather than option and a table hint already
			// passed through Id with L.
			CastContext option2 = option.k();

			tableHint = Id(tableHint, L);

			return base.nQ(rows, tableHint, option2);
		}

		public override void MergeTable(SqlTable target, SqlTable tableHint, CastContext option)
		{
			// Fails at once when a() is false, before any metadata is read.
			if (!a())
			{
				throw new ProviderException(ErrorFactory2.q("The merge operation is not supported in {0} data base.", new object[] { GetProductName() }));
			}

			// Every part of the hint is passed through hy before the column lookup, and the merge
			// reads the columns of that table only.
			String tableName1 = hy(tableHint.GetName());
			SqlTable tableS1 = SqlTable.CreateBuilder(hy(tableHint.GetCatalog()), hy(tableHint.GetSchema()), tableName1).Build();

			ColumnInfo[] columnS1 = GetColumns(tableS1.GetCatalog(), tableS1.GetSchema(), tableS1.GetName(), null);

			ItemList<string> columnList = new ItemList<string>();
			ItemList<int> keyList3 = new ItemList<int>();
			// Each column name goes into columnList in table order; the index of each column for
			// which ColumnMatcher.H holds with the given option goes into keyList3.
			for (int i3 = 0, size = columnS1.Length; i3 < size; i3++)
			{
				columnList.Add(columnS1[i3].GetColumnName());

				if (ColumnMatcher.H(columnS1[i3], option))
				{
					keyList3.Add(i3);
				}
			}
			// Copies the collected indexes into a plain int array; with no matching column the
			// array is empty.
			int[] keys = new int[keyList3.yC()];
			for (int i4 = 0; i4 < keys.Length; i4++)
			{
				keys[i4] = keyList3.bf(i4);
			}

			// Both names pass through Id with L and then JO before being placed into SQL text.
			string sourceTableName = JO(Id(tableHint, L));
			string targetTableName = JO(Id(target, L));

			// The first argument becomes the INSERT INTO table and the second the SELECT source
			// aliased B.
			String query = BuildUpsertStatement(sourceTableName, targetTableName, columnList, keys);

			// The finished statement is sent as a single SQLQuery through i with no parameters.
			i(new SQLQuery(new SqlParser(query), 1), null, 0);
		}
		/// <summary>
		/// Builds one INSERT … SELECT … ON DUPLICATE KEY UPDATE statement; MySQL decides which rows
		/// collide by the unique and primary keys of the table written into. For columns id and
		/// name it yields the list hQ(id),hQ(name) and the updates
		/// hQ(id)=B.hQ(id),hQ(name)=B.hQ(name).
		/// </summary>
		protected internal virtual String BuildUpsertStatement(String targetTable, String sourceTable, ItemList<string> columnNames, int[] keys)
		{
			System.Text.StringBuilder insertColumns = new System.Text.StringBuilder();
			System.Text.StringBuilder updateColumns = new System.Text.StringBuilder();

			for (int i = 0; i < columnNames.yC(); i++)
			{
				String columnName = columnNames.bf(i);

				// A comma is added to both builders before every column except the first, which
				// keeps the two lists in step.
				if (updateColumns.Length > 0)
				{
					insertColumns.Append(",");
					updateColumns.Append(",");
				}

				insertColumns.Append(hQ(columnName));

				updateColumns.Append(hQ(columnName)).Append("=").Append("B.").Append(hQ(columnName));
			}
			return $"INSERT INTO {targetTable} SELECT {insertColumns} FROM {sourceTable} AS B ON DUPLICATE KEY UPDATE {updateColumns}";
		}

		/// <summary>
		/// Same statement shape as BuildUpsertStatement, but the column list comes from the columns
		/// argument and the order is fixed here: rows are read from target's name aliased B and
		/// written into tableHint's name.
		/// </summary>
		public override void UpsertRows(SqlTable target, SqlTable tableHint, ColumnInfo[] columns, ColumnInfo[] tableColumns, CastContext option)
		{
			String targetTableName = JO(Id(target, L));

			String sourceTableName = JO(Id(tableHint, L));

			System.Text.StringBuilder insertColumns = new System.Text.StringBuilder();
			System.Text.StringBuilder updateColumns = new System.Text.StringBuilder();

			for (int i = 0; i < columns.Length; i++)
			{
				String columnName = columns[i].GetColumnName();

				if (updateColumns.Length > 0)
				{
					insertColumns.Append(",");
					updateColumns.Append(",");
				}

				insertColumns.Append(hQ(columnName));

				updateColumns.Append(hQ(columnName)).Append("=").Append("B.").Append(hQ(columnName));
			}

			// With an empty columns array the SELECT list and the UPDATE list are both empty.
			String query = "INSERT INTO " + sourceTableName + " SELECT " + insertColumns.ToString() + " FROM " + targetTableName + " AS B ON DUPLICATE KEY UPDATE " + updateColumns.ToString();

			i(new SQLQuery(new SqlParser(query), 1), null, 0);
		}
		/// <summary>
		/// Both tables are rebuilt from their parts passed through hy before their names are turned
		/// into SQL text.
		/// </summary>
		public override void SyncTable(SqlTable targetTable, SqlTable sourceTable, CastContext option)
		{
			//Make Sure Tables are Quoted
			SqlTable tableS2 = SqlTable.CreateBuilder(hy(sourceTable.GetCatalog()), hy(sourceTable.GetSchema()), hy(sourceTable.GetName())).Build();
			SqlTable tableT2 = SqlTable.CreateBuilder(hy(targetTable.GetCatalog()), hy(targetTable.GetSchema()), hy(targetTable.GetName())).Build();

			// The key column names come from the option, not from table metadata.
			String[] keys = option.api;

			String sourceTableName = JO(DataAccessBase.Id(tableS2, L));
			String targetTableName = JO(DataAccessBase.Id(tableT2, L));

			String query = "";
			// Only when option.y and option.U both hold is the explicit-column form used;
			// otherwise the names are handed to BuildSyncUpdate and the trailing INSERT depends on
			// option.Y(4) being false.
			if (option.y && option.U)
			{
				query = BuildSyncInsert(tableS2, tableT2, keys);
			}
			else
			{
				query = BuildSyncUpdate(sourceTableName, targetTableName, keys, !option.Y(4));
			}

			// The result can hold an UPDATE and an INSERT separated by a semicolon, and both go
			// through i as one query.
			i(new SQLQuery(new SqlParser(query), 1), null, 0);
		}
		/// <summary>
		/// Ends the current history version of each row that the temp table also holds: matching
		/// active rows get _cdatasync_active set to false and _cdatasync_end set to the temp row's
		/// _cdatasync_start, and with insert true every temp row is then appended.
		/// </summary>
		protected internal String BuildSyncUpdate(String sourceTableName, String tempTableName, String[] keys, bool insert)
		{
			System.Text.StringBuilder commandText = new System.Text.StringBuilder();

			// Table and sync column names are written as given here, without hQ.
			commandText.Append("UPDATE ").Append(sourceTableName).Append(" AS TARGET, ").Append(tempTableName).Append(" AS TEMP SET TARGET._cdatasync_active = false, TARGET._cdatasync_end = TEMP._cdatasync_start WHERE ");

			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					commandText.Append(" AND ");
				}
				// Keys are joined with AND; for keys id and region the condition reads TARGET.id =
				// TEMP.id AND TARGET.region = TEMP.region.
				commandText.Append("TARGET.").Append(keys[i]).Append(" = TEMP.").Append(keys[i]);
			}

			// Restricting to active rows keeps already-closed history rows untouched, and the
			// semicolon ends the UPDATE so an INSERT can follow in the same text.
			commandText.Append(" AND TARGET._cdatasync_active = true;");

			if (insert)
			{
				commandText.Append("INSERT INTO ").Append(sourceTableName).Append(" SELECT * FROM ").Append(tempTableName);
			}
			return commandText.ToString();
		}
		/// <summary>
		/// Like BuildSyncUpdate, but the sync and key column names go through hQ, and the INSERT
		/// names its columns from the source table and copies only temp rows whose
		/// _cdatasync_active is 1.
		/// </summary>
		protected internal String BuildSyncInsert(SqlTable tableS2, SqlTable tableT2, String[] keys)
		{
			// The column list comes from the source table's metadata, so the INSERT writes exactly
			// those columns and a column present only in the temp table is left out.
			ColumnInfo[] columnInfos = GetColumns(tableS2.GetCatalog(), tableS2.GetSchema(), tableS2.GetName(), null);

			String sourceTableName = JO(Id(tableS2, L));
			String tempTableName = JO(Id(tableT2, L));

			System.Text.StringBuilder commandText = new System.Text.StringBuilder();
			commandText.Append("UPDATE " + sourceTableName + " AS TARGET, " + tempTableName + " AS TEMP SET TARGET." + hQ("_cdatasync_active") + " = false, TARGET." + hQ("_cdatasync_end") + " = TEMP." + hQ("_cdatasync_start") + " WHERE ");

			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					commandText.Append(" AND ");
				}
				commandText.Append("TARGET.").Append(hQ(keys[i])).Append(" = TEMP.").Append(hQ(keys[i]));
			}

			commandText.Append(" AND ").Append("TARGET.").Append(hQ("_cdatasync_active")).Append(" = true;");

			// The closing parenthesis is written after the last column name; the SELECT list below
			// uses the same names in the same order.
			commandText.Append("INSERT INTO " + sourceTableName + " (");
			for (int i = 0; i < columnInfos.Length; i++)
			{
				commandText.Append(hQ(columnInfos[i].GetColumnName()));
				if (i != columnInfos.Length - 1)
				{
					commandText.Append(", ");
				}
				else
				{
					commandText.Append(")");
				}
			}

			commandText.Append(" SELECT ");

			for (int i = 0; i < columnInfos.Length; i++)
			{
				commandText.Append(hQ(columnInfos[i].GetColumnName()));
				if (i != columnInfos.Length - 1)
				{
					commandText.Append(", ");
				}
			}

			// The temp table's full name qualifies _cdatasync_active so the filter applies to the
			// copied rows.
			commandText.Append(" FROM " + tempTableName + " WHERE " + tempTableName + "." + hQ("_cdatasync_active") + " = 1;");
			return commandText.ToString();
		}
		/// <summary>
		/// Returns MySQL's TEMPORARY keyword or an empty string, so callers can splice it into
		/// CREATE statements either way.
		/// </summary>
		public override String GetTemporaryKeyword(bool temporary)
		{
			if (!temporary)
			{
				return "";
			}

			return "TEMPORARY";
		}
		/// <summary>
		/// Builds UPDATE t INNER JOIN (selectQuery) DR ON t.k1 = DR.k1 AND … SET t.column = value,
		/// so only rows matched by the subquery are changed; key and column names are written as
		/// given.
		/// </summary>
		public override String BuildUpdateJoin(SqlTable table, String column, String selectQuery, ItemList<string> keys)
		{
			String targetName = JO(table);

			System.Text.StringBuilder query = new System.Text.StringBuilder().Append("UPDATE ").Append(targetName).Append(" INNER JOIN (").Append(selectQuery).Append(") DR ON ");

			for (int i = 0; i < keys.yC(); i++)
			{
				String key = keys.bf(i);

				if (i > 0)
				{
					query.Append(" AND ");
				}

				query.Append(targetName).Append(".").Append(key).Append(" = DR.").Append(key);
			}

			// The value assigned is what ConvertValue yields for true with native type 3, the code
			// that BuildTypeRegistry gives the BIT entry.
			query.Append(" SET ").Append(targetName).Append(".").Append(column).Append(" = ").Append(ConvertValue(true, 3, 0));

			return query.ToString();
		}
		/// <summary>
		/// Create an empty table with the structure of another, optionally dropping an existing one first.
		/// </summary>
		public override SqlTable CreateTableLike(SqlTable from, SqlTable to, bool clear, CastContext option)
		{
			// The target name goes through Id with L and then each part through hy; the rebuilt
			// table is what gets created and returned.
			to = Id(to, L);

			SqlTable to2 = SqlTable.CreateBuilder(hy(to.GetCatalog()), hy(to.GetSchema()), hy(to.GetName())).Build();

			String toName = JO(to2);

			// With clear set, any existing table of that name is dropped first so CREATE TABLE
			// LIKE does not fail on it.
			if (clear)
			{
				i(new SQLQuery(new SqlParser("DROP TABLE IF EXISTS " + toName), 1), null, 0);
			}

			// CREATE TABLE … LIKE copies the structure of the source table, so the new table
			// starts empty.
			i(new SQLQuery(new SqlParser("CREATE TABLE " + toName + " LIKE " + JO(from), null, StatementType.CREATE), 1), new QueryParameterCollection(0), 0);

			// Returns the adjusted name so callers use the table that was really created.
			return to2;
		}
		/// <summary>
		/// Lock the given tables.
		/// \param tables The tables to lock.
		/// \param lockTypes What kind of access to obtain on table. 
		/// </summary>
		public override void LockTables(ItemList<SqlTable> tables, int lockTypes)
		{
			// A null or empty list sends no statement at all.
			if (tables == null || tables.yC() == 0)
			{
				return;
			}

			System.Text.StringBuilder query = null;

			String lockType = null;
			// The READ bit is tested first, so when both bits are set the tables are locked for
			// READ; with neither bit set an exception is thrown before any SQL is built.
			if ((lockTypes & amj) != 0)
			{
				lockType = "READ";
			}
			else if ((lockTypes & amk) != 0)
			{
				lockType = "WRITE";
			}
			else
			{
				throw new MIRORELException("MySQLDataAccess", "The lockType is not supported.");
			}

			// Every table gets the same lock type; with tables a and b and READ the text is LOCK
			// TABLES a READ,b READ, using the quoted full names.
			for (int i = 0; i < tables.yC(); ++i)
			{
				if (query == null)
				{
					query = new System.Text.StringBuilder();
					query.Append("LOCK TABLES ");
				}

				query.Append(IdentifierQuoter.QuoteIdentifierWithDot(tables.bf(i).GetFullName())).Append(" ").Append(lockType);

				if (i != tables.yC() - 1)
				{
					query.Append(",");
				}
			}

			if (query != null)
			{
				// The whole lock list goes out in one LOCK TABLES statement through O with amv.
				O(new SQLQuery(SqlParser.Parse(query.ToString()), 1), null, 0, amv, true);
			}
		}
		/// <summary>
		/// Unlock all locked tables.
		/// </summary>
		public override void UnlockTables()
		{
			String query = "UNLOCK TABLES";
			// UNLOCK TABLES releases every table lock the session holds, so no table list is
			// needed.
			O(new SQLQuery(new SqlParser(query), 1), null, 0, amv, true);
		}
		protected internal override void InitializeSettings(bool forceReload)
		{
			// Reads tablenamemaxsize with 64 as the fallback; a value above 64 or -1 is reset to
			// 64, so 128 becomes 64 and 30 stays 30.
			L = StringUtil2.kW(hh("tablenamemaxsize"), 64);
			if (L > 64 || L == -1)
			{
				L = 64;
			}
			// L is settled before the base initialization runs.
			base.InitializeSettings(forceReload);
		}
		#endregion
		public override String GetProductName() { return productName; }
		/// <summary>
		/// The hint given to the constructor wins; only without one is the target resolved from the
		/// scheme through ConnectionTarget.B.
		/// </summary>
		protected internal override ConnectionTarget GetConnectionTarget(String scheme, String protocol, VariableDictionary<String, String> connectionProperties) { return (anp != null) ? anp : ConnectionTarget.B(scheme); }
		/// <summary>
		/// The first call chooses DeltaSyncHandler when useCustomQueryTable is true and
		/// FullSyncHandler otherwise; later calls return that same handler whatever they pass.
		/// </summary>
		public override ISyncHandler GetSyncHandler(bool useCustomQueryTable, bool supportsAutoGenerateKey, bool NeedLogLastInsertedRowKey)
		{
			if (syncHandler == null)
			{
				if (useCustomQueryTable)
				{
					syncHandler = new DeltaSyncHandler(this, amo, supportsAutoGenerateKey, NeedLogLastInsertedRowKey);
				}
				else
				{
					syncHandler = new FullSyncHandler(this, amo);
				}
			}
			return syncHandler;
		}
		/// <summary>
		/// The rewriter gets the same name limit L that the metadata methods use.
		/// </summary>
		protected internal override ConnectionOptions2 CreateSqlVisitor() { return new SqlRewriter(this, L, false, true); }
		/// <summary>
		/// Server and port are required and raise an error when missing or empty; database, user
		/// and password are added only when non-empty. Each pair is written by
		/// DbConnectionStringBuilder.AppendKeyValuePair and followed by a semicolon, so server db1
		/// and port 3306 alone give Server=db1;Port=3306;.
		/// </summary>
		protected internal override String BuildConnectionString(VariableDictionary<String, String> ConnectionProperties)
		{
			var builder = new StringBuilder();

			string Server = ConnectionProperties.N("server");

			if ((Server == null || Server.Length <= 0))
			{
				throw new MIRORELException("MySQL", "You must provide a server to connect.");
			}
			DbConnectionStringBuilder.AppendKeyValuePair(builder, "Server", Server);
			builder.Append(";");


			string Port = ConnectionProperties.N("port");

			if ((Port == null || Port.Length <= 0))
			{
				throw new MIRORELException("MySQL", "To connect please provide a value for port.");
			}
			DbConnectionStringBuilder.AppendKeyValuePair(builder, "Port", Port);
			builder.Append(";");

			string DatabaseNm = ConnectionProperties.N("database");

			if ((DatabaseNm != null && DatabaseNm.Length > 0))
			{
				DbConnectionStringBuilder.AppendKeyValuePair(builder, "Database", DatabaseNm);
				builder.Append(";");
			}

			string User = ConnectionProperties.N("user");

			if ((User != null && User.Length > 0))
			{
				DbConnectionStringBuilder.AppendKeyValuePair(builder, "User", User);
				builder.Append(";");
			}

			string Password = ConnectionProperties.N("password");

			if ((Password != null && Password.Length > 0))
			{
				DbConnectionStringBuilder.AppendKeyValuePair(builder, "Password", Password);
				builder.Append(";");
			}
			return builder.ToString();
		}
		/// <summary>
		/// The identity column name is placed in backticks as the alias of LAST_INSERT_ID(), which
		/// MySQL reports for the current connection.
		/// </summary>
		protected internal override String GetLastInsertIdQuery(String identityColumn, String catalog, String schema, String table)
		{
			return StringUtil2.ut("SELECT LAST_INSERT_ID() AS `{0}`", new String[] { identityColumn });
		}
		#region MetaData
		public override object ConvertValue(object value, int nativeType, int direction)
		{
			if (value is DateParser)
			{
				DateParser date = (DateParser)value;

				// Only a DateParser value with native type 5, the DATE entry's code, and Ek()
				// equal to 1 becomes a DateTime of kind Utc built from N(); every other value goes
				// to the base conversion.
				if (nativeType == 5 && date.Ek() == 1)
				{
					return new DateTime(date.N(), DateTimeKind.Utc);
				}
			}

			return base.ConvertValue(value, nativeType, direction);
		}
		/// <summary>
		/// Names matching bit and mediumint get the codes 12 and 11, which the registry also gives
		/// BIGINT and INT; all other names are left to the base mapping.
		/// </summary>
		protected internal override int GetNativeTypeCode(string TypeName)
		{
			if (StringUtil2.kC(TypeName, "bit"))
			{
				return 12;
			}
			if (StringUtil2.kC(TypeName, "mediumint"))
			{
				return 11;
			}

			return base.GetNativeTypeCode(TypeName);
		}

		protected internal override Object ReadValue(IDataReader rdr, int ordinal, int expectedType)
		{
			// Type 6, the DATETIME entry's code, is read through a with amp instead of the base
			// reader.
			if (expectedType == 6)
			{
				return a(rdr, ordinal, amp);
			}

			return base.ReadValue(rdr, ordinal, expectedType);
		}
		/// <summary>
		/// Builds the list of MySQL type entries in order. Format strings with {0} or {1}
		/// placeholders are paired with matching parameter names such as length or precision,
		/// scale, while LONGTEXT and LONGBLOB appear more than once with different settings.
		/// </summary>
		protected internal override ItemList2 BuildTypeRegistry()
		{
			var typeSets = new ItemList2();

			{
				var wideIdentityType = new TypeMapping();
				wideIdentityType.a = "VARCHAR";
				wideIdentityType.A = 16;
				wideIdentityType.V = 255;
				wideIdentityType.w = "VARCHAR({0})";
				wideIdentityType.T = "length";
				wideIdentityType.o = "VARCHAR";
				wideIdentityType.apm = false;
				wideIdentityType.G = true;
				wideIdentityType.apn = null;
				wideIdentityType.u = null;
				typeSets.Add(wideIdentityType);
			}

			{
				var wideTextType = new TypeMapping();
				wideTextType.a = "LONGTEXT";
				wideTextType.A = 16;
				wideTextType.V = int.MaxValue;
				wideTextType.w = "LONGTEXT";
				wideTextType.T = null;
				wideTextType.o = "VARCHAR";
				wideTextType.apm = true;
				wideTextType.G = true;
				wideTextType.apn = null;
				wideTextType.u = null;
				typeSets.Add(wideTextType);
			}
			{
				var wideCharType = new TypeMapping();
				wideCharType.a = "CHAR";
				wideCharType.A = 23;
				wideCharType.V = 255;
				wideCharType.w = "CHAR({0})";
				wideCharType.T = "length";
				wideCharType.o = "CHAR";
				wideCharType.apm = false;
				wideCharType.G = true;
				wideCharType.apn = null;
				wideCharType.u = null;
				typeSets.Add(wideCharType);
			}
			{
				// A second LONGTEXT entry; unlike the first it sets n to 16 and carries the code
				// 23 used by CHAR.
				var wideWCharType = new TypeMapping();
				wideWCharType.a = "LONGTEXT";
				wideWCharType.n = 16;
				wideWCharType.A = 23;
				wideWCharType.V = int.MaxValue;
				wideWCharType.w = "LONGTEXT";
				wideWCharType.T = null;
				wideWCharType.o = "CHAR";
				wideWCharType.apm = true;
				wideWCharType.G = true;
				wideWCharType.apn = null;
				wideWCharType.u = null;
				typeSets.Add(wideWCharType);
			}
			{
				var wideBitType = new TypeMapping();
				wideBitType.a = "BIT";
				wideBitType.A = 3;
				wideBitType.V = 5;
				wideBitType.w = "BIT";
				wideBitType.T = null;
				wideBitType.o = "BIT";
				wideBitType.apm = true;
				wideBitType.G = true;
				wideBitType.apn = null;
				wideBitType.u = null;
				typeSets.Add(wideBitType);
			}
			{
				var wideBinaryType = new TypeMapping();
				wideBinaryType.a = "BINARY";
				wideBinaryType.A = 1;
				wideBinaryType.n = 1;
				wideBinaryType.V = 255;
				wideBinaryType.w = "BINARY({0})";
				wideBinaryType.T = "length";
				wideBinaryType.o = "BINARY";
				wideBinaryType.apm = false;
				wideBinaryType.G = true;
				wideBinaryType.apn = null;
				wideBinaryType.u = null;
				typeSets.Add(wideBinaryType);
			}
			{
				var wideBytesType = new TypeMapping();
				wideBytesType.a = "LONGBLOB";
				wideBytesType.A = 1;
				wideBytesType.n = 1;
				wideBytesType.V = int.MaxValue;
				wideBytesType.w = "LONGBLOB";
				wideBytesType.T = null;
				wideBytesType.o = "VARBINARY";
				wideBytesType.apm = false;
				wideBytesType.G = true;
				wideBytesType.apn = null;
				wideBytesType.u = null;
				typeSets.Add(wideBytesType);
			}
			{
				var wideVarBytesType = new TypeMapping();
				wideVarBytesType.a = "LONGBLOB";
				wideVarBytesType.A = 1;
				wideVarBytesType.V = int.MaxValue;
				wideVarBytesType.w = "LONGBLOB";
				wideVarBytesType.T = null;
				wideVarBytesType.o = "VARBINARY";
				wideVarBytesType.apm = true;
				wideVarBytesType.G = true;
				wideVarBytesType.apn = null;
				wideVarBytesType.u = null;
				typeSets.Add(wideVarBytesType);
			}
			{
				var wideBigIntType = new TypeMapping();
				wideBigIntType.a = "BIGINT";
				wideBigIntType.A = 12;
				wideBigIntType.V = 19;
				wideBigIntType.w = "BIGINT";
				wideBigIntType.T = null;
				wideBigIntType.o = "BIGINT";
				wideBigIntType.apm = true;
				wideBigIntType.G = true;
				wideBigIntType.apn = null;
				wideBigIntType.u = null;
				typeSets.Add(wideBigIntType);
			}
			{
				var wideIntType = new TypeMapping();
				wideIntType.a = "INT";
				wideIntType.A = 11;
				wideIntType.V = 10;
				wideIntType.w = "INT";
				wideIntType.T = null;
				wideIntType.o = "INTEGER";
				wideIntType.apm = true;
				wideIntType.G = true;
				wideIntType.apn = null;
				wideIntType.u = null;
				typeSets.Add(wideIntType);
			}
			{
				var wideSmallIntType = new TypeMapping();
				wideSmallIntType.a = "SMALLINT";
				wideSmallIntType.A = 10;
				wideSmallIntType.V = 5;
				wideSmallIntType.w = "SMALLINT";
				wideSmallIntType.T = null;
				wideSmallIntType.o = "SMALLINT";
				wideSmallIntType.apm = true;
				wideSmallIntType.G = true;
				wideSmallIntType.apn = null;
				wideSmallIntType.u = null;
				typeSets.Add(wideSmallIntType);
			}
			{
				var wideFloatType = new TypeMapping();
				wideFloatType.a = "FLOAT";
				wideFloatType.A = 15;
				wideFloatType.V = 24;
				wideFloatType.w = "FLOAT";
				wideFloatType.T = null;
				wideFloatType.o = "FLOAT";
				wideFloatType.apm = true;
				wideFloatType.G = true;
				wideFloatType.apn = null;
				wideFloatType.u = null;
				typeSets.Add(wideFloatType);
			}
			{
				var wideDoubleType = new TypeMapping();
				wideDoubleType.a = "DOUBLE";
				wideDoubleType.A = 8;
				wideDoubleType.V = 53;
				wideDoubleType.w = "DOUBLE";
				wideDoubleType.T = null;
				wideDoubleType.o = "DOUBLE";
				wideDoubleType.apm = true;
				wideDoubleType.G = true;
				wideDoubleType.apn = null;
				wideDoubleType.u = null;
				typeSets.Add(wideDoubleType);
			}
			{
				var wideDecimalType = new TypeMapping();
				wideDecimalType.a = "DECIMAL";
				wideDecimalType.A = 7;
				wideDecimalType.V = 65;
				// DECIMAL is the only entry here with two placeholders and with apn and u set, to
				// 30 and 0.
				wideDecimalType.w = "DECIMAL({0}, {1})";
				wideDecimalType.T = "precision, scale";
				wideDecimalType.o = "DECIMAL";
				wideDecimalType.apm = true;
				wideDecimalType.G = false;
				wideDecimalType.apn = "30";
				wideDecimalType.u = "0";
				typeSets.Add(wideDecimalType);
			}
			{
				var wideDateType = new TypeMapping();
				wideDateType.a = "DATE";
				wideDateType.A = 5;
				wideDateType.V = 3;
				wideDateType.w = "DATE";
				wideDateType.T = null;
				wideDateType.o = "DATE";
				wideDateType.apm = true;
				wideDateType.G = true;
				wideDateType.apn = null;
				wideDateType.u = null;
				typeSets.Add(wideDateType);
			}
			{
				var wideTimeType = new TypeMapping();
				wideTimeType.a = "TIME";
				wideTimeType.A = 17;
				wideTimeType.V = 5;
				wideTimeType.w = "TIME";
				wideTimeType.T = null;
				wideTimeType.o = "TIME";
				wideTimeType.apm = true;
				wideTimeType.G = true;
				wideTimeType.apn = null;
				wideTimeType.u = null;
				typeSets.Add(wideTimeType);
			}
			{
				var wideDateTimeType = new TypeMapping();
				wideDateTimeType.a = "DATETIME";
				wideDateTimeType.A = 6;
				wideDateTimeType.V = 6;
				// DATETIME takes a precision placeholder and also lists DATETIME in C.
				wideDateTimeType.w = "DATETIME({0})";
				wideDateTimeType.T = "precision";
				wideDateTimeType.o = "TIMESTAMP";
				wideDateTimeType.apm = false;
				wideDateTimeType.G = false;
				wideDateTimeType.apn = null;
				wideDateTimeType.u = null;
				wideDateTimeType.C = new String[] { "DATETIME" };
				typeSets.Add(wideDateTimeType);
			}
			{
				var wideBooleanType = new TypeMapping();
				wideBooleanType.a = "TINYINT";
				wideBooleanType.A = 2;
				wideBooleanType.V = 3;
				wideBooleanType.w = "TINYINT";
				wideBooleanType.T = null;
				wideBooleanType.o = "TINYINT";
				wideBooleanType.apm = true;
				wideBooleanType.G = true;
				wideBooleanType.apn = null;
				wideBooleanType.u = null;
				typeSets.Add(wideBooleanType);
			}

			{
				// The unsigned entries take codes 1000 above those of TINYINT, SMALLINT, INT and
				// BIGINT and set n to the signed code.
				var wideUTinyIntType = new TypeMapping();
				wideUTinyIntType.a = "UNSIGNED TINYINT";
				wideUTinyIntType.A = 1002;
				wideUTinyIntType.n = 2;
				wideUTinyIntType.V = 3;
				wideUTinyIntType.w = "UNSIGNED TINYINT";
				wideUTinyIntType.T = null;
				wideUTinyIntType.o = "UNSIGNED TINYINT";
				wideUTinyIntType.apm = true;
				wideUTinyIntType.G = true;
				wideUTinyIntType.apn = null;
				wideUTinyIntType.u = null;
				typeSets.Add(wideUTinyIntType);
			}
			{
				var wideUSmallIntType = new TypeMapping();
				wideUSmallIntType.a = "UNSIGNED SMALLINT";
				wideUSmallIntType.A = 1010;
				wideUSmallIntType.n = 10;
				wideUSmallIntType.V = 5;
				wideUSmallIntType.w = "UNSIGNED SMALLINT";
				wideUSmallIntType.T = null;
				wideUSmallIntType.o = "UNSIGNED SMALLINT";
				wideUSmallIntType.apm = true;
				wideUSmallIntType.G = true;
				wideUSmallIntType.apn = null;
				wideUSmallIntType.u = null;
				typeSets.Add(wideUSmallIntType);
			}
			{
				var wideUIntType = new TypeMapping();
				wideUIntType.a = "UNSIGNED INT";
				wideUIntType.A = 1011;
				wideUIntType.n = 11;
				wideUIntType.V = 10;
				wideUIntType.w = "UNSIGNED INT";
				wideUIntType.T = null;
				wideUIntType.o = "UNSIGNED INTEGER";
				wideUIntType.apm = true;
				wideUIntType.G = true;
				wideUIntType.apn = null;
				wideUIntType.u = null;
				typeSets.Add(wideUIntType);
			}
			{
				var wideUBigIntType = new TypeMapping();
				wideUBigIntType.a = "UNSIGNED BIGINT";
				wideUBigIntType.A = 1012;
				wideUBigIntType.n = 12;
				wideUBigIntType.V = 19;
				wideUBigIntType.w = "UNSIGNED BIGINT";
				wideUBigIntType.T = null;
				wideUBigIntType.o = "UNSIGNED BIGINT";
				wideUBigIntType.apm = true;
				wideUBigIntType.G = true;
				wideUBigIntType.apn = null;
				wideUBigIntType.u = null;
				typeSets.Add(wideUBigIntType);
			}
			{
				// UUID values are stored as VARCHAR(36) under code 9, the code ReadMetaInfos
				// renames to UUID.
				var wideUUIDType = new TypeMapping();
				wideUUIDType.a = "VARCHAR(36)";
				wideUUIDType.A = 9;
				wideUUIDType.V = 36;
				wideUUIDType.w = "VARCHAR(36)";
				wideUUIDType.T = null;
				wideUUIDType.o = "UUID";
				wideUUIDType.apm = false;
				wideUUIDType.G = false;
				wideUUIDType.apn = null;
				wideUUIDType.u = null;
				typeSets.Add(wideUUIDType);
			}
			return typeSets;
		}
		/// <summary>
		/// Build schema information for reading a resultset.
		/// </summary>
		protected internal override ItemList<MetaInfo> ReadMetaInfos(IDataReader rdr, SqlStatement query)
		{
			// Builds one MetaInfo per result column from the ADO.NET schema table, taking row i of
			// the schema table for column i.
			DataTable schemaTable = rdr.GetSchemaTable();
			int numColumns = rdr.FieldCount;
			var schemaInfo = new ItemList<MetaInfo>();

			for (int i = 0; i < numColumns; i++)
			{
				int j = i;
				DataRow schemaRow = schemaTable.Rows[j];

				String catalog = null;
				// Indexing a DataRow by a column it lacks throws, so the catalog read is guarded
				// and stays null when the column is absent.
				try
				{
					catalog = schemaRow["BaseCatalogName"] as string;
				}
				catch (System.Exception) { }
				String schema = schemaRow["BaseSchemaName"] as string;
				String tableName = null;
				String tableAlias = null;

				//reading schema information from generated ResultSet doesn't include tableName in ColumnInfo->BaseTableName at MySQL ODBC UNICODE Driver.
				if (query != null
					&& query.GetColumns() != null
					&& query.GetColumns().Size() == numColumns
				)
				{
					// The table is taken from the parsed query only when its column count equals
					// the reader's, so position i in both refers to the same column.
					SqlTable sqltable = II(query, i);
					if (sqltable != null)
					{
						tableName = sqltable.GetName();
						tableAlias = sqltable.GetAlias();
					}
				}

				// Without a table from the query, BaseTableName is tried, then TableName, and the
				// alias is set equal to whatever name was found.
				if (tableName == null)
				{
					try
					{
						tableName = schemaRow["BaseTableName"] as string;
					}
					catch
					{
						try
						{
							tableName = schemaRow["TableName"] as string;
						}
						catch
						{

						}
					}
					tableAlias = tableName;
				}

				String columnNameAlias = schemaRow["ColumnName"] as string;
				String columnName = columnNameAlias;

				bool isKey = false;

				// Optional schema columns are checked with IndexOf first; missing ones keep the
				// defaults given here.
				if (schemaTable.Columns.IndexOf("IsKey") > -1)
				{
					isKey = M(schemaRow["IsKey"], false);
				}

				//MySQL ODBC SchemaTables appear to contain compacttype.. 
				int nativeType = 16;

				// When DataType is DBNull the code comes from DataTypeName through
				// GetNativeTypeCode, or 16 if that is null too; otherwise the CompactDataType text
				// is parsed with 16 as the fallback.
				if (System.DBNull.Value.Equals(schemaRow["DataType"]))
				{
					if (System.DBNull.Value.Equals(schemaRow["DataTypeName"]))
					{
						nativeType = 16;
					}
					else
					{
						nativeType = GetNativeTypeCode((String)schemaRow["DataTypeName"]);
					}
				}
				else
				{
					nativeType = StringUtil2.kW((String)schemaRow["CompactDataType"], 16);
				}


				// Code 9 is renamed UUID to match the registry entry for VARCHAR(36).
				String datatypeName = TimeConstants.nbR(nativeType);
				if (nativeType == 9)
				{
					datatypeName = "UUID";
				}

				var typeAttributes = new ItemList<string>();
				typeAttributes.Add("SystemDataType");
				typeAttributes.Add(datatypeName);

				typeAttributes.Add("IsUnsigned");
				// The unsigned flag holds only when the reported .NET type is ushort, uint or
				// ulong, and is stored as text through StringUtil2.Tc.
				if (schemaRow["DataType"].Equals(typeof(ushort)) || schemaRow["DataType"].Equals(typeof(uint)) || schemaRow["DataType"].Equals(typeof(ulong)))
				{
					typeAttributes.Add(StringUtil2.Tc(true));
				}
				else
				{
					typeAttributes.Add(StringUtil2.Tc(false));
				}

				// Ordinal falls back to the loop position; size, precision and scale fall back to
				// 0.
				int ordinal = schemaTable.Columns.IndexOf("Ordinal") > -1 ? V(schemaRow["Ordinal"], j) : j;

				int length = schemaTable.Columns.IndexOf("ColumnSize") > -1 ? V(schemaRow["ColumnSize"], 0) : 0;
				int precision = schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? V(schemaRow["NumericPrecision"], 0) : 0;
				int scale = schemaTable.Columns.IndexOf("NumericScale") > -1 ? V(schemaRow["NumericScale"], 0) : 0;

				// Generated, version and computed flags are fixed to false; nullability falls back
				// to the opposite of isKey, so a key column with no IsNullable value counts as not
				// nullable.
				bool isGeneratedColumn = false;
				bool isVersionColumn = false;
				bool isComputed = false;
				//MySQL and AmazonAuroraMySQL drivers set this value to NULL, causing the column to be marked as required during update/upsert/insert.

				bool isNullable = schemaTable.Columns.IndexOf("IsNullable") > -1 ? M(schemaRow["IsNullable"], !isKey) : !isKey;

				bool isReadonly = schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? M(schemaRow["IsReadOnly"], false) : false;

				bool isAutoIncrement = schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? M(schemaRow["IsAutoIncrement"], false) : false;

				schemaInfo.Add(new MetaInfo(ordinal, catalog, schema, tableName, tableAlias,
					columnName, columnNameAlias, nativeType, 0, length, precision, scale,
					isGeneratedColumn, isComputed, isVersionColumn, isNullable, isReadonly, isKey, isAutoIncrement, null, null, typeAttributes));
			}

			return schemaInfo;
		}
		#endregion

		/// <summary>
		/// True only when StringUtil2.Tk does not hold for scheme and StringUtil2.ky matches it
		/// against mysql or System.Data.CData.MySQL.
		/// </summary>
		public static bool IsMySqlProvider(string scheme)
		{
			return !StringUtil2.Tk(scheme) && (StringUtil2.ky(scheme, "mysql") || StringUtil2.ky(scheme, "System.Data.CData.MySQL"));
		}

		#region Schema rows
		/// <summary>
		/// Reads each sys_tablecolumns row into a ColumnInfo and logs it; the array is built in
		/// cursor order, and with no rows it is empty.
		/// </summary>
		private ColumnInfo[] BuildColumnInfos(DataReaderWrapper cursor, ForeignKeyColumn[] originalTables)
		{
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
			RebuildOptions rebuildOptions = RebuildOptions.SQLite;

			while ((cursor.E()))
			{
				string CatalogName = cursor.q("CatalogName");
				String SchemaName = cursor.q("SchemaName");
				String TableName = cursor.q("TableName");
				String ColumnName = cursor.q("ColumnName");
				// Length falls back to 2000 when the row gives none.
				int Length = cursor.D("Length", 2000);
				//Workaround Bug In CData MySQL Driver 22.0.8044
				int dummy = cursor.D("DataType", -99);

				int DataType = cursor.D("DataType", -99);
				// Type code 3, the BIT entry's code, forces the length to 1.
				if (DataType == 3)
				{
					Length = 1;
				}

				String originalFullName = null;
				// The first foreign-key entry whose column name matches through StringUtil2.kC
				// supplies the origin; later matches are ignored because of the break.
				if (originalTables != null)
				{
					foreach (ForeignKeyColumn originalColumn in originalTables)
					{
						if (StringUtil2.kC(originalColumn.q, ColumnName))
						{
							System.Text.StringBuilder origin = new System.Text.StringBuilder();
							// With useSchemas set, the first part of the origin is the referenced
							// schema, otherwise the referenced catalog.
							if (!useSchemas)
							{
								origin.Append(rebuildOptions.QuoteIdentifierWithDot(originalColumn.T));
							}
							else
							{
								origin.Append(rebuildOptions.QuoteIdentifierWithDot(originalColumn.R));
							}

							// The referenced table and column follow, each quoted by
							// RebuildOptions.SQLite, giving three dot-joined parts such as the
							// quoted forms of sales, customers and id.
							origin.Append(".").Append(rebuildOptions.QuoteIdentifierWithDot(originalColumn.u));
							origin.Append(".").Append(rebuildOptions.QuoteIdentifierWithDot(originalColumn.v));
							originalFullName = origin.ToString();
							break;
						}
					}
				}

				var typeAttributes = new ItemList<String>();
				typeAttributes.Add("SystemDataType");
				typeAttributes.Add(cursor.q("DataTypeName"));

				// IsUnsigned comes from DataTypeName tested against UNSIGNED with StringUtil2.En.
				typeAttributes.Add("IsUnsigned");
				typeAttributes.Add(StringUtil2.Tc(StringUtil2.En(cursor.q("DataTypeName"), "UNSIGNED", true)));

				// The IsNullable text is read through StringUtil2.kd with false as the fallback,
				// and the origin name is passed alongside the type attributes.
				ColumnInfo column = new ColumnInfo(
				   cursor.W("Ordinal"),
				   CatalogName,
				   SchemaName,
				   TableName,
				   ColumnName,
				   DataType,
				   0,
				   Length,
				   cursor.W("NumericPrecision"),
				   cursor.W("NumericScale"),
				   cursor.B("IsGeneratedColumn"),
				   true,
				   cursor.B("IsHidden"),
				   StringUtil2.kd(cursor.q("IsNullable"), false),
				   cursor.B("IsReadOnly"),
				   cursor.B("IsKey"),
				   cursor.B("IsAutoIncrement"),
				   cursor.q("Description"),
				   originalFullName,
				   (System.Collections.Generic.IList<string>)typeAttributes
				);
				columns.Add(column);
				Y(StringUtil2.ut("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}",
					 new String[]{
					column.GetCatalogName(), column.GetSchemaName(), column.GetColumnName(), column.GetDataTypeName(),
					column.GetDataType() + "", column.GetColumnSize() + "", column.GetPrecision() + "", column.GetScale() + "", column.GetIsKey() + ""
					 }), T);
			}


			Y("Success buildColumnInfo. Count:" + columns.yC(), amf);

			// The ItemList is turned into a typed ColumnInfo array through l.
			return columns.l(typeof(ColumnInfo));
		}
		#endregion

		#region Foreign Key
		/// <summary>
		/// Reads the SYS_FOREIGNKEYS rows for one table into ForeignKeyColumn entries naming the
		/// local column and the referenced container, table and column.
		/// </summary>
		private ForeignKeyColumn[] GetForeignColumns(String catalog, String schema, String table)
		{
			System.Text.StringBuilder sb = new StringBuilder();
			QueryParameterCollection commandParameters = new QueryParameterCollection();

			// With useSchemas set the filter uses SchemaName, otherwise CatalogName; with schema
			// and table given the text is SELECT * FROM SYS_FOREIGNKEYS WHERE SchemaName = @schema
			// AND TableName = @table.
			if (!useSchemas)
			{
				if (catalog != null)
				{
					sb.Append(" WHERE CatalogName = @catalog");
					commandParameters.Add(new QueryParameter("catalog", catalog));
				}
			}
			else
			{
				if (schema != null)
				{
					sb.Append(" WHERE SchemaName = @schema");
					commandParameters.Add(new QueryParameter("schema", schema));
				}
			}

			if ((table != null))
			{
				if ((sb.Length == 0))
				{
					sb.Append(" WHERE");
				}
				else
				{
					sb.Append(" AND");
				}

				sb.Append(" TableName = @table");
				commandParameters.Add(new QueryParameter("table", table));
			}

			sb.Insert(0, "SELECT * FROM SYS_FOREIGNKEYS");
			DataReaderWrapper fkC = null;
			try
			{
				fkC = H(sb.ToString(), commandParameters);
				ItemList<ForeignKeyColumn> fkInfos = new ItemList<ForeignKeyColumn>();
				while (fkC.E())
				{
					string fk_columnName = fkC.q("ColumnName");
					// Only the referenced schema is kept when useSchemas is set, and only the
					// referenced catalog otherwise, matching the choice made in BuildColumnInfos.
					string fk_catalogName = useSchemas ? null : fkC.q("ReferencedCatalogName");
					string fk_schemaName = useSchemas ? fkC.q("ReferencedSchemaName") : null;
					string fk_tableName = fkC.q("ReferencedTableName");
					string fk_columnName_fk = fkC.q("ReferencedColumnName");

					fkInfos.Add(new ForeignKeyColumn(fk_columnName, fk_catalogName, fk_schemaName, fk_tableName, fk_columnName_fk));
				}

				Y("Success getForeignColumns. Count:" + fkInfos.yC(), amf);

				return fkInfos.l(typeof(ForeignKeyColumn));
			}
			finally //Ensure the cursor is clean up properly.
			{
				if (fkC != null)
				{
					fkC.D();
				}
			}
		}
		#endregion
		/// <summary>
		/// Static, so its value is shared by every instance of this class.
		/// </summary>
		private static bool useSchemas = true;
		#region Private classes
		/// <summary>
		/// Query visitor that passes every table reference through Id with the name limit and
		/// rewrites INDEXOF calls for MySQL.
		/// </summary>
		private sealed class SqlRewriter : ConnectionOptions2
		{
			public SqlRewriter(DataAccessBase custom, int tableNameMaxSize, bool option1, bool option2) : base(custom, option1, option2)
			{
				maxTableNameLength = tableNameMaxSize;
			}

			protected override SqlColumn Visit(SqlColumn column)
			{
				// Only general columns tied to a table are rebuilt, and only when Id returns a
				// different table object; wildcard, aliased and plain columns keep their own
				// shape.
				if (column is SqlGeneralColumn && column.GetTable() != null)
				{
					SqlTable table = DataAccessBase.Id(column.GetTable(), maxTableNameLength);
					if (table != column.GetTable())
					{
						if (column is SqlWildcardColumn)
						{
							column = new SqlWildcardColumn(table);
						}
						else if (column.HasAlias())
						{
							column = new SqlGeneralColumn(table, column.GetColumnName(), column.GetAlias(), column.GetValueExpr());
						}
						else
						{
							column = new SqlGeneralColumn(table, column.GetColumnName(), column.GetValueExpr());
						}
					}
				}
				else if (column is SqlFormulaColumn)
				{
					SqlFormulaColumn formulaColumn = (SqlFormulaColumn)column;

					// INDEXOF becomes INSTR minus 1: a match at the first character gives INSTR 1
					// and so 0, and no match gives INSTR 0 and so -1. The result is returned as a
					// column without going through base.Visit.
					if (StringUtil2.kC(formulaColumn.GetColumnName(), "INDEXOF"))
					{
						SqlFormulaColumn instrFunction = new SqlFormulaColumn("INSTR",
							formulaColumn.GetAlias(), formulaColumn.GetParameters(),
							formulaColumn.HasAlias(), formulaColumn.GetOverClause());

						//IndexOf Starting Index is 0 based, INSTR is 1 based
						return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, instrFunction,
								new SqlValueExpression(SqlValueType.NUMBER, "1")));
					}
				}

				return base.Visit(column);
			}

			/// <summary>
			/// Both branches hand on to base.Visit, with the shortened table when Id changed it.
			/// </summary>
			protected override SqlTable Visit(SqlTable table)
			{
				SqlTable shortenedTable = DataAccessBase.Id(table, maxTableNameLength);
				if (shortenedTable != table)
				{
					return base.Visit(shortenedTable);
				}


				return base.Visit(table);
			}

			protected override SqlExpression Visit(SqlExpression expr)
			{
				if (expr is SqlFormulaColumn)
				{
					SqlFormulaColumn formulaColumn = (SqlFormulaColumn)expr;

					// The same INDEXOF rewrite for formulas in expression positions, returned as
					// an operation expression rather than a column.
					if (StringUtil2.kC(formulaColumn.GetColumnName(), "INDEXOF"))
					{
						SqlFormulaColumn instrFunction = new SqlFormulaColumn("INSTR",
							formulaColumn.GetAlias(), formulaColumn.GetParameters(),
							formulaColumn.HasAlias(), formulaColumn.GetOverClause());

						//IndexOf Starting Index is 0 based, INSTR is 1 based
						return new SqlOperationExpression(SqlOperationType.MINUS, instrFunction,
							new SqlValueExpression(SqlValueType.NUMBER, "1"));
					}
				}

				return base.Visit(expr);
			}

			/// <summary>
			/// Set from the constructor to the limit passed in; the initializer of -1 is
			/// overwritten.
			/// </summary>
			private int maxTableNameLength = -1;
		}
		#endregion
	}
}
