/*
 * Adapts the shared data-access base to a Teradata destination. It creates temp tables as GLOBAL
 * TEMPORARY copies of a target's columns, merges a temp or source table into the target with one
 * MERGE, turns statements into SQL text through the XZm dialect, lists the Teradata type mappings,
 * and supplies a nested worker that alters columns. CreateTempTable returns a rebuilt temp name.
 * MergeTempTable reads the column list from its source argument and passes it to MergeTables,
 * which builds and runs the MERGE. Failures in these steps are rewrapped by ErrorFactory2 with the
 * table names.
 */
using System;
using System.Data;
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;

namespace OAuthClient
{
	/// <summary>
	/// Destination connection for Teradata.
	/// </summary>
	internal class TeradataProvider : DataAccessBase4
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="dest">Connection</param>
		public TeradataProvider(EvdeFen.Sql.IDataConnection dest) : base(dest) 
		{
			// no-op
		}

		/// <summary>
		/// Return the table creating options.
		/// </summary>
		/// <returns>Options</returns>
		public override ConnectionSettings7 GetProviderOptions()
		{
			// Only app is changed, so every other option keeps its base value.
			ConnectionSettings7 cop = base.GetProviderOptions();
			cop.app = true;
			return cop;
		}

		protected internal override ConnectionOptions2 CreateKeyFilter()
		{
			// Returns a plain ConnectionOptions2 built with false and true, not a
			// PrimaryKeyVisitor.
			return new ConnectionOptions2(this, false, true);
		}

		/// <summary>
		/// Create a temp table based on the destination table.
		/// </summary>
		/// <param name="origTableName">Original destination table</param>
		/// <param name="newTableName">Temp table name</param>
		/// <param name="dropExisting">Whether to drop the temp table before creating it</param>
		/// <param name="tableOpts">Table creating options</param>
		/// <returns>Temp table name</returns>
		public override EvdeFen.Sql.SqlTable CreateTempTable(EvdeFen.Sql.SqlTable origTableName, EvdeFen.Sql.SqlTable newTableName, bool dropExisting, CastContext tableOpts)
		{
			// Get the table name.
			string tb = hy(newTableName.GetName());
			// Qualified table name.
			EvdeFen.Sql.SqlTable fq = EvdeFen.Sql.SqlTable.CreateBuilder(this.hy(newTableName.GetCatalog()), this.hy(newTableName.GetSchema()), tb).Build();

			// Drop the temp table before creating it.
			if (dropExisting)
			{
				// The statement comes from the DROP TABLE {0} ALL template with the full rebuilt
				// name, through StringUtil2.ui.
				string fullName = fq.GetFullName();
				string sql = StringUtil2.ui("DROP TABLE {0} ALL", fullName);
				SqlParser psr = new SqlParser(sql, (SqlStatement)null, StatementType.UNKNOWN);
				try
				{
					i(new SQLQuery(psr, 1), null, 0);
				}
				catch (Exception ex)
				{
					// A failed drop is only reported through N with the exception text, and
					// creation still runs afterwards.
					N(DataAccessBase.T, "Unable to drop the temp table[{0}], error: {1}", new object[] { fullName, StringUtil2.wZ(ex) });
				}
			}

			// Create the temp table based on the original synchronization target table.
			try
			{
				// Missing names are thrown inside the try, so they reach the same catch and come
				// out as the provider's formatted error.
				if (origTableName == null || StringUtil2.Tk(origTableName.GetName()) || fq == null || StringUtil2.Tk(fq.GetName()))
				{
					throw new Exception("Lack of the original table name or temp table name.");
				}

				// Columns are read from the original table, and a null or empty list stops
				// creation before ColumnMatcher.d is called.
				ColumnInfo[] infoOfCols = this.GetColumns(origTableName.GetCatalog(), origTableName.GetSchema(), origTableName.GetName(), null);
				if (infoOfCols == null || infoOfCols.Length < 1)
				{
					throw new Exception("Lack of the column information.");
				}

				// ColumnMatcher.d receives the temp name, those columns, the GLOBAL TEMPORARY and
				// PRESERVE keywords and tableOpts.
				ColumnMatcher.d(this, fq, infoOfCols, "GLOBAL TEMPORARY", "PRESERVE", tableOpts);
			}
			catch (Exception e)
			{
				// Every failure in the block, including the two checks above, is rewrapped with
				// the temp table's full name, or with an empty name when fq is null.
				throw ErrorFactory2.a(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].",
					new object[] {
						fq == null ? "" : fq.GetFullName(),
						StringUtil2.wZ(e)
					});
			}

