/*
 * Drives Oracle LogMiner change capture for one table at a time. StartSession fixes the start SCN
 * and then does one of two things: it records an end SCN, or, once per session, it checks the
 * database log mode, collects the archived and online redo log files and starts LogMiner over
 * them. CreateResultSet rewrites the incoming SELECT into a query over V$LOGMNR_CONTENTS built by
 * the subclass's BuildCdcQuery, binds the SCN taken from the WHERE clause, runs it and wraps the
 * rows in a TypedResultSet. Stop ends LogMiner and clears startSCN, endSCN and the start-once
 * flag, so StartSession must come before CreateResultSet, and LogMiner is only started again after
 * Stop.
 */
using EvdeFen.Sql;
using System;
using System.Text;

namespace SqlFunctions
{
	internal abstract partial class LogMinerSourceBase : IReplicator
	{
		/// <summary>
		/// Connection wrapper used for every metadata lookup, statement and query issued by this
		/// class.
		/// </summary>
		private RealDbDataAccessBase oracleCdcHandler;
		/// <summary>
		/// Set by StartSession, returned by GetStartScn and reset to null by Stop.
		/// </summary>
		private string startSCN;
		/// <summary>
		/// Only given a value when ClassifyPosition returns akl inside StartSession; otherwise
		/// null.
		/// </summary>
		private string endSCN;
		/// <summary>
		/// Starts true and is cleared once LogMiner has been started, so later StartSession calls
		/// skip the log checks and the LogMiner start; only Stop sets it back to true.
		/// </summary>
		private bool bNeedToEnableSupLogSettings = true;

		public LogMinerSourceBase(RealDbDataAccessBase c)
		{
			oracleCdcHandler = c;
		}

		/// <summary>
		/// value is the requested start SCN as a string (null means InitialScn); stmt is passed to
		/// ClassifyPosition as the position to compare, so it too must be null or a string.
		/// </summary>
		public void StartSession(object value, object stmt)
		{
			if (value == null)
			{
				this.startSCN = InitialScn;
			}
			else
			{
				// FindEarlierscn may move the given SCN to a first change number read from the
				// redo log views.
				this.startSCN = FindEarlierscn((string)value);
			}

			string endSCN;
			// ClassifyPosition compares against this.startSCN, so startSCN has to be assigned
			// above before this call.
			if (ClassifyPosition(null, null, null, stmt) == RealDbDataAccessBase.akl)
			{
				// The end SCN is the FIRST_CHANGE# of the online log not yet archived, or null
				// when no such log row is found.
				endSCN = GetEndSCNValue();
				this.endSCN = endSCN;
			}
			else
			{
				this.endSCN = null;
				// Runs only on the first call after construction or Stop, and only when
				// StringUtil2.ch returns false for startSCN and InitialScn.
				if (bNeedToEnableSupLogSettings && !StringUtil2.ch(this.startSCN, InitialScn))
				{
					// check the database log mode
					CheckArchiveDBLog();

					// Before starting the LogMiner, get the redo log files which need to be queried
					string[] fileNames = GetRedoLogfileNames(this.startSCN);
					// The begin value handed to StartLogminer is one more than the StringUtil2.cG
					// result for startSCN, written as a string.
					string beginDataSql = "" + (StringUtil2.cG(this.startSCN, 0L) + 1L);
					StartLogminer(fileNames, beginDataSql);
					// Cleared only after StartLogminer returns, so if any step above throws, the
					// next StartSession call tries the whole sequence again.
					bNeedToEnableSupLogSettings = false;
				}
			}
		}

		public string GetStartScn(string catalogName, string schemaName, string tableName)
		{
			return this.startSCN;
		}

		public string GetEndScn(string catalogName, string schemaName, string tableName)
		{
			return endSCN;
		}

		public string GetScnColumnName(string catalogName, string schemaName, string tableName)
		{
			return ScnColumnName;
		}

