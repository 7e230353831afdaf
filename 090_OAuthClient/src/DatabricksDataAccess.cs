/*
 * Adapts the shared data access base for Databricks: it sets extra flags on the session and on the
 * connection settings, rewrites CREATE TABLE and ALTER TABLE ... ADD statements before they are
 * sent, and builds the text for staging tables, UPDATE ... WHERE EXISTS and the MERGE and INSERT
 * statements used for key-based merges. ExecuteMerge is the main path. It rebuilds the backup and
 * server table references, then runs one or two statements from BuildMergeStatement or
 * BuildSyncStatement in a fixed order. In that order, active rows are closed before new rows are
 * inserted. ConfigureSession and GetConnectionSettings both write the inherited field d, so
 * whichever runs last decides which object d holds.
 */
using MelmeTro;
using System;

using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Provides access to the Databricks provider.
	/// </summary>
	internal class DatabricksDataAccess : DataAccessBase4
	{	
		/// <inheritdoc/>
		public DatabricksDataAccess(IDataConnection connection) : base(connection) { }
		
		/// <inheritdoc/>
		protected internal override void ConfigureSession(bool p)
        {
			// The flag is set only after the base call, so any value the base call puts in place
			// cannot replace it.
			base.ConfigureSession(p);
			d.apq = true;
		}

		/// <inheritdoc/>
		public override ConnectionSettings7 GetConnectionSettings()
        {
            // The base result is stored in d as well as returned, so later code that reads d sees
            // the same object with the flag already set.
            d = base.GetConnectionSettings();
            d.apt = true;

			return d;
        }
        
        /// <inheritdoc/>
        public override string RewriteStatement(SqlStatement statement)
        {
			// Only CREATE TABLE statements and ALTER TABLE statements that add a column are
			// rewritten here. Every other statement, and an ADD COLUMN text without " ADD ", falls
			// through to the base rewrite at the end.
			if (statement is SqlCreateTableStatement)
			{
				SqlCreateTableStatement cts = (SqlCreateTableStatement)statement;
				// drop TEMP from create table
				string type = cts.GetTableType();
            	// When the type is TEMP or TEMPORARY, it is cleared to an empty string so the
            	// table is built without that keyword.
            	if (StringUtil2.kC(type, "TEMP") || StringUtil2.kC(type, "TEMPORARY")) {
					cts.SetTableType("");
            	}
            	
				// The parser is built from the statement and handed to amr only when amr is set.
				// The builder below still builds from the statement object itself.
				SqlParser parser = new SqlParser(statement);
				if (amr != null)
				{
					amr.Modify(parser);
				}
				
				// The dialect receives the statement's table so that the table's full name goes
				// into the text of the primary key constraint name. With null BuildOptions,
				// RebuildDialect falls back to a clone of the SQLite options.
				RebuildDialect dialect = new RebuildDialect(BuildOptions);
				dialect.SetTable(statement.GetTable());
				
				// The built text is returned directly, so this branch never reaches the base
				// rewrite.
				SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
				builder.SetBuildOptions(BuildOptions);
				return builder.Build(statement);
			} 
			else if (statement is SqlAlterTableStatement)
            {
				SqlAlterTableStatement sa = (SqlAlterTableStatement)statement;
				// The search runs on an upper-case copy so that a lower-case "add" also matches,
				// while both pieces are cut from the original text so identifiers keep their case.
				// For "ALTER TABLE t ADD c INT" the first match is at index 13, so ind + 5 = 18 is
				// the position just after "ADD ", where the text is split. A match at index 0 is
				// not accepted.
				if (sa.GetAlterTableAction().GetAlterOption() == AlterOption.AddColumn)
                {
					string aws = sa.ToString();
					string aw = aws.ToUpper();
					if (aw.IndexOf(" ADD ") > 0)
					{
						int ind = aw.IndexOf(" ADD ");
						return StringHelper.S(aws, 0, ind + 5) + "COLUMN (" + StringHelper.S(aws, ind + 5) + ")";
                    }
                }
            }
			
			return base.RewriteStatement(statement);
		}
        
        /// <inheritdoc/>
        public override SqlTable CreateTempTable(SqlTable table, string fileBase, ItemList<string> keys)
        {
            // The staging table gets the fixed prefix plus the result of B over the source's
            // catalog, schema and name, and sits in the same catalog and schema as the source.
            string quotedName = "t_temp_delete_" + B(table.GetCatalog(), table.GetSchema(), table.GetName());
			SqlTable tmpTable = SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), quotedName).Build();

			mI(tmpTable, true);
			
			X(tmpTable, fileBase, null, false);
			
			return tmpTable;
        }
        
        /// <inheritdoc/>
        public override string BuildUpdateWhereExists(SqlTable table, string active, string serverTable, ItemList<string> keys)
        {
			// a collects the key list for the subquery's select list, and b collects the equality
			// conditions between D and S. Separators are added only before the second and later
			// keys. With keys id then region, a becomes "id, region" and b becomes "D.id = S.id
			// AND D.region = S.region". With no keys, both stay empty.
			TextBuilder2 a = new TextBuilder2();
			TextBuilder2 b = new TextBuilder2();
			
            for (int i = 0; i < keys.yC(); i++)
            {
				string k = keys.bf(i);
                if (i > 0)
                {
                    a.nwd(", ");
                    b.nwd(" AND ");
                }
                
                a.nwd(k);
                b.nwd("D.").nwd(k).nwd(" = S.").nwd(k);
            }
            
            // Each destination row D that has a row in serverTable with all keys equal gets its
            // active column set to the text produced by nL.
            return new TextBuilder2()
                .nwd("UPDATE ")
                .nwd(JO(table))
                .nwd(" AS D SET ")
                .nwd(active)
                .nwd(" = ")
                .nwd(nL(true, 3, 0))
                .nwd(" WHERE EXISTS (SELECT ")
                .nwd(a.ToString())
                .nwd(" FROM ")
                .nwd(serverTable)
                .nwd(" AS S WHERE ")
                .nwd(b)
                .nwd(")")
                .ToString();
        }

        /// <summary>
        /// True only when Tk is false for the string and ky is true for it with either the short
        /// name or the full provider name. Because Tk is checked first, ky is never called when Tk
        /// is true.
        /// </summary>
        public static bool IsDatabricksProvider(string connectionString)
		{
			return !StringUtil2.Tk(connectionString) &&
				(StringUtil2.ky(connectionString, "databricks") || StringUtil2.ky(connectionString, "System.Data.CData.Databricks"));
		}
        
        /// <inheritdoc/>
        public override void ExecuteMerge(SqlTable server, SqlTable backup, CastContext settings)
        {
			// Catalog, schema and name of both tables pass through hy, and only these rebuilt
			// references, not the originals, go to the statement builders.
			string backupTable = hy(backup.GetName());
			SqlTable tmpTable = SqlTable.CreateBuilder(hy(backup.GetCatalog()), hy(backup.GetSchema()), backupTable).Build();
			
			string serverTable = hy(server.GetName());
			SqlTable serverTmpTable = SqlTable.CreateBuilder(hy(server.GetCatalog()), hy(server.GetSchema()), serverTable).Build();
			
			string[] keys = settings.api;
			string query = "";
			// When both y and U hold, the sync pair runs and the method returns. The MERGE runs
			// first so that it closes only rows that were already present. The INSERT afterwards
			// adds the newest server rows, and the MERGE never touches them.
			if (settings.y && settings.U)
            {
				query = BuildSyncStatement(tmpTable, serverTmpTable, keys, false);
				i(new SQLQuery(new SqlParser(query), 1), null, 0);
				query = BuildSyncStatement(tmpTable, serverTmpTable, keys, true);
				i(new SQLQuery(new SqlParser(query), 1), null, 0);
				return;
			}
			
			// When Y(4) holds, only the MERGE runs. Matching active rows are closed and no rows
			// are inserted.
			if (settings.Y(4)) {
				query = BuildMergeStatement(tmpTable, serverTmpTable, keys, false);
				i(new SQLQuery(new SqlParser(query), 1), null, 0);
				return;
			}
			
			// Default path: the MERGE closes matching rows, then the INSERT copies every server
			// row with SELECT *. That INSERT has no column list, so the values go in by position
			// and the two tables' column orders must line up.
			query = BuildMergeStatement(tmpTable, serverTmpTable, keys, false);
			i(new SQLQuery(new SqlParser(query), 1), null, 0);
			query = BuildMergeStatement(tmpTable, serverTmpTable, keys, true);
			i(new SQLQuery(new SqlParser(query), 1), null, 0);
		}
		
        public override string GetDataAccessName()
        {
            return "CDATADatabricksDataAccess";
        }
        
		/// <inheritdoc/>
		protected internal override ItemList2 GetTypeMappings()
        {
			// A new list is built on every call, and entries are appended in a fixed order.
			ItemList2 ba = new ItemList2();
			
			TypeMapping type = new TypeMapping();
			type.a = "VARCHAR";
			type.A = 16;
			type.V = 2147483647;
			type.w = "VARCHAR";
			type.T = "length";
			type.o = "VARCHAR";
			type.apm = false;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);
			
			type = new TypeMapping();
			// STRING is the only entry that sets n. Its w and o are CHAR while a is STRING.
			type.a = "STRING";
			type.n = 16;
			type.A = 23;
			type.V = 2147483647;
			type.w = "CHAR";
			type.T = "length";
			type.o = "CHAR";
			type.apm = false;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);

			type = new TypeMapping();
			type.a = "BIT";
			type.A = 3;
			type.V = 1;
			type.w = "BIT";
			type.T = null;
			type.o = "BIT";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);

			type = new TypeMapping();
			type.a = "BINARY";
			type.A = 1;
			type.V = 2147483647;
			type.w = "BINARY";
			type.T = null;
			type.o = "BINARY";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);

			// This second BINARY entry matches the first except that o is VARBINARY.
			type = new TypeMapping();
			type.a = "BINARY";
			type.A = 1;
			type.V = 2147483647;
			type.w = "BINARY";
			type.T = null;
			type.o = "VARBINARY";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);

			type = new TypeMapping();
			type.a = "BIGINT";
			type.A = 12;
			type.V = 19;
			type.w = "BIGINT";
			type.T = null;
			type.o = "BIGINT";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);
			
			type = new TypeMapping();
			type.a = "INTEGER";
			type.A = 11;
			type.V = 10;
			type.w = "INTEGER";
			type.T = null;
			type.o = "INTEGER";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);
			
			type = new TypeMapping();
			type.a = "SMALLINT";
			type.A = 10;
			type.V = 5;
			type.w = "SMALLINT";
			type.T = null;
			type.o = "SMALLINT";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);
			
			type = new TypeMapping();
			type.a = "FLOAT";
			type.A = 15;
			type.V = 24;
			type.w = "FLOAT";
			type.T = null;
			type.o = "FLOAT";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);

			type = new TypeMapping();
			type.a = "DOUBLE";
			type.A = 8;
			type.V = 53;
			type.w = "DOUBLE";
			type.T = null;
			type.o = "DOUBLE";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);
			
			// DECIMAL is the only entry whose w holds placeholders; {0} and {1} line up with the
			// two names in T. It is also the only entry with non-null apn and u, and its apn of
			// "38" equals its V.
			type = new TypeMapping();
			type.a = "DECIMAL";
			type.A = 7;
			type.V = 38;
			type.w = "DECIMAL({0},{1})";
			type.T = "precision, scale";
			type.o = "DECIMAL";
			type.apm = true;
			type.G = false;
			type.apn = "38";
			type.u = "0";
			ba.Add(type);
			
			type = new TypeMapping();
			type.a = "DATE";
			type.A = 5;
			type.V = 3;
			type.w = "DATE";
			type.T = null;
			type.o = "DATE";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);
			
			type = new TypeMapping();
			type.a = "TIME";
			type.A = 17;
			type.V = 5;
			type.w = "TIME";
			type.T = null;
			type.o = "TIME";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);
			
			type = new TypeMapping();
			type.a = "TIMESTAMP";
			type.A = 6;
			type.V = 8;
			type.w = "TIMESTAMP";
			type.T = null;
			type.o = "TIMESTAMP";
			type.apm = true;
			type.G = true;
			type.apn = null;
			type.u = null;
			ba.Add(type);

			// Together with DECIMAL, UUID is one of the only two entries with G false. It shares
			// apm false with VARCHAR and STRING.
			type = new TypeMapping();
			type.a = "UUID";
			type.A = 9;
			type.V = 16;
			type.w = "UUID";
			type.T = null;
			type.o = "UUID";
			type.apm = false;
			type.G = false;
			type.apn = null;
			type.u = null;
			ba.Add(type);
			
			return ba;
		}
        
        /// <inheritdoc/>
        public override ReplicationResult ApplyKeyMetadata(IResultSet p, SqlTable table, CastContext se)
        {
			// Flags are changed on the object returned by se.k(), and that object, not se, is
			// passed to the base.
			CastContext settings = se.k();

			// Clearing uses &= ~bit, so the other bits of w are kept. For example, with w = 49 and
			// both branches taken, w goes 49 → 17 → 1, and each cleared bit writes a log line.
			if (settings.Y(1)) {
				if (settings.x(32)) {
					settings.w &= ~32;
					a(DataAccessBase.T, LogCategory.SqlCache.WithLabel(UA()), "The column data type alteration is disabled.");
				}
				if (settings.x(16)) {
					settings.w &= ~16;
					a(DataAccessBase.T, LogCategory.SqlCache.WithLabel(UA()), "The column size alteration is disabled.");
				}
			}
			
			// Counts key columns in the result metadata. Null metadata counts as zero keys.
			int ke = 0;
			ColumnInfo[] mdl = p.GetMetadata();
			if (mdl != null)
			{
				foreach (ColumnInfo mdl1 in mdl)
				{
					if (mdl1.GetIsKey()) ke++;
				}
			}

			// apg changes only from 0 to 1, and only when at least one key column exists. A
			// nonzero apg is left as it is.
			if (ke > 0 && settings.apg == 0)
			{
				settings.apg = 1;
			}
			
			return base.ApplyKeyMetadata(p, table, settings);
        }

		/// <summary>
		/// With insert true, the method returns an INSERT ... SELECT * that copies every server
		/// row. Otherwise it returns a MERGE. For each tmp row whose keys all equal a server row's
		/// keys and whose active flag is true, the MERGE sets active to False and copies the server
		/// row's start value into the end column. The key conditions are joined with AND in key
		/// order, and the active test comes last inside the ON clause.
		/// </summary>
		protected internal string BuildMergeStatement(SqlTable tmpTable, SqlTable serverTable, string[] keys, bool insert)
        {
			string tmpTableName = JO(DataAccessBase.Id(tmpTable, L));
			string serverTableName = JO(DataAccessBase.Id(serverTable, L));

			if (insert)
            {
                return "INSERT INTO " + tmpTableName  + " SELECT * FROM " + serverTableName;
            }

			TextBuilder2 sql = new TextBuilder2();
			sql.nwd("MERGE INTO ")
				.nwd(tmpTableName)
				.nwd(" AS A USING ")
				.nwd(serverTableName)
				.nwd(" AS B ON (");
            for (int i = 0; i < keys.Length; i++)
            {
                if (i != 0)
                {
                    sql.nwd(" AND ");
                }
                sql.nwd("A.").nwd(hQ(keys[i]))
					.nwd(" = ")
					.nwd("B.").nwd(hQ(keys[i]));
            }
            sql.nwd(" AND A.")
				.nwd(hQ("_cdatasync_active"))
				.nwd(" = true) WHEN MATCHED THEN UPDATE SET A.")
				.nwd(hQ("_cdatasync_active"))
				.nwd(" = False, A.")
				.nwd(hQ("_cdatasync_end"))
				.nwd(" = B.")
				.nwd(hQ("_cdatasync_start"))
				.nwd(";");
				
			return sql.ToString();
		}

        /// <summary>
        /// Works like BuildMergeStatement but uses only the newest server row per key. Subquery B
        /// groups server rows by the keys and takes the maximum start value as T, and only server
        /// rows whose start equals T are used. The column list is read from tmpTable and names both
        /// the target columns and the columns selected from the server table.
        /// </summary>
        protected internal string BuildSyncStatement(SqlTable tmpTable, SqlTable serverTable, string[] keys, bool insert)
		{
			ColumnInfo[] serverTableColumns = GetColumns(tmpTable.GetCatalog(), tmpTable.GetSchema(), tmpTable.GetName(), null);
			
			string temporaryTableName = JO(DataAccessBase.Id(tmpTable, L));
			string serverTableName = JO(DataAccessBase.Id(serverTable, L));
			TextBuilder2 strBuilder = new TextBuilder2();
			// Insert branch: it lists every column explicitly, then selects the same columns from
			// the server rows that are newest for their key and still active. If two rows share
			// the maximum start value for a key, both are inserted.
			if (insert)
			{
				strBuilder.nwd("INSERT INTO " + temporaryTableName + " (");
				for (int i = 0; i < serverTableColumns.Length; i++)
				{
					strBuilder.nwd(hQ(serverTableColumns[i].GetColumnName()));
					if (i != serverTableColumns.Length - 1)
					{
						strBuilder.nwd(", ");
					}
					else
					{
						strBuilder.nwd(")");
					}
				}
				strBuilder.nwd(" SELECT ");
				for (int i = 0; i < serverTableColumns.Length; i++)
				{
					strBuilder.nwd("`A`.");
					strBuilder.nwd(hQ(serverTableColumns[i].GetColumnName()));
					if (i != serverTableColumns.Length - 1)
					{
						strBuilder.nwd(", ");
					}
				}
				strBuilder.nwd(" FROM " + serverTableName + " AS `A` ");
				strBuilder.nwd("INNER JOIN (SELECT ");
				// Each key is followed by ", " so that the max aggregate comes directly after the
				// last key.
				foreach (var b in keys)
				{
					strBuilder.nwd(hQ(b)).nwd(", ");
				}
				strBuilder.nwd("max(" + hQ("_cdatasync_start") + ") AS `T` FROM " + serverTableName + " GROUP BY ");
				for (int j = 0;j < keys.Length;j++)
				{
					if (j != 0)
					{
						strBuilder.nwd(", ");
					}
					strBuilder.nwd(hQ(keys[j]));
				}
				strBuilder.nwd(") AS `B` ");
				strBuilder.nwd("ON ");
				for (int k = 0;k < keys.Length;k++)
				{
					if (k != 0)
					{
						strBuilder.nwd(" AND ");
					}
					strBuilder.nwd("`A`.").nwd(hQ(keys[k])).nwd(" = ").nwd("`B`.").nwd(hQ(keys[k]));
				}
				strBuilder.nwd(" WHERE `A`.").nwd(hQ("_cdatasync_start")).nwd(" = `B`.`T` AND `A`.").nwd(hQ("_cdatasync_active")).nwd(" = 1;");
				return strBuilder.ToString();
			}
			
			// MERGE branch: the source C is built from the same newest-row-per-key subquery, and
			// matched active tmp rows are closed with their end taken from the start column.
			strBuilder.nwd("MERGE INTO ").nwd(temporaryTableName).nwd(" AS A USING (SELECT ");
            for (int i = 0; i < serverTableColumns.Length; i++)
            {
                strBuilder.nwd("`A`.");
                strBuilder.nwd(hQ(serverTableColumns[i].GetColumnName()));
                if (i != serverTableColumns.Length - 1)
                {
                    strBuilder.nwd(", ");
                }
            }
			strBuilder.nwd(" FROM ")
				.nwd(serverTableName)
				.nwd(" AS `A` INNER JOIN (SELECT ");
			foreach (string key in keys)
			{
				strBuilder.nwd(hQ(key)).nwd(", ");
			}
			strBuilder.nwd(" MAX(`_cdatasync_start`) AS `T` FROM ");
			strBuilder.nwd(serverTableName).nwd(" GROUP BY ");
			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					strBuilder.nwd(", ");
				}
				strBuilder.nwd(hQ(keys[i]));
			}
			strBuilder.nwd(") AS `B` ON ");
			for (int i = 0; i < keys.Length; i++)
			{
				if (i != 0)
				{
					strBuilder.nwd(" AND ");
				}
				strBuilder.nwd("`A`.").nwd(hQ(keys[i])).nwd("").nwd(hQ(keys[i]));
			}
			strBuilder.nwd(" WHERE `A`.`_cdatasync_start` = `B`.`T`)");
			strBuilder.nwd(" AS `C` ON (");
			foreach (string key in keys)
			{
				strBuilder.nwd("`A`.").nwd(hQ(key)).nwd("").nwd(hQ(key)).nwd(" AND ");
			}
			strBuilder.nwd("`A`.").nwd(hQ("_cdatasync_active")).nwd(" = true) WHEN MATCHED THEN UPDATE SET `A`.")
				.nwd(hQ("_cdatasync_active")).nwd(" = False, `A`.").nwd(hQ("_cdatasync_end")).nwd("")
				.nwd(hQ("_cdatasync_start")).nwd(";");
			return strBuilder.ToString();
		}
	}
}
