/*
 * Adapts the shared data-access base to an Azure Synapse destination. It adjusts table options and
 * key handling, builds MERGE statements that copy a source or temp table into the target, creates
 * and drops temp tables, and reads the default catalog and schema from the connection's system
 * tables. PrepareResultSet and MergeTempTable share state through tableOpts.apg. When the incoming
 * result set has more than one key column, apg becomes 1, and a MergeTempTable call given the same
 * options then reads its column list from the source table instead of the target. ExecuteMerge
 * refuses more than 1020 columns and splits the MERGE in two above 510.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
using System.Data;
using System.Data.Common;
using StatementType = EvdeFen.Sql.StatementType;

namespace OAuthClient
{
	/// <summary>
	/// Destination connection to Azure Synapse Analytics.
	/// </summary>
	internal class SynapseProvider : DataAccessBase4
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="dest">Connection</param>
		public SynapseProvider(EvdeFen.Sql.IDataConnection dest) : base(dest) 
		{
			// no-op
		}

		/// <summary>
		/// Return the table creating options.
		/// </summary>
		/// <returns>Options</returns>
		public override ConnectionSettings7 GetProviderOptions()
		{
			// Starts from the base options and changes only S and app, so every other setting
			// keeps its base value.
			ConnectionSettings7 cop = base.GetProviderOptions();

			cop.S = false;
			cop.app = true;
			return cop; 
		}

		/// <summary>
		/// Return the data adapter QualifiedName.
		/// </summary>
		/// <returns>Data adapter QualifiedName</returns>
		public override string GetDataAccessName()
		{
			return "CDATASynapseDataAccess";
		}

		/// <summary>
		/// Initialize the column sync info.
		/// </summary>
		/// <param name="rsltSet">Result set</param>
		/// <param name="newTableName">Qualified synchronization target table name</param>
		/// <param name="tableOpts">Table creating options</param>
		/// <returns>Column sync info or null</returns>
		public override ColumnChangeResult PrepareResultSet(IResultSet rsltSet, SqlTable newTableName, CastContext tableOpts)
		{
			// Counts the key columns in the result-set metadata; null metadata leaves the count at
			// zero, so apg is left alone.
			int pksCount = 0;
			ColumnInfo[] cols = rsltSet.GetMetadata();
			if (cols != null)
			{
				foreach (ColumnInfo ci in cols)
				{
					if (ci.GetIsKey())
					{
						pksCount++;
					}
				}
			}

			// apg moves from 0 to 1 only when there are two or more key columns; a non-zero apg is
			// kept as it is. Example: keys id and region give pksCount 2, so apg 0 becomes 1,
			// while a single key id leaves apg at 0.
			if (pksCount > 1 && tableOpts.apg == 0)
			{
				tableOpts.apg = 1;
			}

			// The possibly changed tableOpts goes on to the base preparation.
			return base.PrepareResultSet(rsltSet, newTableName, tableOpts);
		}

		/// <summary>
		/// Return the data provider name.
		/// </summary>
		/// <returns>Data provider name</returns>
		public override string GetProviderName()
		{
			return "CDATASynapse";
		}

		protected internal override ConnectionOptions2 CreateKeyFilter()
		{
			// PrimaryKeyVisitor resets its flag for each statement it modifies and then clears
			// IsKey on every key column after the first, so each statement it handles keeps at
			// most one key column.
			return new PrimaryKeyVisitor(this, true, true);
		}

		public override void MergeTempTable(EvdeFen.Sql.SqlTable oldTableName, EvdeFen.Sql.SqlTable newTableName, CastContext tableOpts)
		{
			// The target name is rebuilt part by part through hy, and that rebuilt name is used
			// both for the column lookup and for the merge.
			EvdeFen.Sql.SqlTable cnginstr = EvdeFen.Sql.SqlTable.CreateBuilder(hy(newTableName.GetCatalog()), hy(newTableName.GetSchema()), hy(newTableName.GetName())).Build(); 
			ColumnInfo[] srcCols = null;
			// With apg 1, the column list and its key flags come from the source table; otherwise
			// they come from the rebuilt target table.
			if (tableOpts.apg == 1)
			{
				srcCols = GetColumns(oldTableName.GetCatalog(), oldTableName.GetSchema(), oldTableName.GetName(), null);
			}
			else
			{
				srcCols = GetColumns(cnginstr.GetCatalog(), cnginstr.GetSchema(), cnginstr.GetName(), null);
			}
			// Key columns are packed into a scratch array as long as the full list and then copied
			// into an array of exact size. With no key columns, pks is empty. Example: five
			// columns with keys at positions 0 and 3 give pkSize 2, and pks holds just those two.
			ColumnInfo[] pkCols = new ColumnInfo[srcCols.Length];
			int pkSize = 0;
			foreach (ColumnInfo ci in srcCols)
			{
				if (ci.GetIsKey())
				{
					pkCols[pkSize++] = ci;
				}
			}
			ColumnInfo[] pks = new ColumnInfo[pkSize];
			Array.Copy(pkCols, 0, pks, 0, pkSize);
			ExecuteMerge(oldTableName, cnginstr, srcCols, pks, tableOpts);
		}

		/// <summary>
		/// Merge the source table or temp table to sync table.
		/// </summary>
		/// <param name="srcTableName">Source table name / temp table name </param>
		/// <param name="newTableName">Qualified synchronization target table name</param>
		/// <param name="allCols">All the columns</param>
		/// <param name="pkCols">Columns for the primary key</param>
		/// <param name="tableOpts">Table creating options</param>
		public override void ExecuteMerge(EvdeFen.Sql.SqlTable srcTableName, EvdeFen.Sql.SqlTable newTableName, EvdeFen.Sql.ColumnInfo[] allCols, EvdeFen.Sql.ColumnInfo[] pkCols, CastContext tableOpts)
		{
			// Anything over 1020 columns is rejected before any SQL is built; exactly 1020 still
			// goes ahead.
			if (allCols.Length > 1020)
			{
				throw ErrorFactory2.a(this.GetProviderName(),"Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					srcTableName.GetFullName(),
					JO(newTableName),
					ErrorFactory2.q("Azure Synapse does not support merging with column counts over 1020.", System.Array.Empty<object>())
				});
			}

			// S and D are the fixed aliases for source and target in every MERGE built below.
			string srcTable = JO(srcTableName);
			string srcAlias = "S";
			string tgtTable = JO(newTableName);
			string tgtAlias = "D";
			TextBuilder2 condWhere = new TextBuilder2();
			TextBuilder2 updtSetStrBdr = new TextBuilder2();
			TextBuilder2 insertStr = new TextBuilder2();
			TextBuilder2 valueStrOut = new TextBuilder2();
			// One pass fills four fragments. Every column goes into the insert list and the value
			// list. Columns for which ColumnMatcher.M against pkCols does not return -1 go into
			// the ON condition, and all other columns go into the SET list.
			foreach (ColumnInfo ci in allCols)
			{
				string srcColName = ci.GetColumnName();
				// The single name from hQ is written after both S and D, so source and target are
				// matched by identical column names.
				string tgtColName = hQ(srcColName);
				// Separators are added only when t() is above zero; every fragment below uses the
				// same check.
				if (insertStr.t() > 0)
				{
					insertStr.nwd(",");
				}
				insertStr.nwd(tgtColName);

				if (ColumnMatcher.M(pkCols, srcColName, true) != -1)
				{
					if (condWhere.t() > 0)
					{
						condWhere.nwd(" AND ");
					}
					// For key id this adds D.id=S.id; a second key, region, makes it D.id=S.id AND
					// D.region=S.region.
					condWhere.nwd(tgtAlias).nwd(".").nwd(tgtColName).nwd("=").nwd(srcAlias).nwd(".").nwd(tgtColName);
				}
				else
				{
					if (updtSetStrBdr.t() > 0)
					{
						updtSetStrBdr.nwd(",");
					}
					updtSetStrBdr.nwd(tgtAlias).nwd(".").nwd(tgtColName).nwd("=").nwd(srcAlias).nwd(".").nwd(tgtColName);
				}

				if (valueStrOut.t() > 0)
				{
					valueStrOut.nwd(",");
				}
				valueStrOut.nwd(srcAlias).nwd(".").nwd(tgtColName);
			}

			// Above 510 columns the work is split into two statements that share the same ON
			// condition. The first is an update-only MERGE, skipped when no column is a non-key.
			// The second is an insert-only MERGE. Example: 600 columns with one key give 599 SET
			// assignments in the first statement and 600 insert columns and values in the second.
			if (allCols.Length > 510)
			{
				if (updtSetStrBdr.t() > 0)
				{
					TextBuilder2 updtStrBde = new TextBuilder2();
					updtStrBde
						.nwd("MERGE INTO ").nwd(tgtTable)
						.nwd(" AS ").nwd(tgtAlias)
						.nwd(" USING ")
						.nwd(" ").nwd(srcTable)
						.nwd(" AS ").nwd(srcAlias)
						.nwd(" ON (").nwd(condWhere).nwd(")")
						.nwd(" WHEN MATCHED THEN")
						.nwd(" UPDATE SET ").nwd(updtSetStrBdr);

					SQLQuery squInstr = new SQLQuery(SqlParser.Parse(updtStrBde.ToString()), 1);
					i(squInstr, null, 0);
				}

				// Target rows that match the ON condition are skipped by this statement, so it
				// inserts only source rows that have no matching key.
				TextBuilder2 insertSqlBdr = new TextBuilder2();
				insertSqlBdr
					.nwd("MERGE INTO ").nwd(tgtTable)
					.nwd(" AS ").nwd(tgtAlias)
					.nwd(" USING ")
					.nwd(" ").nwd(srcTable)
					.nwd(" AS ").nwd(srcAlias)
					.nwd(" ON (").nwd(condWhere).nwd(")")
					.nwd(" WHEN NOT MATCHED THEN")
					.nwd(" INSERT (").nwd(insertStr).nwd(")")
					.nwd(" VALUES (").nwd(valueStrOut).nwd(");");

				SQLQuery squInstr2 = new SQLQuery(SqlParser.Parse(insertSqlBdr.ToString()), 1);
				i(squInstr2, null, 0);
			}
			else
			{
				// At 510 columns or fewer, one MERGE both updates and inserts. The WHEN MATCHED
				// clause is left out when every column is a key. Example: id as key and name as
				// the other column give ON (D.id=S.id) WHEN MATCHED THEN UPDATE SET D.name=S.name
				// WHEN NOT MATCHED THEN INSERT (id,name) VALUES (S.id,S.name);
				TextBuilder2 querySqlBdr = new TextBuilder2();
				querySqlBdr
					.nwd("MERGE INTO ").nwd(tgtTable)
					.nwd(" AS ").nwd(tgtAlias)
					.nwd(" USING ")
					.nwd(" ").nwd(srcTable)
					.nwd(" AS ").nwd(srcAlias)
					.nwd(" ON (").nwd(condWhere).nwd(")")
					.nwd(updtSetStrBdr.t() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updtSetStrBdr : "")
					.nwd(" WHEN NOT MATCHED THEN")
					.nwd(" INSERT (").nwd(insertStr).nwd(")")
					.nwd(" VALUES (").nwd(valueStrOut).nwd(");");

				SQLQuery squInstr = new SQLQuery(SqlParser.Parse(querySqlBdr.ToString()), 1);
				i(squInstr, null, 0);
			}
		}

		/// <summary>
		///	Create a local table from a query.
		/// </summary>
		/// <param name="localTable">Local Table</param>
		/// <param name="strQuery">Query</param>
		/// <param name="tempPath">Temp directory for CSV files</param>
		/// <param name="canSplit">Whether to split into multiple CSV files</param>
		public override void CreateTempTableFromQuery(EvdeFen.Sql.SqlTable localTable, string strQuery, string tempPath, bool canSplit)
		{
			// The query is wrapped as a derived table and copied with SELECT INTO, so the new
			// table takes its columns from the query result. Example: table T and query SELECT a
			// FROM x give SELECT * INTO T FROM (SELECT a FROM x) AS sub.
			string localTableStr = JO(localTable);

			string strQuery2 = "SELECT * INTO " + localTableStr + " FROM (" + strQuery + ") AS sub";
			SqlParser psr2 = new SqlParser(strQuery2, (EvdeFen.Sql.SqlStatement)null, StatementType.UNKNOWN);
			try
			{
				i(new SQLQuery(psr2, 1), null, 0);
			}
			catch (Exception ex)
			{
				// Any failure is rethrown as a MIRORELException tagged [CDC Destination] that
				// names the table and keeps the original exception as its inner exception.
				throw new MIRORELException("[CDC Destination]", "Failed to create the temp table, table: '" + localTableStr + "', error: " + StringUtil2.wZ(ex), ex);
			}
		}

		/// <summary>
		/// Drop the table if it exists.
		/// </summary>
		/// <param name="tmpTableName">Local Table</param>
		/// <param name="isTable">false</param>
		public override void DropTempTable(SqlTable tmpTableName, bool isTable)
		{
			// The table counts as present only when GetColumns returns at least one column. Any
			// exception from the lookup is swallowed and leaves isTableFound false, so no DROP is
			// attempted.
			ColumnInfo[] colInfos;
			bool isTableFound = false;
			try
			{
				colInfos = this.GetColumns(tmpTableName.GetCatalog(), tmpTableName.GetSchema(), tmpTableName.GetName(), null);
				if (colInfos != null && colInfos.Length != 0)
				{
					isTableFound = true;
				}
			}
			catch (Exception) { }

			if (isTableFound)
			{
				// The DROP text is produced by SqlBuilder from a SqlDropStatement built with a
				// null Dialect.
				SqlDropStatement sqlDropStatement = new SqlDropStatement((Dialect)null);
				sqlDropStatement.SetTable(tmpTableName);
				SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
				sqlBuilder.SetStatement(sqlDropStatement);
				SQLQuery sqlQuery = new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 1);
				i(sqlQuery, null, 0);
			}
		}

		/// <summary>
		/// No op for Synapse.
		/// </summary>
		/// <param name="needSchemaInCheckColumn">Whether need to add scheme to the check column</param>
		/// <returns>Empty string</returns>
		public override string GetIdentifierSuffix(bool needSchemaInCheckColumn)
		{
			// Returns an empty string whatever the flag is.
			return "";
		}

		/// <summary>
		/// Get the database names from the sys_options and sys_connection_properties.
		/// </summary>
		/// <returns>Database names</returns>
		protected internal override string[] GetCatalogAndSchemaNames()
		{
			// Reads in two passes over the connection from j(). The first pass reads sys_options
			// to learn which property names hold the catalog and the schema. The second pass looks
			// those names up in sys_connection_properties. The names start as catalog and schema
			// and stay that way when no sys_options row matches.
			System.Data.Common.DbConnection conn = j();
			string userCatalog = "catalog";
			string userSchema = "schema";
			string infoQuery = "select * from sys_options";
			System.Data.Common.DbCommand cmd = null;
			System.Data.Common.DbDataReader rdr = null;
			try
			{
				// Get the default catalog and the default schema from the sys_options.
				cmd = conn.CreateCommand();
				cmd.CommandText = infoQuery;
				rdr = cmd.ExecuteReader();
				while (rdr.Read())
				{
					// Names are compared through StringUtil2.kC. A CatalogProperty or
					// SchemaProperty row replaces the name to look for with StringUtil2.kq applied
					// to its Value and the current name.
					if (StringUtil2.kC(rdr["Name"].ToString(), "CatalogProperty"))
					{
						userCatalog = StringUtil2.kq(rdr["Value"].ToString(), userCatalog);
					}

					if (StringUtil2.kC(rdr["Name"].ToString(), "SchemaProperty"))
					{
						userSchema = StringUtil2.kq(rdr["Value"].ToString(), userSchema);
					}
				}
			}
			catch (Exception ex)
			{
				// The message is passed to Y, and the exception is rethrown unchanged, so callers
				// still see the original failure.
				Y("Failed to get the sys_options info, error message: " + StringUtil2.wZ(ex), 3);
				throw;
			}
			finally
			{
				// The reader and command are closed in finally even after a failure. An error
				// while closing is only passed to Y and does not replace the original exception or
				// the result.
				try
				{
					if (rdr != null)
					{
						rdr.Close();
					}

					if (cmd != null)
					{
						cmd.Dispose();
					}
				}
				catch (Exception ex2)
				{
					Y("Failed to close the result set after getting the sys_options info, error message: " + StringUtil2.wZ(ex2), 3);
				}
			}

			// Get the catalog and the schema from the sys_connection_properties.
			infoQuery = "select * from sys_connection_properties";
			try
			{
				cmd = conn.CreateCommand();
				cmd.CommandText = infoQuery;
				rdr = cmd.ExecuteReader();
				// When no row matches, the catalog stays null and the schema stays dbo. Because of
				// the else-if, a row whose name matches the catalog property is never also checked
				// against the schema property.
				string catalogToUse = null;
				string schemaToUse = "dbo";
				while (rdr.Read())
				{
					if (StringUtil2.kC(rdr["Name"].ToString(), userCatalog))
					{
						catalogToUse = StringUtil2.kq(rdr["Value"].ToString(), null);
					}
					else if (StringUtil2.kC(rdr["Name"].ToString(), userSchema))
					{
						schemaToUse = StringUtil2.kq(rdr["Value"].ToString(), null);
					}
				}

				// The catalog comes first and the schema second.
				string[] defaultNames = new string[] { catalogToUse, schemaToUse };
				return defaultNames;
			}
			catch (Exception ex)
			{
				Y("Failed to get the sys_connection_properties info, error message: " + StringUtil2.wZ(ex), 3);
				throw;
			}
			finally
			{
				try
				{
					if (rdr != null)
					{
						rdr.Close();
					}

					if (cmd != null)
					{
						cmd.Dispose();
					}
				}
				catch (Exception ex2)
				{
					Y("Failed to close the result set after getting the sys_connection_properties info, error message: " + StringUtil2.wZ(ex2), 3);
				}
			}
		}

		/// <summary>
		/// Return whether the connection is for Azure Synapse.
		/// </summary>
		/// <param name="prov">Data provider</param>
		/// <returns>Whether Azure Synapse</returns>
		public static bool IsSynapseConnectionString(string prov)
		{
			// False when Tk holds for prov; otherwise true when ky matches either the short token
			// synapse or the full provider name.
			return !StringUtil2.Tk(prov) && (StringUtil2.ky(prov, "synapse") || StringUtil2.ky(prov, "System.Data.CData.AzureSynapse"));
		}
	}
}