		/// <summary>
		/// Only a statement whose query has a SELECT is rewritten and run; otherwise
		/// editableResultSet stays null and the method goes straight to the TypedResultSet
		/// wrapping.
		/// </summary>
		public virtual IResultSet CreateResultSet(IDataStatement stmt, QueryParameterCollection notification)
		{
			IResultSet editableResultSet = null;

			string schemaName = null;
			string tableName = null;

			if (stmt != null && 
				stmt.GetQuery() != null && stmt.GetQuery().GetQuery() != null && stmt.GetQuery().GetQuery().GetSelect() != null)
			{
				SqlQueryStatement sqs = stmt.GetQuery().GetQuery().GetSelect();
				SqlCollection<SqlColumn> sqlColumns = sqs.GetColumns();
				SqlTable st = sqs.GetTable();

				// A lone * is expanded in place into one named column per table column, because
				// BuildCdcQuery writes each column name into its own MINE_VALUE call; the
				// statement's own column collection is changed.
				if (sqlColumns.Size() == 1 && sqlColumns.Get(0) is SqlWildcardColumn)
				{
					ColumnInfo[] cis = oracleCdcHandler.GetColumns(st.GetCatalog(), st.GetSchema(), st.GetName());
					sqlColumns.Clear();

					foreach (ColumnInfo ci in cis)
					{
						sqlColumns.Add(new SqlGeneralColumn(ci.GetColumnName()));
					}
				}

				TableInfo[] tables = oracleCdcHandler.GetTables(st.GetCatalog(), st.GetSchema(), st.GetName(), new string[] { "table" });
				// Exactly one matching table is required; zero or several matches both end in the
				// does-not-exist error.
				if (tables != null && tables.Length == 1)
				{
					schemaName = tables[0].GetSchemaName();
					tableName = tables[0].GetTableName();
				}
				else
				{
					throw new ProviderException("[Oracle CDC]", StringUtil2.Qc("The table {0} does not exist.", st.GetName()));
				}

				SqlConditionNode cn = stmt.GetQuery().GetQuery().GetSelect().GetCriteria();
				QueryParameterCollection qpc = new QueryParameterCollection();
				// Without a WHERE clause qpc stays empty and the generated query runs with no
				// parameter value supplied.
				if (cn != null)
				{
					QueryParameter beginDataQP = QueryRewriter.s(notification, (SqlValueExpression)QueryRewriter.m(cn, ScnColumnName, false));
					qpc.Add(beginDataQP);
				}

				// A table without an ALL COLUMN LOGGING group is rejected here, before any CDC SQL
				// is built or run.
				if (!CheckTableBySupLog(schemaName, tableName))
				{
					throw new ProviderException("[Oracle CDC]", StringUtil2.Qc("The table {0} need to enable the ALL COLUMNS SUPPLEMENTAL LOG.", tableName));
				}

				// Get Primary Keys By Query Table
				PrimaryKeyInfo[] pkis = oracleCdcHandler.GetPrimaryKeys(null, schemaName, tableName);

				String mineSql = BuildCdcQuery(schemaName, tableName, sqlColumns, pkis);
				// The generated SQL is parsed, rebuilt with Oracle options and @replparam
				// parameter names, parsed again and set on the caller's statement, which is then
				// executed with qpc.
				stmt.SetQuery(new SQLQuery(SqlParser.Parse(convertSqlWithParameterName(mineSql)), 1));

				editableResultSet = oracleCdcHandler.ExecuteQuery(stmt, qpc, 0);
			}

			// The resolved table's column info is passed along so TypedResultSet can take types
			// from the real table columns.
			return new TypedResultSet(editableResultSet, oracleCdcHandler.GetColumns(null, schemaName, tableName));
		}

		/// <summary>
		/// Must return a SELECT over V$LOGMNR_CONTENTS whose SCN &gt; ? placeholder takes the
		/// parameter built in CreateResultSet; sqlColumns holds the requested names after wildcard
		/// expansion and pkis the table's primary keys.
		/// </summary>
		public abstract string BuildCdcQuery(string strSchema, string strTable, SqlCollection<SqlColumn> sqlColumns, PrimaryKeyInfo[] pkis);

		// ********** FUNCTIONS ********** //
		public int ClassifyPosition(string strCatalog, string strSchema, string strTable, object value /* end_scn */)
		{
			// akl is returned when value is null or startSCN compares above value; any other
			// value, including an equal one, gives akk. A non-string value makes the cast below
			// throw.
			if (value == null)
			{
				return RealDbDataAccessBase.akl;
			}
			else if (GetSCNCompare(this.startSCN, (string)value) > 0)
			{
				return RealDbDataAccessBase.akl;
			}
			return RealDbDataAccessBase.akk;
		}

		public void Ignore(string strCatalog, string strSchema, string strTable, object value /* end_scn */)
		{

		}