			// Returns the rebuilt name, whose parts have passed through hy, rather than
			// newTableName itself.
			return fq;
		}

		/// <summary>
		/// Merge the source table or temp table to sync table.
		/// </summary>
		/// <param name="srcTableName">Source table name / temp table name </param>
		/// <param name="tgtTableName">Qualified synchronization target table name</param>
		/// <param name="tableOpts">Table creating options</param>
		public override void MergeTempTable(EvdeFen.Sql.SqlTable srcTableName, EvdeFen.Sql.SqlTable tgtTableName, CastContext tableOpts)
		{
			// A missing name on either side stops the merge at once, and both tables are reported
			// as UNKNOWN.
			if (srcTableName == null || StringUtil2.Tk(srcTableName.GetName()) || tgtTableName == null || StringUtil2.Tk(tgtTableName.GetName()))
			{
				throw ErrorFactory2.a(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					"UNKNOWN",
					"UNKNOWN",
					"Both the source table name and the temp table name are required."
				});
			}

			// Get the source table columns.
			ColumnInfo[] origDestColInfo = null;
			Exception getDestException = null;
			// The target name is rebuilt part by part through hy and is used both for the merge
			// and for error messages.
			string destTableStr = this.hy(tgtTableName.GetName());
			EvdeFen.Sql.SqlTable destTm = EvdeFen.Sql.SqlTable.CreateBuilder(this.hy(tgtTableName.GetCatalog()), this.hy(tgtTableName.GetSchema()), destTableStr).Build();
			try
			{
				// The column list is read from srcTableName, the temp or source table.
				origDestColInfo = GetColumns(srcTableName.GetCatalog(), srcTableName.GetSchema(), srcTableName.GetName(), null);
			}
			catch (Exception e)
			{
				// A lookup error is held instead of rethrown, so the finally block can report it
				// in the merge message format.
				getDestException = e;
			}
			finally
			{
				// The finally block throws whenever no columns were read, whether the cause was an
				// exception or an empty result. It uses the held exception's text when there is
				// one and the fixed fallback text otherwise.
				if (origDestColInfo == null || origDestColInfo.Length == 0)
				{
					string obtainSchemaErr = "Failed to retrieve the source table schema";
					throw ErrorFactory2.a(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", 
						new object[] 
						{ 
							srcTableName.GetFullName(), 
							JO(destTm),
							getDestException != null ? StringUtil2.wZ(getDestException) : obtainSchemaErr 
						});
				}
			}

			// Merge the data.
			try
			{
				// Updating.
				MergeTables(this, srcTableName, origDestColInfo, destTm, tableOpts);
			}
			catch (Exception ex)
			{
				// Any MergeTables failure is rewrapped with both table names.
				throw ErrorFactory2.a(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					srcTableName.GetFullName(),
					JO(destTm),
					StringUtil2.wZ(ex)
				});
			}
		}
		/// <summary>
		/// Return the data adapter QualifiedName.
		/// </summary>
		/// <returns>Data adapter QualifiedName</returns>
		public override string GetDataAccessName()
		{
			return "CDataTeradataDataAccess";
		}

		/// <summary>
		/// Get the query SQL.
		/// </summary>
		/// <param name="stmt">SQL statement</param>
		/// <returns>SQL string</returns>
		public override string ConvertStatementToSql(EvdeFen.Sql.SqlStatement stmt)
		{
			// When g() returns another DataAccessBase, SQL generation is handed to it entirely,
			// and amr is not applied here.
			DataAccessBase suppSql = g();
			if (suppSql != null)
			{
				return suppSql.ConvertStatementToSql(stmt);
			}

			// Otherwise the statement is wrapped in a SqlParser so amr, when set, can modify it
			// before the XZm dialect turns it into text.
			EvdeFen.Sql.SqlParser sq = new EvdeFen.Sql.SqlParser(stmt);
			if (amr != null)
			{
				amr.Modify(sq);
			}

			Dialect dialect = new XZm();
			return EvdeFen.Sql.SqlBuilder.CreateBuilder(dialect).Build(sq.GetStatement());
		}

		/// <summary>
		/// Return whether the connection is for Teradata.
		/// </summary>
		/// <param name="prov">Data provider</param>
		/// <returns>Whether Teradata</returns>
		public static bool IsTeradataConnectionString(string prov)
		{
			// Only the full provider name matches here; unlike the other checks, there is no short
			// token.
			return !StringUtil2.Tk(prov) && StringUtil2.ky(prov, "System.Data.CData.Teradata");
		}

		/// <summary>
		/// Return the connection target for Teradata.
		/// </summary>
		/// <param name="url">Url</param>
		/// <param name="localTable">Underlying local table</param>
		/// <param name="jobKey">Job key</param>
		/// <returns>Connection target</returns>
		protected internal override ConnectionTarget CreateProviderName(string url, string localTable, VariableDictionary<string, string> jobKey)
		{
			// The target is built from the fixed provider name; url, localTable and jobKey are not
			// read.
			return ConnectionTarget.B("System.Data.CData.Teradata");
		}

		/// <summary>
		/// Return a change columns worker.
		/// </summary>
		/// <returns>Change columns worker</returns>
		protected internal override SqlDialect CreateColumnTypeChanger()
		{
			// The worker receives this connection and the logger from amo.GetLogger().
			return new TeradataColumnTypeChanger(this, amo.GetLogger());
		}

		/// <summary>
		/// Return supported data types.
		/// </summary>
		/// <returns>Column definitions</returns>
		protected internal override ItemList2 GetTypeMappings()
		{
			// Builds a new list of sixteen TypeMapping entries on each call, each set field by
			// field. VARCHAR appears twice: first with A 16 and V 32000, and last with A 9 and V
			// 16. The VARCHAR and CHAR entries list uuid in C, and FLOAT lists float, double and
			// real.
			ItemList2 types = new ItemList2();
			TypeMapping varcharType = new TypeMapping();
			varcharType.a = "VARCHAR";
			varcharType.A = 16;
			varcharType.V = 32000;
			varcharType.w = "VARCHAR";
			varcharType.T = "length";
			varcharType.o = "VARCHAR";
			varcharType.apm = false;
			varcharType.G = true;
			varcharType.apn = null;
			varcharType.u = null;
			varcharType.C = new string[]
			{
				"uuid"
			};
			types.Add(varcharType);
			TypeMapping varcharClobType = new TypeMapping();
			// Both CLOB entries use the CLOB({0}) template with V at int.MaxValue, and o ties each
			// one to VARCHAR or CHAR.
			varcharClobType.a = "CLOB";
			varcharClobType.A = 16;
			varcharClobType.V = int.MaxValue;
			varcharClobType.w = "CLOB({0})";
			varcharClobType.T = "length";
			varcharClobType.o = "VARCHAR";
			varcharClobType.apm = false;
			varcharClobType.G = true;
			varcharClobType.apn = null;
			varcharClobType.u = null;
			types.Add(varcharClobType);
			TypeMapping charType = new TypeMapping();
			charType.a = "CHAR";
			charType.A = 23;
			charType.V = 32000;
			charType.w = "CHAR";
			charType.T = "length";
			charType.o = "CHAR";
			charType.apm = false;
			charType.G = true;
			charType.apn = null;
			charType.u = null;
			charType.C = new string[]
			{
				"uuid"
			};
			types.Add(charType);
			TypeMapping charClobType = new TypeMapping();
			charClobType.a = "CLOB";
			// charClobType is the only entry that sets n.
			charClobType.n = 16;
			charClobType.A = 23;
			charClobType.V = int.MaxValue;
			charClobType.w = "CLOB({0})";
			charClobType.T = "length";
			charClobType.o = "CHAR";
			charClobType.apm = false;
			charClobType.G = true;
			charClobType.apn = null;
			charClobType.u = null;
			types.Add(charClobType);
			TypeMapping byteIntType = new TypeMapping();
			byteIntType.a = "BYTEINT";
			byteIntType.A = 3;
			byteIntType.V = 1;
			byteIntType.w = "BYTEINT";
			byteIntType.T = null;
			byteIntType.o = "BYTEINT";
			byteIntType.apm = true;
			byteIntType.G = true;
			byteIntType.apn = null;
			byteIntType.u = null;
			types.Add(byteIntType);
			TypeMapping byteType = new TypeMapping();
			byteType.a = "BYTE";
			byteType.A = 1;
			byteType.V = 64000;
			byteType.w = "BYTE({0})";
			byteType.T = "length";
			byteType.o = "BINARY";
			byteType.apm = false;
			byteType.G = true;
			byteType.apn = null;
			byteType.u = null;
			types.Add(byteType);
			TypeMapping varByteType = new TypeMapping();
			varByteType.a = "VARBYTE";
			varByteType.A = 1;
			varByteType.V = 64000;
			varByteType.w = "VARBYTE({0})";
			varByteType.T = "length";
			varByteType.o = "VARBINARY";
			varByteType.apm = false;
			varByteType.G = true;
			varByteType.apn = null;
			varByteType.u = null;
			types.Add(varByteType);
			TypeMapping bigIntType = new TypeMapping();
			bigIntType.a = "BIGINT";
			bigIntType.A = 12;
			bigIntType.V = 19;
			bigIntType.w = "BIGINT";
			bigIntType.T = null;
			bigIntType.o = "BIGINT";
			bigIntType.apm = true;
			bigIntType.G = true;
			bigIntType.apn = null;
			bigIntType.u = null;
			types.Add(bigIntType);
			TypeMapping integerType = new TypeMapping();
			integerType.a = "INTEGER";
			integerType.A = 11;
			integerType.V = 0;
			integerType.w = "INTEGER";
			integerType.T = null;
			integerType.o = "INTEGER";
			integerType.apm = true;
			integerType.G = true;
			integerType.apn = null;
			integerType.u = null;
			types.Add(integerType);
			TypeMapping smallIntType = new TypeMapping();
			smallIntType.a = "SMALLINT";
			smallIntType.A = 10;
			smallIntType.V = 5;
			smallIntType.w = "SMALLINT";
			smallIntType.T = null;
			smallIntType.o = "SMALLINT";
			smallIntType.apm = true;
			smallIntType.G = true;
			smallIntType.apn = null;
			smallIntType.u = null;
			types.Add(smallIntType);
			TypeMapping floatType = new TypeMapping();
			floatType.a = "FLOAT";
			floatType.A = 15;
			floatType.V = 24;
			floatType.w = "FLOAT";
			floatType.T = null;
			floatType.o = "FLOAT";
			floatType.apm = true;
			floatType.G = true;
			floatType.apn = null;
			floatType.u = null;
			floatType.C = new string[]
			{
				"float",
				"double",
				"real"
			};
			types.Add(floatType);
			TypeMapping decimalType = new TypeMapping();
			decimalType.a = "DECIMAL";
			decimalType.A = 7;
			decimalType.V = 38;
			// DECIMAL is the only template with two placeholders, matched by the two parts named
			// in T. It is also the only entry with G false and with apn and u set, to 38 and 0.
			decimalType.w = "DECIMAL({0},{1})";
			decimalType.T = "precision, scale";
			decimalType.o = "DECIMAL";
			decimalType.apm = true;
			decimalType.G = false;
			decimalType.apn = "38";
			decimalType.u = "0";
			types.Add(decimalType);
			TypeMapping dateType = new TypeMapping();
			dateType.a = "DATE";
			dateType.A = 5;
			dateType.V = 3;
			dateType.w = "DATE";
			dateType.T = null;
			dateType.o = "DATE";
			dateType.apm = true;
			dateType.G = true;
			dateType.apn = null;
			dateType.u = null;
			types.Add(dateType);
			TypeMapping timeType = new TypeMapping();
			timeType.a = "TIME";
			timeType.A = 17;
			timeType.V = 5;
			timeType.w = "TIME";
			timeType.T = null;
			timeType.o = "TIME";
			timeType.apm = true;
			timeType.G = true;
			timeType.apn = null;
			timeType.u = null;
			types.Add(timeType);
			TypeMapping timestampType = new TypeMapping();
			timestampType.a = "TIMESTAMP";
			timestampType.A = 6;
			timestampType.V = 8;
			timestampType.w = "TIMESTAMP";
			timestampType.T = null;
			timestampType.o = "TIMESTAMP";
			timestampType.apm = true;
			timestampType.G = true;
			timestampType.apn = null;
			timestampType.u = null;
			types.Add(timestampType);
			TypeMapping shortVarcharType = new TypeMapping();
			shortVarcharType.a = "VARCHAR";
			shortVarcharType.A = 9;
			shortVarcharType.V = 16;
			shortVarcharType.w = "VARCHAR";
			shortVarcharType.T = "length";
			shortVarcharType.o = "VARCHAR";
			shortVarcharType.apm = false;
			shortVarcharType.G = true;
			shortVarcharType.apn = null;
			shortVarcharType.u = null;
			types.Add(shortVarcharType);
			return types;
		}

		/// <summary>
		/// Merge the table.
		/// </summary>
		/// <param name="srcConn">Source connection</param>
		/// <param name="srcTable">Source table name / temp table name</param>
		/// <param name="allCols">All the columns</param>
		/// <param name="destTable">Merging target table</param>
		/// <param name="tableOpts">Table creating options</param>
		private void MergeTables(DataAccessBase srcConn, EvdeFen.Sql.SqlTable srcTable, EvdeFen.Sql.ColumnInfo[] allCols, EvdeFen.Sql.SqlTable destTable, CastContext tableOpts)
		{
			// Both names are produced by srcConn, which is this provider in the one call shown,
			// and S and D are the fixed aliases.
			string srcTableName = srcConn.JO(srcTable);
			string srcAlias = "S";

			string destTableName = srcConn.JO(destTable);
			string destAlias = "D";

			// Condition where.
			TextBuilder2 condWhere = new TextBuilder2();

			// Condition where on the non primary key columns.
			TextBuilder2 nonKeyCondWhere = new TextBuilder2();

			// Update string.
			TextBuilder2 updtSetStrBdr = new TextBuilder2();

			// Insert string.
			TextBuilder2 insertStr = new TextBuilder2();

			// Output value string.
			TextBuilder2 valueStrOut = new TextBuilder2();

			// Every column goes into the insert and value lists. Columns for which ColumnMatcher.H
			// returns true go into the key condition; all others go into both the non-key
			// condition and the SET list. destColNameNew always equals destColName here.
			foreach (ColumnInfo ci in allCols)
			{
				string srcColName = ci.GetColumnName();
				string destColName = srcConn.hQ(srcColName);
				string destColNameNew = destColName;
				if (ColumnMatcher.H(ci, tableOpts))
				{
					// Primary key.

					// Add to condition where.
					if (condWhere.t() > 0)
					{
						condWhere.nwd(" AND ");
					}
					condWhere.nwd(destAlias).nwd(".").nwd(destColNameNew);
					condWhere.nwd("=");
					condWhere.nwd(srcAlias).nwd(".").nwd(destColName);
				}
				else
				{
					// Non primary key.

					// Add to the non primary key condition where.
					if (nonKeyCondWhere.t() > 0)
					{
						nonKeyCondWhere.nwd(" AND ");
					}
					nonKeyCondWhere.nwd(destAlias).nwd(".").nwd(destColNameNew);
					nonKeyCondWhere.nwd("=");
					nonKeyCondWhere.nwd(srcAlias).nwd(".").nwd(destColName);

					// Add to update string.
					if (updtSetStrBdr.t() > 0)
					{
						updtSetStrBdr.nwd(", ");
					}
					// SET targets are written without the D alias, while the ON condition uses it.
					updtSetStrBdr.nwd(destColNameNew);
					updtSetStrBdr.nwd("=");
					updtSetStrBdr.nwd(srcAlias).nwd(".").nwd(destColName);
				}

				// Add to insert string.
				if (insertStr.t() > 0)
				{
					insertStr.nwd(", ");
				}
				insertStr.nwd(destColNameNew);

				// Add to output value string.
				if (valueStrOut.t() > 0)
				{
					valueStrOut.nwd(", ");
				}
				valueStrOut.nwd(srcAlias).nwd(".").nwd(destColName);
			}

			// Merge: update if exists else insert.

			// Merge.
			TextBuilder2 mergeSqlBdr = new TextBuilder2();
			// With no key column, the ON clause compares every non-key column, so a row matches
			// only when all its values already equal the source. WHEN MATCHED is left out when
			// there are no non-key columns. Example with id as key plus name and qty: ON
			// (D.id=S.id) WHEN MATCHED THEN UPDATE SET name=S.name, qty=S.qty WHEN NOT MATCHED
			// THEN INSERT (id, name, qty) VALUES (S.id, S.name, S.qty);
			mergeSqlBdr
				.nwd("MERGE INTO ").nwd(destTableName)
				.nwd(" AS ").nwd(destAlias)
				.nwd(" USING ")
				.nwd(" ").nwd(srcTableName)
				.nwd(" AS ").nwd(srcAlias)
				.nwd(" ON (").nwd(condWhere.t() > 0 ? condWhere : nonKeyCondWhere).nwd(")")
				.nwd(updtSetStrBdr.t() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updtSetStrBdr : "")
				.nwd(" WHEN NOT MATCHED THEN")
				.nwd(" INSERT (").nwd(insertStr).nwd(")")
				.nwd(" VALUES (").nwd(valueStrOut).nwd(");");

			SQLQuery sqlQuery = new SQLQuery(SqlParser.Parse(mergeSqlBdr.ToString()), 1);
			EvdeFen.Sql.IDataStatement stmt = null;
			EvdeFen.Sql.IResultSet rslt = null;
			try
			{
				// The MERGE runs through CreateStatement and ExecuteQuery with an empty parameter
				// collection. Result and statement are closed in finally, and errors while closing
				// are ignored, so they cannot replace an exception from the merge.
				stmt = srcConn.CreateStatement(sqlQuery);
				rslt = srcConn.ExecuteQuery(stmt, new EvdeFen.Sql.QueryParameterCollection(), 0);
			}
			finally
			{
				if (rslt != null)
				{
					try { rslt.Close(); } catch (Exception) { }
				}

				if (stmt != null)
				{
					try { stmt.Close(); } catch (Exception) { }
				}
			}
		}

		/// <summary>
		/// Change columns worker.
		/// </summary>
		private sealed class TeradataColumnTypeChanger : TableReplicator
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="conn">The respective connection</param>
			/// <param name="log">Logger</param>
			public TeradataColumnTypeChanger(DataAccessBase conn, EvdeFen.Sql.ILogger log) : base(conn, log, 1) { }

			/// <summary>
			/// Change the column's data type or column's size or scale.
			/// </summary>
			/// <param name="table">Target table</param>
			/// <param name="newColumn">New column info</param>
			/// <param name="origColumn">Original column info</param>
			/// <param name="index">Size multiplier for character columns</param>
			protected internal override void AlterColumnType(SqlTable table, ColumnInfo newColumn, ColumnInfo origColumn, int index)
			{
				// All three arguments are required, and a null one stops the change before any SQL
				// is built.
				if (table == null || newColumn == null || origColumn == null)
				{
					throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
				}

				SqlCollection<SqlColumnDefinition> colDefCol = new SqlCollection<SqlColumnDefinition>();
				// The definition starts from the original column and takes only its name from
				// newColumn, so its type and size remain the original's unless they are changed
				// below.
				SqlColumnDefinition sqlCDef = ColumnDefinitionFactory.P(origColumn);
				// Identify the column name.
				sqlCDef.ColumnName = newColumn.GetColumnName();

				// For data types 16 and 23, the original size is multiplied by index. Example:
				// size 50 with index 3 gives ColumnSize 150.
				if (origColumn.GetDataType() == 16 
					|| origColumn.GetDataType() == 23)
				{
					// Adjust the column size.
					sqlCDef.ColumnSize = (origColumn.GetColumnSize() * index).ToString();
				}
				else if (origColumn.GetDataType() == 7)
				{
					// It's numeric.
					if (newColumn.GetPrecision() > origColumn.GetPrecision())
					{
						// For data type 7, precision and scale are each raised only when the new
						// value is larger, so neither shrinks. Example: original 10,2 and new 12,1
						// set ColumnSize to 12 and leave Scale unset here.
						sqlCDef.ColumnSize = newColumn.GetPrecision().ToString();
					}

					if (newColumn.GetScale() > origColumn.GetScale())
					{
						sqlCDef.Scale = newColumn.GetScale().ToString();
					}
				}
				colDefCol.Add(sqlCDef);

				// The single definition is wrapped in an AddColumnAction built with false and
				// false, which then goes into an ALTER TABLE statement for table.
				AddColumnAction addColumnAction = new AddColumnAction(colDefCol, false, false);

				// Add the column.
				SqlAlterTableStatement sqlAltTabStmt = new SqlAlterTableStatement(false, (EvdeFen.Sql.AlterTableAction)addColumnAction);
				sqlAltTabStmt.SetTable(table);

				SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
				sqlBuilder.SetStatement(sqlAltTabStmt);
				string strSql = sqlBuilder.Build();
				// The built SQL is parsed back into an SQLQuery, and its text is passed to
				// LogQuery with 4 before the query runs.
				SQLQuery sqlQuery = new SQLQuery(SqlParser.Parse(strSql), 1);
				
				// Logging and sending the query.
				LogQuery(Logger, 4, sqlQuery.GetQuery(), null);

				EvdeFen.Sql.IDataStatement stmt = null;
				EvdeFen.Sql.IResultSet rslt = null;
				try
				{
					// Runs through CacheProvider, and result and statement are closed afterwards
					// with close errors ignored.
					stmt = this.CacheProvider.CreateStatement(sqlQuery);
					rslt = this.CacheProvider.ExecuteQuery(stmt, new EvdeFen.Sql.QueryParameterCollection(), 0);
				}
				finally
				{
					if (rslt != null)
					{
						try { rslt.Close(); } catch (Exception) { }
					}

					if (stmt != null)
					{
						try { stmt.Close(); } catch (Exception) { }
					}
				}
			}
		}
	}
}