		public bool SupportsSeek()
		{
			return true;
		}

		public bool SupportsUpdate()
		{
			return false;
		}

		public bool SupportsCache()
		{
			return true;
		}

		/// <summary>
		/// Failures from EndLogminer are only logged, so the state below is always reset and the
		/// next StartSession runs the checks and the LogMiner start again.
		/// </summary>
		public void Stop()
		{
			try
			{
				EndLogminer();
			}
			catch (Exception e)
			{
				oracleCdcHandler.LogQuery(StringUtil2.QA(e), RealDbDataAccessBase.InfoLogLevel);
			}
			bNeedToEnableSupLogSettings = true;
			this.startSCN = null;
			this.endSCN = null;
		}

		/// <summary>
		/// Doubles each single quote so a name can sit inside a quoted SQL literal, e.g. O'HARA
		/// becomes O''HARA; null stays null.
		/// </summary>
		protected internal static string EscapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		// ********************** Redo LogMiner ********************** //
		private void CheckArchiveDBLog()
		{
			IDataStatement stmt = null;
			IResultSet rs = null;

			try
			{
				// Both checks read only the first row of V$DATABASE; when no row comes back the
				// method returns without error.
				String checkSql = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";

				stmt = this.oracleCdcHandler.CreateStatement(new SQLQuery(SqlParser.Parse(checkSql), 1));
				rs = this.oracleCdcHandler.ExecuteQuery(stmt, null, 0);

				if (rs.Next())
				{
					// This exception and the one below are caught by the catch clause and rethrown
					// as the general failure, with them as the inner exception.
					if (!StringUtil2.ch((string)rs.GetValue(0), "ARCHIVELOG"))
					{
						throw new ProviderException("[Oracle CDC]", "It is necessary to enable the ARCHIVELOG");
					}
					if (!StringUtil2.ch((string)rs.GetValue(1), "YES"))
					{
						throw new ProviderException("[Oracle CDC]", "It is necessary to enable the SUPPLEMENTAL LOG");
					}
				}
			}
			catch(Exception e)
			{
				throw new ProviderException("[Oracle CDC]", "Failed to check the database log mode", e);
			}
			finally
			{
				// Close failures are ignored so they cannot replace the result or an exception
				// from the try block.
				if (rs != null) { try { rs.Close(); } catch (Exception) { } }
				if (stmt != null) { try { stmt.Close(); } catch (Exception) { } }
			}
		}

		/// <summary>
		/// Returns true on the first log group row whose type StringUtil2.ch accepts against ALL
		/// COLUMN LOGGING, false when no row does; the finally block still closes rs and stmt on
		/// the early return.
		/// </summary>
		private bool CheckTableBySupLog(string schemaName, string tableName)
		{
			IDataStatement stmt = null;
			IResultSet rs = null;

			try
			{
				String checkSql = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";

				QueryParameterCollection qpcs = new QueryParameterCollection();
				qpcs.Add(new QueryParameter("@1", schemaName));
				qpcs.Add(new QueryParameter("@2", tableName));

				stmt = this.oracleCdcHandler.CreateStatement(new SQLQuery(SqlParser.Parse(checkSql), 1));
				rs = this.oracleCdcHandler.ExecuteQuery(stmt, qpcs, 0);

				while (rs.Next())
				{
					if (StringUtil2.ch((string)rs.GetValue(0), "ALL COLUMN LOGGING"))
					{
						return true;
					}
				}
			}
			catch (Exception e)
			{
				throw new ProviderException("[Oracle CDC]", "Failed to check the table-level SUPPLEMENTAL logging", e);
			}
			finally
			{
				if (rs != null) { rs.Close(); }
				if (stmt != null) {	stmt.Close(); }
			}

			return false;
		}

		/// <summary>
		/// Builds one anonymous PL/SQL block holding an ADD_LOGFILE call per file name, each with
		/// option value 3, followed by START_LOGMNR. File names are escaped because they are
		/// written inside quoted literals.
		/// </summary>
		private void StartLogminer(string[] fileNames, string beginScn)
		{
			IDataStatement stmt = null;
			StringBuilder miningSql = new StringBuilder();
			miningSql.Append("BEGIN ");
			for (int i = 0; i < fileNames.Length; i++)
			{
				miningSql.Append("DBMS_LOGMNR.ADD_LOGFILE(LOGFILENAME => '").Append(EscapeSqlLiteral(fileNames[i]));
				miningSql.Append("' , OPTIONS => ").Append(DBMS_LOGMNR_ADD_FILE).Append(" );");
			}
			miningSql.Append("DBMS_LOGMNR.START_LOGMNR(OPTIONS => ");
			// The two flags are added as ints, so 16 + 2 appends 18 as a single option value.
			miningSql.Append(DBMS_LOGMNR_DICT_FROM_ONLINE_CATALOG + DBMS_LOGMNR_COMMITTED_DATA_ONLY);
			miningSql.Append("").Append(beginScn).Append(");");
			miningSql.Append("END;");
			try
			{
				stmt = this.oracleCdcHandler.CreateStatement(
					new SQLQuery(SqlParser.Parse(miningSql.ToString()), 1));
				// The block is sent through ExecuteQuery with no parameters, and its result is not
				// read.
				this.oracleCdcHandler.ExecuteQuery(stmt, null, 0);

			}
			catch (Exception e)
			{
				throw new ProviderException("[Oracle CDC]", "Failed to start the LogMiner", e);
			}
			finally
			{
				if (stmt != null)
				{
					try
					{
						stmt.Close();
					}
					catch (Exception)
					{
						// Nothing
					}
				}
			}
		}

		/// <summary>
		/// Failures are wrapped in a ProviderException here; Stop, the caller, only logs them.
		/// </summary>
		private void EndLogminer()
		{
			String miningSql = "BEGIN DBMS_LOGMNR.END_LOGMNR(); END;";
			IDataStatement stmt = null;
			try
			{
				stmt = this.oracleCdcHandler.CreateStatement(new SQLQuery(SqlParser.Parse(miningSql), 1));
				this.oracleCdcHandler.ExecuteQuery(stmt, new QueryParameterCollection(), 0);
			}
			catch (Exception e)
			{
				throw new ProviderException("[Oracle CDC]", "Failed to end the LogMiner", e);
			}
			finally
			{
				if (stmt != null)
				{
					try
					{
						stmt.Close();
					}
					catch (Exception)
					{
						// Nothing
					}
				}
			}
		}

		/// <summary>
		/// Lists archived logs whose NEXT_CHANGE# is past connectScn in SEQUENCE# order, then
		/// appends a member of the not-yet-archived online log, so the online file comes last.
		/// </summary>
		private string[] GetRedoLogfileNames(string connectScn)
		{
			ItemList<string> fileNames = new ItemList<string>();

			IDataStatement stmt = null;
			IResultSet rs = null;

			try
			{
				QueryParameterCollection qpcs = new QueryParameterCollection();
				qpcs.Add(new QueryParameter("@1", connectScn));

				// Get the list of archived redo log files needed to read the changes from now up to the required previous point
				String archiveSql = 
					"SELECT NAME FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? " + 
					"order by SEQUENCE#";
				stmt = this.oracleCdcHandler.CreateStatement(new SQLQuery(SqlParser.Parse(archiveSql), 1));
				rs = this.oracleCdcHandler.ExecuteQuery(stmt, qpcs, 0);

				while(rs.Next())
				{
					fileNames.Add((string)rs.GetValue(0));
				}

				// Get the ONLINE redo log file that is currently being written
				String onlineSql =
					"SELECT b.MEMBER,a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# " +
					"where a.ARCHIVED = 'NO'";
				stmt = this.oracleCdcHandler.CreateStatement(new SQLQuery(SqlParser.Parse(onlineSql), 1));
				rs = this.oracleCdcHandler.ExecuteQuery(stmt, null, 0);

				// Only the first row is used, so at most one online file name is added even when
				// the join returns several members or groups.
				if (rs.Next())
				{
					fileNames.Add((string)rs.GetValue(0));
				}
			}
			catch (Exception e)
			{
				throw new ProviderException("[Oracle CDC]", "Failed to get the redo log files", e);
			}
			finally
			{
				if (rs != null) { rs.Close(); }
				if (stmt != null) { stmt.Close(); }
			}

			return StringUtil2.Qg(fileNames);
		}

		/// <summary>
		/// The difference of the two StringUtil2.cG results, each called with long.MaxValue;
		/// callers use only its sign.
		/// </summary>
		private long GetSCNCompare(string scn1, string scn2)
		{
			return StringUtil2.cG(scn1, long.MaxValue) - StringUtil2.cG(scn2, long.MaxValue);
		}

		/// <summary>
		/// Returns null when no unarchived online log row is found.
		/// </summary>
		private String GetEndSCNValue()
		{
			IDataStatement stmt = null;
			IResultSet rs = null;

			try
			{
				// Get the First scn because there is no way to obtain the scn that is currently being written.
				String onlineSql =
					"SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# " +
					"where a.ARCHIVED = 'NO'";
				stmt = this.oracleCdcHandler.CreateStatement(new SQLQuery(SqlParser.Parse(onlineSql), 1));
				rs = this.oracleCdcHandler.ExecuteQuery(stmt, null, 0);

				if (rs.Next())
				{
					return StringUtil2.gl(rs.GetValue(0));
				}
			}
			catch (Exception e)
			{
				throw new ProviderException("[Oracle CDC]", "Failed to get the end SCN", e);
			}
			finally
			{
				if (rs != null) { rs.Close(); }
				if (stmt != null) { stmt.Close(); }
			}

			return null;
		}

		/// <summary>
		/// Reads the lowest FIRST_CHANGE# of the archived logs whose NEXT_CHANGE# is past
		/// connectScn and chooses between it and connectScn; when StringUtil2.ge accepts the
		/// result, the same choice is made again against the online log's FIRST_CHANGE#.
		/// </summary>
		private string FindEarlierscn(string connectScn)
		{
			string rtnScn = null;

			IDataStatement stmt = null;
			IResultSet rs = null;

			try
			{
				QueryParameterCollection qpcs = new QueryParameterCollection();
				qpcs.Add(new QueryParameter("@1", connectScn));

				// Get the list of archived redo log files needed to read the changes from now up to the required previous point
				String archiveSql =
					"SELECT MIN(FIRST_CHANGE#) FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ?";
				stmt = this.oracleCdcHandler.CreateStatement(new SQLQuery(SqlParser.Parse(archiveSql), 1));
				rs = this.oracleCdcHandler.ExecuteQuery(stmt, qpcs, 0);

				if (rs.Next())
				{
					string tempScn = (string)rs.GetValue(0, 16);
					// When GetSCNCompare is negative, the value read from the log is used;
					// otherwise connectScn is kept.
					if (GetSCNCompare(connectScn, tempScn) < 0)
					{
						rtnScn = tempScn;
					}
					else
					{
						rtnScn = connectScn;
					}
				}

				if (StringUtil2.ge(rtnScn))
				{
					// Get the ONLINE redo log file that is currently being written
					String onlineSql =
						"SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# " +
						"where a.ARCHIVED = 'NO'";
					stmt = this.oracleCdcHandler.CreateStatement(new SQLQuery(SqlParser.Parse(onlineSql), 1));
					rs = this.oracleCdcHandler.ExecuteQuery(stmt, null, 0);

					if (rs.Next())
					{
						string tempScn = (string)rs.GetValue(0, 16);
						if (GetSCNCompare(connectScn, tempScn) < 0)
						{
							rtnScn = tempScn;
						}
						else
						{
							rtnScn = connectScn;
						}
					}
				}
			}
			catch (Exception e)
			{
				throw new ProviderException("[Oracle CDC]", "Failed to get the Start Position", e);
			}
			finally
			{
				if (rs != null) { rs.Close(); }
				if (stmt != null) { stmt.Close(); }
			}
			return rtnScn;
		}

		private string convertSqlWithParameterName(String sql)
		{
			RebuildOptions ros = RebuildOptions.Oracle;
			ros.SetParaNamePattern("@replparam{0}");

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(ros);
			return builder.Build(SqlParser.Parse(sql).GetStatement());
		}

		/// <summary>
		/// Used as startSCN when StartSession gets no value; the LogMiner start is skipped when
		/// StringUtil2.ch returns true for startSCN and this value.
		/// </summary>
		private static string InitialScn = "0";
		protected internal static String ScnColumnName = "SCN";

		/// <summary>
		/// Oracle DBMS_LOGMNR option values: the ADD_LOGFILE add option, and the START_LOGMNR flags
		/// for the online catalog dictionary and for committed data only.
		/// </summary>
		private static int DBMS_LOGMNR_ADD_FILE = 3;
		private static int DBMS_LOGMNR_DICT_FROM_ONLINE_CATALOG = 16;
		private static int DBMS_LOGMNR_COMMITTED_DATA_ONLY = 2;
	}
}
