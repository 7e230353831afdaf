/*
 * Keeps a destination cache table in line with a source result set and then copies the rows into
 * it. MapRow is the entry point: on first use, or whenever rd.b(1) holds, it reads the source
 * metadata and, inside a verify transaction, calls ResolveColumns. ResolveColumns chooses between
 * dropping, backing up, creating or altering the table, using SyncSchema, AlignSchema and
 * MatchColumn for the alterations. TransferWithUpdates then picks a writer by action code through
 * GetCorrectedState and CreateWriter, transfers the rows, and sends rows with repeated keys
 * through a second writer. A ReplicationState object carries the columns, ordinal map, backup and
 * flags between these calls, and MapRow clears it when rd.R is false.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
		internal partial class CacheTableSynchronizer : IRowMapper
		{
			/// <summary>
			/// Cache connection used for metadata lookups, DDL statements, capability checks and
			/// commits; every writer built in CreateWriter also receives it.
			/// </summary>
			protected internal RealDbDataAccess connection;
			protected internal ILogger logger;
			/// <summary>
			/// Passed unchanged to every writer that CreateWriter builds.
			/// </summary>
			protected internal int batchSize;
			/// <summary>
			/// Per-run state: created lazily in MapRow, passed to ResolveColumns as its no
			/// argument, and set back to null at the end of MapRow when rd.R is false, so the next
			/// call resolves the schema again.
			/// </summary>
			protected internal ReplicationState state = null;

			/// <summary>
			/// Action code given at construction; GetAction returns it for as long as
			/// iReplicationState is 0.
			/// </summary>
			private int iStartReplicationState;
			/// <summary>
			/// Action code set through SetAction; the value 0 means none has been set, so the start
			/// code applies.
			/// </summary>
			private int iReplicationState;
			/// <summary>
			/// Handed to each writer's SetBatchEnabled in TransferWithUpdates; defaults to true.
			/// </summary>
			private bool bCommitOnBatchFinished;
			/// <summary>
			/// Lists of type codes built on the first call to CompareDataTypes; a code's position
			/// in its list defines its width, and a later position counts as wider.
			/// </summary>
			private ItemList2<int> stNumber;
			private ItemList2<int> stFloat;

			/// <summary>
			/// Uses 1 as the start action code.
			/// </summary>
			public CacheTableSynchronizer(RealDbDataAccess conn, ILogger logger, int nBatchSize) : this(conn, logger, nBatchSize, 1)
			{

			}
			/// <summary>
			/// iReplicationState starts at 0, so GetAction returns nState until SetAction is called
			/// with a non-zero value.
			/// </summary>
			public CacheTableSynchronizer(RealDbDataAccess conn, ILogger logger, int nBatchSize, int nState)
			{
				this.connection = conn;
				this.logger = logger;
				this.batchSize = nBatchSize;

				this.iStartReplicationState = nState;
				this.iReplicationState = 0;

				this.state = null;

				this.bCommitOnBatchFinished = true;
			}

			/// <summary>
			/// Commits the Replicate operation to the Destination cache after each batch has been read from the source.
			/// </summary>
			public void SetTransactional(bool b)
			{
				// The flag only reaches writers when TransferWithUpdates creates them, so set it
				// before MapRow runs.
				this.bCommitOnBatchFinished = b;
			}

			/// <summary>
			/// Retrieves the replication states.
			/// </summary>
			/// <returns> The state of replication. </returns>
			public int GetAction()
			{
				// Example: built with nState 1 and no SetAction call, this returns 1; after
				// SetAction(4) it returns 4; SetAction(0) brings back 1.
				if (this.iReplicationState == 0)
				{
					return iStartReplicationState;
				}
				else
				{
					return (iReplicationState);
				}
			}

			/// <summary>
			/// Sets the replication states.
			/// </summary>
			/// <param name="i"> Replication state as int </param>
			public void SetAction(int i)
			{
				this.iReplicationState = i;
			}

			/// <summary>
			/// Called before replication is performed.
			/// </summary>
			public virtual void OnTableOpening(SqlTable st1)
			{
			}
			/// <summary>
			/// Called after replication is performed.
			/// </summary>
			public virtual void OnTableClosing(SqlTable st1)
			{
			}

			/// <summary>
			/// Performs initialization and prepares for result data replication.
			/// </summary>
			public virtual ColumnDataResult MapRow(IResultSet irs, SqlTable st1, ConnectionSettings rd)
			{
				// state is null on the first call, or after an earlier MapRow call cleared it.
				if (state == null)
				{
					state = new ReplicationState();
				}

				ColumnDataResult rRet = new ColumnDataResult();
				// The schema is resolved once per state, unless rd.b(1) forces a fresh resolution
				// on every call.
				if ((state.columns == null)|| rd.b(1))
				{
					ColumnInfo[] rmd = irs.GetMetadata();
					bool bRet = true;

					// When both rd.ase and rd.asf hold, the column whose name matches rd.asg under
					// StringUtil.Iq is left out; the new array is sized for exactly one such
					// match, so 5 source columns become 4.
					if (rd.ase && rd.asf)
					{
							ColumnInfo[] rmdNew = new ColumnInfo[rmd.Length - 1];
							for (int i = 0, j = 0; i < rmd.Length; i++)
							{
								if (!StringUtil.Iq(rmd[i].GetColumnName(), rd.asg))
								{
									rmdNew[j++] = rmd[i];
								}
							}
							rmd = rmdNew;
					}

					try
					{
						// Resolution and filtering run inside a verify transaction opened with
						// rd.q; any failure rolls it back and rethrows the original exception to
						// the caller.
						TableHelper.BeginVerifyTransaction(connection, true, rd.q, logger);
						ColumnInfo[] rmdNew = this.ResolveColumns(state, st1, rmd, rd);
						state.columns = FilterReadOnlyColumns(rmdNew, rd.asi, logger);
						TableHelper.CommitVerifyTransaction(connection, true, rd.q, logger);
					}
					catch (Exception t)
					{
						TableHelper.RollbackVerifyTransaction(connection, true, rd.q, logger, t);
						throw;
					}
							finally
					{
						TableHelper.NoOpHook(connection, bRet);
					}
				}
				// The ordinal map is rebuilt on every call from the current result-set metadata,
				// even when the columns come from an earlier call; TransferWithUpdates reads its
				// entries as indexes into state.columns and skips entries of -1.
				state.ordinalMap = connection.CreateUpdateMapping(irs.GetMetadata(), state.columns, rd);
				// Rows are transferred only when rd.O is above 1; otherwise the empty
				// ColumnDataResult created above is returned.
				if (rd.O > 1)
				{
					rRet = TransferWithUpdates(irs, st1, rd);
				}

				// Reaching this point means no exception was thrown. When rd.R is false, any
				// backup is dropped and state is cleared, so the next call starts a new run.
				if (!rd.R)
				{
					if ((state.backup!= null))
					{
						state.backup.DropBackup(st1);
					}

						state = null;
				}
				return (rRet);
			}
		/// <summary>
		/// Transfers the rows and updates the rows that have duplicate key values.
		/// </summary>
		protected internal virtual ColumnDataResult TransferWithUpdates(IResultSet irs, SqlTable st1, ConnectionSettings rd)
		{

			// Truncation is skipped for action 4. It runs only when rd.a(1) holds and the table
			// existed but was not created in this run, because a table created in this run holds
			// no rows yet.
			int nState = this.GetAction();
			if (nState != 4 && rd.a(1) && state.tableExists && !state.tableCreated)
			{
				this.TruncateTable(state, st1, rd);
			}

			try
			{
				// The action is corrected only when rd.b(2) holds and rd.asd is 0; otherwise the
				// code from GetAction goes straight to CreateWriter.
				if (rd.b(2) && rd.asd == 0)
				{
					nState = this.GetCorrectedState(logger, st1, state, nState, rd);
				}

				RowWriterBase ot = CreateWriter(rd, nState);
				ot.SetInterceptor(this);
				ot.SetBatchEnabled(bCommitOnBatchFinished);
				ColumnDataResult rRet = ot.Transfer(irs, st1, state.columns, state.ordinalMap, rd);
				// Update all those rows that have duplicate key values instead of just inserting them.
				KeyValueMap<string, object> duplicates = ot.GetSeenKeys();
				// This block runs only when the first writer reports at least one seen key entry.
				if (duplicates != null && duplicates.f() > 0)
				{
					long startTime = Clock.Y();
					bool isDataSet = false;
					ItemList2<ColumnInfo> columnDuplicated = new ItemList2<ColumnInfo>();
					// The in-memory result set gets only the mapped columns, in ordinal-map order;
					// for example, a map of [2,-1,0] gives the columns [state.columns[2],
					// state.columns[0]].
					for (int i = 0; i < state.ordinalMap.Length; i++)
					{
						if (state.ordinalMap[i] != -1)
						{
							columnDuplicated.Add(state.columns[state.ordinalMap[i]]);
						}
					}
					ColumnInfo[] metadata = new ColumnInfo[columnDuplicated.tG()];
					for (int i = 0; i < columnDuplicated.tG(); i++)
					{
						metadata[i] = columnDuplicated.yG(i);
					}
					InMemoryResultSet2 dataSet = new InMemoryResultSet2(metadata);

					// Only values stored as object arrays become rows. If none qualify, nothing is
					// sent again, but the elapsed-time message is still logged.
					foreach (object value in duplicates.Values)
					{
						if (value != null && value is object[])
						{
							dataSet.AddRow((object[]) value);
							isDataSet = true;
						}
					}

					if (isDataSet)
					{
						if (logger != null)
						{
							logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(connection.GetUserName()), "Begin updating duplicate rows.");
						}
						ProviderCapabilities oo = connection.GetCache();
						RowWriterBase uot;
						// The second pass uses action 3 when rd.asd is 3 or when StringUtil.Im
						// finds no "UPDATE" in the provider's S value, and action 5 otherwise;
						// under rd.b(2), CreateWriter maps these codes to DirectInsertWriter and
						// UpdateDuplicateWriter.
						if (rd.asd == 3 || !StringUtil.Im(oo.S, "UPDATE"))
						{
							uot = CreateWriter(rd, 3);
						}
						else
						{
							uot = CreateWriter(rd, 5);
						}
						uot.SetInterceptor(this);
						uot.SetBatchEnabled(bCommitOnBatchFinished);
						// The second pass reuses the columns and ordinal map of the first
						// transfer.
						uot.Transfer(dataSet, st1, state.columns, state.ordinalMap, rd);
					}
						long endTime = Clock.Y();
						if (logger != null)
					{
						logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(connection.GetUserName()), "Completed updating Duplicate Rows. Elapsed time: {0}ms", (endTime - startTime));
					}
				}

				// When rd.q holds, the transaction is committed here; a failed commit is only
				// logged, and the method still returns the first transfer's result.
				if (rd.q)
				{

					try
					{
						connection.CommitTransaction();
					}
					catch (Exception t)
					{
						if (logger != null)
						{
							logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(connection.GetUserName()), "Commit the cleanup actions is failed. Error:" + StringUtil.sw(t));
						}
					}

				}
				// The result of the duplicate pass is not returned; only the first transfer's
				// result is.
				return (rRet);
			}
			catch (Exception)
			{
				// On any failure while writing, a backup made earlier by TruncateTable or
				// ResolveColumns is restored before the exception is rethrown.
				if ((state.backup != null))
				{
					state.backup.RestoreBackup(st1);
				}
				throw;
			}
		}


		/// <summary>
		/// Checks if the cache table is compliant to the specified columns' schema. Performs
		/// table creation, backup or table altering operations for matching the schema if required.
		/// </summary>
		protected internal virtual ColumnInfo[] ResolveColumns(ReplicationState no, SqlTable st1, ColumnInfo[] cols, ConnectionSettings rd)
		{
			// A failure while reading the existing columns is treated the same as a missing table.
			ColumnInfo[] exists;
			try
			{
				exists = connection.GetColumns(st1.GetCatalog(), st1.GetSchema(), st1.GetName(), null);
			}
			catch (Exception)
			{
				exists = null;
			}

			// All existing columns must report the same schema name under StringUtil.Iq; otherwise
			// the table name is ambiguous and an exception asks for an explicit schema.
			if (exists != null && exists.Length != 0)
			{
				string schemaNameOld = exists[0].GetSchemaName();
				foreach (ColumnInfo ci in exists)
				{
					if (!StringUtil.Iq(schemaNameOld, ci.GetSchemaName()))
					{
						throw new Exception("Multiple schemas '" + schemaNameOld + "', '" + ci.GetSchemaName() + "' contain a table '" + st1.GetName() + "'. There is no schema specified, please write it in the replication SQL or set the connection property 'DestinationSchema'.");
					}
				}
			}
			// True only when rd.V holds and neither rd.arx nor rd.a(1) does.
			bool bIncrementalMode = rd.V && (!rd.arx) && !rd.a(1);
			try
			{
				// With rd.V: an existing table that has history columns is returned unchanged
				// outside incremental mode, and one without them is rejected there. In incremental
				// mode any existing table is dropped, and the table is recreated from cols.
				if (rd.V)
				{
					// In history mode wave, we should drop the table and recreate it, for schema may be changed.
					bool bTableExists = (exists != null && exists.Length != 0) ? true : false;
					bool tableWithHistory = bTableExists && HasHistoryColumns(exists);
					if (bTableExists)
					{
						if (tableWithHistory && !bIncrementalMode)
						{
							// We need to modify some schema in history mode.
							return (exists);
						}

						if (!tableWithHistory && !bIncrementalMode)
						{
							throw new Exception("This table has been previously replicated with History Mode off. Set DropExisting to true to start using history mode.");
						}
						this.DropTable(st1);
					}
					// The columns are read back from the cache after creation, so they reflect
					// what the provider actually built.
					SqlTable targetTable = this.CreateTable(st1, cols, rd);
					return (connection.GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName(), null));
				}
			}
			catch (Exception)
			{
				throw;
			}
			bool exist = (exists != null && exists.Length != 0) ? true : false;
			bool bHistoryMode = !rd.V && (!rd.arx) && !rd.a(1);
			// Outside rd.V, an existing table with history columns is rejected unless rd.arx and
			// rd.a(1) are both false.
			if (exist && HasHistoryColumns(exists) && !bHistoryMode)
			{
				throw new Exception("This table has been previously replicated with History Mode on. Set DropExisting to true to use Incremental Replication.");
			}

			// For action 4 no DDL runs here; ExpandColumns only computes the column list the table
			// would have.
			if (4 == (this.GetAction()))
			{
				no.tableExists = exist;
				return (this.ExpandColumns(cols, exists, rd));
			}

			// With rd.C(1) and an existing table: if rd.H is 0, the table is dropped when
			// connection.R(4) allows it and the skip is logged otherwise. With a non-zero rd.H, a
			// rename backup is made and the table is then treated as absent, so it is created
			// below. MapRow passes state as no, so both names refer to the same object here.
			if (exist && rd.C(1))
			{
				if (rd.H == 0)
				{
					if (connection.R(4))
					{
						this.DropTable(st1);
						exist = false;
					}
					else
					{
						this.LogMessage(RealDbDataAccess.columnLogLevel, LogEntry2.SqlCache.WithChannel(connection.GetUserName()), "Skipped table dropping operation.");
					}
				}
				else
				{
					if (state.backup == null) {
						no.backup = new RenameBackupStrategy(connection, rd.q, logger);
					}
					this.LogMessage(4, LogEntry2.SqlCache.WithChannel(connection.GetUserName()) , "Backup the table '{0}'", st1.GetFullName());
					no.backup.CreateBackup(st1);
					exist = false;
				}
			}

			// An existing table is altered through SyncSchema when connection.R(2) allows it; a
			// missing one is created when connection.R(1) allows it. Either change sets bAltered,
			// which makes the columns be read again below.
			bool bAltered = false;
			if (exist)
			{
				if (connection.R(2))
				{
					if (SyncSchema(st1, cols, exists, rd))
					{
						bAltered = true;
					}
				}
				else
				{
					this.LogMessage(RealDbDataAccess.columnLogLevel, LogEntry2.SqlCache.WithChannel(connection.GetUserName()), "Skipped table schema alteration operation.");
				}
			}
			else
			{
				if (connection.R(1))
				{
					st1 = this.CreateTable(st1, cols, rd);
					bAltered = true;
					exist = true;
					// tableCreated later stops TransferWithUpdates from truncating, and
					// GetCorrectedState reads it when choosing an action.
					no.tableCreated = true;
				}
				else
				{
					this.LogMessage(RealDbDataAccess.columnLogLevel, LogEntry2.SqlCache.WithChannel(connection.GetUserName()), "Skipped table creation operation.");
				}
			}
			no.tableExists = exist;

			if (bAltered)
			{
				exists = connection.GetColumns(st1.GetCatalog(), st1.GetSchema(), st1.GetName(), null);
			}

			// If there are still no columns and creation is not permitted, a column list is built
			// from the source columns instead; otherwise the method throws.
			if ((exists == null) || (exists.Length == 0))
			{
				if (!connection.R(1) && cols != null && cols.Length != 0)
				{
					return this.BuildDestinationColumns(cols);
				}
				throw new Exception(StringUtil.YR("Unable to retrieve the column information of '{0}' table from '{1}' cache provider.", new string[] { st1.GetName(), connection.ProviderName() }));
			}
			return (exists);
		}

		/// <summary>
		/// Performs truncating table if required (Eg. Overwrite Mode).
		/// </summary>
		protected internal void TruncateTable(ReplicationState no, SqlTable st1, ConnectionSettings rd)
		{
			// With a non-zero rd.H, a merge backup is created first, or an existing backup object
			// is reused, so that TransferWithUpdates can restore the rows if writing fails.
			if (rd.H != 0)
			{
				if (no.backup == null) {
					no.backup = new MergeBackupStrategy(connection, rd.q, logger);
				}
				this.LogMessage(4, LogEntry2.SqlCache.WithChannel(connection.GetUserName()), "Backup the table '{0}'", st1.GetFullName());
				no.backup.CreateBackup(st1);

				this.LogMessage(4, LogEntry2.SqlCache.WithChannel(connection.GetUserName()), "Truncate the table '{0}'.", st1.GetFullName());
			}
			try
			{
				// truncated is set only after the delete succeeds; GetCorrectedState reads it when
				// it picks the action.
				TableHelper.DeleteAllRows(connection, st1);
				no.truncated = true;
			}
			catch (Exception)
			{
				this.LogMessage(4, LogEntry2.SqlCache.WithChannel(connection.GetUserName()) , "Unable to truncate the table '{0}'.", st1.GetFullName());
				throw;
			}
		}

		/// <summary>
		/// Creates the destination table with columns in cols.
		/// </summary>
		protected internal virtual SqlTable CreateTable(SqlTable st1, ColumnInfo[] cols, ConnectionSettings rd)
		{
			// Needs a table and at least one column; otherwise it throws before any SQL is built.
			if ((st1 == null) || (cols == null) || (cols.Length < 1))
			{
				throw new Exception("Lack of table name or the column information for creating table.");
			}

			SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
			for (int i = 0; i < cols.Length; i++)
			{
						ColumnInfo col = cols[i];
				SqlColumnDefinition definition = ColumnDefinitionFactory.b(col);
				// We alloow NULL values in the cache at all times.
				definition.IsNullable = true;

				// For type codes 16 and 23 the size is multiplied by rd.v; for example, a size of
				// 50 with rd.v of 4 becomes "200".
				if ((cols[i].GetDataType() == 16) || (cols[i].GetDataType() == 23))
				{
					definition.ColumnSize = Convert.ToString(cols[i].GetColumnSize() * rd.v);
				}

						 // An extra-info entry "RealDbDataSourceDataType" overrides the data type
						 // chosen by the factory.
						 string requireDataType = (string) col.GetExtraInfo("RealDbDataSourceDataType");
				if (requireDataType != null)
				{
					definition.DataType = requireDataType;
				}

				// When rd.ash is 1, the key flags are cleared, so the created table has no key
				// columns.
				if (rd.ash == 1)
				{
					definition.IsKey = false;
				}
				definitions.Add(definition);
			}

			SqlCreateTableStatement cts = new SqlCreateTableStatement((Dialect) null);
			cts.SetTable(st1);
			cts.SetColumnDefinition(definitions);

			// The DDL text comes from the "Sqlite" builder, is parsed into a SQLQuery and is
			// logged at level 4 before it runs.
			SQLQuery query = new SQLQuery(SqlParser.Parse(SqlBuilder.CreateBuilder("Sqlite").Build(cts)), 1);

			this.LogQuery(logger, 4, query.GetQuery(), null);

			IDataStatement stmt1 = null;
			IResultSet irs = null;
			try
			{
				stmt1 = connection.CreateStatement(query);
				irs = connection.ExecuteQuery(stmt1, new QueryParameterCollection(), 0);
			}
			finally
			{
				// Close errors are swallowed, so a failing close does not replace an exception
				// thrown by the execution.
				if (irs != null)
				{
					try
					{
						irs.Close();
					}
					catch (Exception)
					{
					}
				}
				if (stmt1 != null)
				{
					try
					{
						stmt1.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			// Returns the SqlTable it was given; ResolveColumns uses it to read the new columns.
			return st1;
		}

		/// <summary>
		/// Drops the specified table.
		/// </summary>
		protected internal virtual void DropTable(SqlTable st1)
		{
			// Built with the default builder, unlike CreateTable, which names the "Sqlite"
			// builder.
			SqlDropStatement tds = new SqlDropStatement((Dialect) null);
			tds.SetTable(st1);

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(tds);

			SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);

			this.LogQuery(logger, 4, query.GetQuery(), null);

			IDataStatement stmt1 = null;
			IResultSet irs = null;

			try
			{
				stmt1 = connection.CreateStatement(query);
				irs = connection.ExecuteQuery(stmt1, new QueryParameterCollection(), 0);
			}
			finally
			{
				if (irs != null)
				{
					try
					{
						irs.Close();
					}
					catch (Exception)
					{
					}
				}
				if (stmt1 != null)
				{
					try
					{
						stmt1.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Alters the destination table to enable the existing table having columns in cols.
		/// </summary>
		protected internal virtual bool SyncSchema(SqlTable st1, ColumnInfo[] cols, ColumnInfo[] exists, ConnectionSettings rd)
		{
			// With either array null, nothing is changed and false is returned.
			if (cols == null || exists == null)
			{
				return false;
			}
			// Each entry of cols is looked up in exists by alias and then by name. NotFound holds
			// the entries of cols with no counterpart in exists, Matches holds the pairs that
			// differ, and Unmatched comes from the exists entries left over.
			ColumnMatchResult nus = AlignSchema(cols, exists, rd);

			bool bRet = false;

			// If the provider reports asr, all missing columns are added in one AddColumns call,
			// and the log names only the first; otherwise each column gets its own statement.
			// Either way rd.C(2) must hold, or a schema-modified error is thrown.
			if (connection.GetCache().asr && nus.NotFound.Length != 0)
			{
				if ((logger != null))
				{
					logger.Log(RealDbDataAccess.api, LogEntry2.MetaCache.WithChannel(connection.GetUserName()), "Column [{0}] can't be found in the cache.", nus.NotFound[0].GetColumnAlias());
				}

				if (!rd.C(2))
				{
					throw ErrorFactory.Y("", "Unable to cache data. The table schema has been modified.");
				}

				try
				{
					AddColumns(st1, nus.NotFound, rd.v);
					if ((logger != null))
					{
						logger.Log(RealDbDataAccess.api, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "The column [{0}] has been added to the schema.", nus.NotFound[0].GetColumnAlias());
					}

					bRet = true;
				}
				catch (Exception t)
				{
					if ((logger != null))
					{
						logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Unable to add the column [{0}] to the schema. {1}", nus.NotFound[0].GetColumnAlias(), StringUtil.sw(t));
					}

					throw;
				}
			}
			else
			{
				foreach (ColumnInfo ci in nus.NotFound)
				{
					if ((logger!= null))
					{
						logger.Log(RealDbDataAccess.api, LogEntry2.MetaCache.WithChannel(connection.GetUserName()), "Column [{0}] can't be found in the cache.", ci.GetColumnAlias());
					}

					if (!rd.C(2))
					{
						throw ErrorFactory.Y("", "Unable to cache data. The table schema has been modified.");
					}

					try
					{
						AddColumns(st1, new ColumnInfo[] {ci}, rd.v);
						if ((logger != null))
						{
							logger.Log(RealDbDataAccess.api, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "The column [{0}] has been added to the schema.", ci.GetColumnAlias());
						}

						bRet = true;
					}
					catch (Exception ignore)
					{
						if ((logger != null))
						{
							logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Unable to add the column [{0}] to the schema. {1}", ci.GetColumnAlias(), StringUtil.sw(ignore));
						}
						throw;
					}
				}
			}

			// Each differing pair is handled in turn: option 4 renames the column if rd.C(8)
			// holds, option 2 changes the type if rd.C(32) holds, and option 1 alone changes the
			// size if rd.C(16) holds. A missing permission only logs a skip, while a failed
			// statement is logged and rethrown.
			foreach (ColumnMapping fo in nus.Matches)
			{
				if (fo.HasOption(4))
				{
					if ((logger!= null))
					{
						logger.Log(RealDbDataAccess.api, LogEntry2.MetaCache.WithChannel(connection.GetUserName()), "Column name [{0}] does not match the name [{1}] found in the cache.", fo.SourceColumn.GetColumnAlias(), fo.TargetColumn.GetColumnName());
					}

					if (!rd.C(8))
					{
						if (logger != null)
						{
							logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Skip the rename operation for column [{0}].", fo.TargetColumn.GetColumnName());
						}
						// This also skips the type and size checks for this pair.
						continue;
					}
					else
					{
						try
						{
							RenameColumn(st1, fo.TargetColumn, fo.SourceColumn);
							if ((logger != null))
							{
								logger.Log(RealDbDataAccess.api, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "The column [{0}] has been modify from the schema.", fo.SourceColumn.GetColumnAlias());
							}

							bRet = true;
						}
						catch (Exception t)
						{
							if ((logger != null))
							{
								logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Unable to modify the column [{0}] from the schema. {1}", fo.SourceColumn.GetColumnAlias(), StringUtil.sw(t));
							}

							throw;
						}
					}

				}

				if (fo.HasOption(2))
				{
					if ((logger != null))
					{
						logger.Log(RealDbDataAccess.api, LogEntry2.MetaCache.WithChannel(connection.GetUserName()), "Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).", fo.SourceColumn.GetColumnAlias(), fo.SourceColumn.GetDataType(), fo.TargetColumn.GetDataType());
					}

					if (!rd.C(32))
					{
						if (logger != null)
						{
							logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Skip the data type alteration for column [{0}].", fo.TargetColumn.GetColumnName());
						}

					}
					else
					{
						try
						{
							this.AlterColumnType(st1, fo.TargetColumn, fo.SourceColumn, rd.v);
							if ((logger != null))
							{
								logger.Log(RealDbDataAccess.api, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "The column [{0}] data type has been modified from the schema.", fo.SourceColumn.GetColumnAlias());
							}

							bRet = true;
						}
						catch (Exception t)
						{
							if ((logger != null))
							{
								logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Unable to modify the column [{0}] data type from the schema. {1}", fo.SourceColumn.GetColumnAlias(), StringUtil.sw(t));
							}
							throw;
						}
					}
				}
				else if (fo.HasOption(1))
				{
					if ((logger != null))
					{
						logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.MetaCache.WithChannel(connection.GetUserName()), "Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).", fo.SourceColumn.GetColumnAlias(), fo.SourceColumn.GetColumnSize(), fo.TargetColumn.GetColumnSize());
					}

					if (!rd.C(16))
					{
						if (logger != null)
						{
							logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Skip the column size alteration for column [{0}].", fo.TargetColumn.GetColumnName());
						}
					}
					else
					{
						try
						{
							this.AlterColumnType(st1, fo.TargetColumn, fo.SourceColumn, rd.v);
							if ((logger != null))
							{
								logger.Log(RealDbDataAccess.api, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "The column [{0}] size has been modify from the schema.", fo.SourceColumn.GetColumnAlias());
							}

							bRet = true;
						}
						catch (Exception t)
						{
							if ((logger != null))
							{
								logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Unable to modify the column [{0}] size from the schema. {1}", fo.SourceColumn.GetColumnAlias(), StringUtil.sw(t));
							}
							throw;
						}
					}
				}
			}
			// Leftover cache columns are dropped only with rd.C(4).
			foreach (ColumnInfo ci in nus.Unmatched)
			{
				if ((logger != null))
				{
					logger.Log(RealDbDataAccess.api, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Column [{0}] in the cache can't be found from the schema.", ci.GetColumnName());
				}

				if (!rd.C(4))
				{
					if ((logger != null))
					{
						logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Skip the drop column operation for column [{0}].", ci.GetColumnName());
					}
				}
				else
				{
					try
					{
						DropColumn(st1, ci);
						bRet = true;
						if ((logger != null))
						{
							logger.Log(RealDbDataAccess.api, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "The column [{0}] has been drop from the schema.", ci.GetColumnAlias());
						}
					}
					catch (Exception t)
					{
						if ((logger != null))
						{
							logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.MetaSchema.WithChannel(connection.GetUserName()), "Unable to drop the column [{0}] from the schema. {1}", ci.GetColumnAlias(), StringUtil.sw(t));
						}
						throw;
					}
				}
			}

			// The return value is true for adds, renames, type and size changes and drops, so the
			// caller rereads the columns after any of them.
			return bRet;
		}

		/// <summary>
		/// Performs add new column to the specified existing table.
		/// </summary>
		protected internal virtual void AddColumns(SqlTable st1, ColumnInfo[] cols, int nMultiPle)
		{
			// Needs a table and at least one column.
			if ((st1 == null) || (cols == null) || (cols.Length == 0))
			{
				throw new Exception("Lack of table name or the column information for adding column.");
			}

			SqlCollection<SqlColumnDefinition> cods = new SqlCollection<SqlColumnDefinition>();
			foreach (ColumnInfo col in cols)
			{
				SqlColumnDefinition sql = ColumnDefinitionFactory.b(col);
				sql.IsNullable = true;
				// For type codes 16 and 23 a size of -1 becomes int.MaxValue, and any other size
				// is multiplied by nMultiPle; for example, 100 with a multiple of 2 gives "200".
				if ((col.GetDataType() == 16) || (col.GetDataType() == 23))
				{
					if (col.GetColumnSize() == -1)
					{
						sql.ColumnSize = Convert.ToString(int.MaxValue);
					}
					else
					{
						sql.ColumnSize = Convert.ToString(col.GetColumnSize() * nMultiPle);
					}
				}

				cods.Add(sql);
			}

			AddColumnAction aca = new AddColumnAction(cods, false, false);
					SqlAlterTableStatement astm = new SqlAlterTableStatement(false, aca);
			astm.SetTable(st1);

			SQLQuery query = new SQLQuery(SqlParser.Parse(SqlBuilder.CreateBuilder("Sqlite").Build(astm)), 1);

			this.LogQuery(logger, 4, query.GetQuery(), null);

			IDataStatement stmt = null;
			IResultSet irs = null;

			try
			{
				stmt = connection.CreateStatement(query);
				irs = connection.ExecuteQuery(stmt, new QueryParameterCollection(), 0);
			}
			finally
			{
				if (irs != null)
				{
					try
					{
						irs.Close();
					}
					catch (Exception)
					{
					}
				}
				if (stmt != null)
				{
					try
					{
						stmt.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Widens a decimal definition: the larger integer digits and the larger scale are kept, up to
		/// precision 38, so old (18,4) and new (10,2) give (18,4).
		/// </summary>
		protected static void WidenDecimal(SqlColumnDefinition definition, ColumnInfo existBefore, ColumnInfo cur)
		{
			// Another trace: old (38,0) and new (10,6) give a scale of 6 and integer digits of 38
			// and 4, so 38 + 6 = 44, which is capped to 38; the result (38,6) keeps only 32
			// integer digits.
			int scale = existBefore.GetScale() > cur.GetScale() ? existBefore.GetScale() : cur.GetScale();
			int digitsBefore = existBefore.GetPrecision() - existBefore.GetScale();
			int digitsCur = cur.GetPrecision() - cur.GetScale();
			int precision = (digitsBefore > digitsCur ? digitsBefore : digitsCur) + scale;
			if (precision > 38)
			{
				precision = 38;
			}
			// Only values that exceed cur's own values are written, so otherwise the factory's
			// values from cur stay in place.
			if ((precision > cur.GetPrecision()))
			{
				definition.ColumnSize = Convert.ToString(precision);
			}
			if ((scale > cur.GetScale()))
			{
				definition.Scale = Convert.ToString(scale);
			}
		}

		/// <summary>
		/// Alters the destination table by changing data type to one of the existing columns in the table.
		/// </summary>
		/// <param name="st1"> destination table name. </param>
		/// <param name="existBefore"> column information of cache. </param>
		/// <param name="cur"> compared column.
		///  </param>
		protected internal virtual void AlterColumnType(SqlTable st1, ColumnInfo existBefore, ColumnInfo cur, int nMultiple)
		{
			// Needs a table and both columns.
			if (st1 == null || (existBefore == null) || (cur == null))
			{
				throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
			}

			SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
			SqlColumnDefinition definition = ColumnDefinitionFactory.b(cur);
			// The definition comes from cur but keeps the existing column's name, so the ALTER
			// targets the column already in the table.
			definition.ColumnName = existBefore.GetColumnName();

			// Type codes 16 and 23 take a multiplied size, and type code 7 is widened by
			// WidenDecimal; other types keep the factory's definition.
			if (cur.GetDataType() == 16 || (cur.GetDataType() == 23))
			{
				definition.ColumnSize = Convert.ToString(cur.GetColumnSize() * nMultiple);
			}
			else if (cur.GetDataType() == 7)
			{
				WidenDecimal(definition, existBefore, cur);
			}

			definitions.Add(definition);

			AlterColumnAction aca = new AlterColumnAction(definitions);
			SqlAlterTableStatement astm = new SqlAlterTableStatement((Dialect) null);
			astm.SetTable(st1);
			astm.SetAlterTableAction(aca);

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(astm);

			SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);

			this.LogQuery(logger, 4, query.GetQuery(), null);

			IDataStatement stmt = null;
			IResultSet irs = null;

			try
			{
				stmt = connection.CreateStatement(query);
				irs = connection.ExecuteQuery(stmt, new QueryParameterCollection(), 0);
			}
			finally
			{
				if (irs != null)
				{
					try
					{
						irs.Close();
					}
					catch (Exception)
					{
					}
				}
				if (stmt != null)
				{
					try
					{
						stmt.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Alters the destination table by changing column name to one of
		/// the existing columns in the table.
		/// </summary>
		/// <param name="st1"> destination table name. </param>
		/// <param name="existBefore"> column information of cache. </param>
		/// <param name="cur"> compared column. </param>
		protected internal virtual void RenameColumn(SqlTable st1, ColumnInfo existBefore, ColumnInfo cur)
		{
			// Renames the column from existBefore's name to cur's alias. Unlike the other DDL
			// methods here, the query is not passed to LogQuery.
			if (st1 == null || (existBefore == null) || (cur == null))
			{
				throw new Exception("Lack of the table name or the column information for changing column name.");
			}

			SqlColumn column = new SqlGeneralColumn(existBefore.GetColumnName());
			SqlColumn columnRename = new SqlGeneralColumn(cur.GetColumnAlias());
			ReNameColumnAction action = new ReNameColumnAction(column, columnRename);
			SqlAlterTableStatement astm = new SqlAlterTableStatement((Dialect) null);
			astm.SetTable(st1);
			astm.SetAlterTableAction(action);

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(astm);

			SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);

			IDataStatement stmt = null;
			IResultSet irs = null;

			try
			{
				stmt = connection.CreateStatement(query);
				irs = connection.ExecuteQuery(stmt, new QueryParameterCollection(), 0);
			}
			finally
			{
				if (irs != null)
				{
					try
					{
						irs.Close();
					}
					catch (Exception)
					{
					}
				}
				if (stmt != null)
				{
					try
					{
						stmt.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Drops the specified column in the specified destination table.
		/// </summary>
		protected internal virtual void DropColumn(SqlTable st1, ColumnInfo col)
		{
			// The drop needs only the column name, so the definition carries nothing else.
			string sName = col.GetColumnName();
			if (st1 == null || StringUtil.IsNullOrEmpty(sName))
			{
				throw new Exception("Lack of the table name or the column name for dropping column.");
			}

			SqlColumnDefinition scd = new SqlColumnDefinition();
			SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
			definitions.Add(scd);
			scd.ColumnName = sName;

			DropColumnAction dca = new DropColumnAction(definitions, false);
			SqlAlterTableStatement astm = new SqlAlterTableStatement(false, dca);
			astm.SetTable(st1);

			SQLQuery query = new SQLQuery(SqlParser.Parse(SqlBuilder.CreateBuilder("Sqlite").Build(astm)), 1);

			this.LogQuery(logger, 4, query.GetQuery(), null);

			IDataStatement stmt = null;
			IResultSet irs = null;

			try
			{
				stmt = connection.CreateStatement(query);
				irs = connection.ExecuteQuery(stmt, new QueryParameterCollection(), 0);
			}
			finally
			{
				if (irs != null)
				{
					try
					{
						irs.Close();
					}
					catch (Exception)
					{
					}
				}
				if (stmt != null)
				{
					try
					{
						stmt.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Checks the equality of the 2 types. e.g. If the destination column has
		/// an INTEGER type and the source column is BIGINT, the destination type
		/// should be altered to make sure that all the values in the source table
		/// could be inserted to the destination columns without an exception.
		/// 
		/// 2 is returned if the source type is wider than the cached type of the
		/// same family, otherwise 0.
		/// </summary>
		/// <param name="curBefore"> type from the cache </param>
		/// <param name="cur"> source data type </param>
		/// <returns> 2 if the type should be altered, otherwise 0. </returns>
		protected internal virtual int CompareDataTypes(ColumnInfo curBefore, ColumnInfo cur)
		{
			// Returns 2 only when the two codes differ, both sit in the same list, and curBefore's
			// code appears later in it. For example, curBefore 12 with cur 10 gives indexes 3 > 1,
			// so 2; curBefore 8 with cur 15 in the list [15, 8] gives 1 > 0, so 2. Codes from
			// different lists, or equal codes, give 0.
			int i1 = curBefore.GetDataType();
			int i2 = cur.GetDataType();

			// The lists are built once per instance and kept for later calls.
			if (null == stNumber)
			{
				stNumber = new ItemList2<int>();
				stNumber.Add(2);
				stNumber.Add(10);
				stNumber.Add(11);
				stNumber.Add(12);
			}
			if (null == stFloat)
			{
				stFloat = new ItemList2<int>();
				stFloat.Add(15);
				stFloat.Add(8);
			}

			if (i1 != i2)
			{
				if (stNumber.Contains(i1) && stNumber.Contains(i2))
				{
					if (IsWider(i1, i2, stNumber))
					{
						return 2;
					}
				}
				else if (stFloat.Contains(i1) && stFloat.Contains(i2))
				{
					if (IsWider(i1, i2, stFloat))
					{
						return 2;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Checks and returns the size status of the compared column to the
		/// column in the cache. 1 is returned when the size, precision or scale
		/// of the cache column exceeds that of the source column and the type
		/// does not ignore it, otherwise 0.
		/// </summary>
		protected internal virtual int GetSizeChangeKind(ColumnInfo curBefore, ColumnInfo cur, int nMultiple, DataTypeInfo2 tti)
		{
			// Only equal type codes are compared. For codes 16 and 23, a known curBefore size
			// above cur's size divided by nMultiple gives 1; for example, 60 against 200 / 4 = 50
			// gives 1. A tti whose Y is set turns this into 0, and for the other codes tti.p does
			// the same. Code 7 compares precision and scale, 6 and 17 scale, and 8 and 15
			// precision.
			int i1 = curBefore.GetDataType(), i2 = cur.GetDataType();
			if (i1 == i2)
			{
				switch (i1)
				{
				case 16:
				case 23:
					if (curBefore.GetColumnSize() != -1 && (curBefore.GetColumnSize() > (cur.GetColumnSize() / nMultiple)))
					{
						if (tti != null && tti.Y)
						{
							return 0;
						}

						return 1;
					}
					break;
				case 7:
					if (curBefore.GetPrecision() > cur.GetPrecision() || (curBefore.GetScale() > cur.GetScale()))
					{
						if (tti != null && tti.p)
						{
							return 0;
						}

						return 1;
					}
					break;
				case 6:
				case 17:
					if (curBefore.GetScale() > cur.GetScale())
					{
						if (tti != null && tti.p)
						{
							return 0;
						}
						return 1;
					}
					break;
				case 8:
				case 15:
					if (curBefore.GetPrecision() > cur.GetPrecision())
					{
						if (tti != null && tti.p)
						{
							return 0;
						}
						return 1;
					}
					break;
				default:
					break;
				}
			}

			return 0;
		}

		/// <summary>
		/// Checks the effect of the compared column to the column in the specified
		/// cache. e.g. Change the column size to be bigger, alter the type, change
		/// the column name or ... etc.
		/// </summary>
		protected internal virtual ColumnMapping MatchColumn(ColumnInfo curBefore, ColumnInfo cur, ConnectionSettings rd)
		{
			// Option bits are OR-ed together, so a rename with a type change gives 4 | 2 = 6.
			int nRet = 0;
			string sName = curBefore.GetColumnName(), sAlias = curBefore.GetColumnAlias();
			string sAlterName = cur.GetColumnName();

			// Bit 4 is set when curBefore's alias differs from cur's name but curBefore's name
			// equals it under rd.x; for example, name "id", alias "Id2" and cur name "id" give 4.
			if (!TableHelper.ValuesEqual(sAlias, sAlterName, rd.x))
			{
				if (TableHelper.ValuesEqual(sName, sAlterName, rd.x))
				{
					nRet |= 4;
				}
			}
					DataTypeInfo2 tti = null;
			string sName1 = null;

			sName1 = RealDbDataAccess.GetDbTypeName(cur.GetDataType());
			// A failed lookup of the provider type is ignored and leaves tti null, so the
			// comparisons below then run without a type to suppress them.
			try
			{
				bool bUnsigned = StringUtil.Id((string) cur.GetExtraInfo("IsUnsigned"), false);
				tti = connection.FindDataType(sName1, cur.GetColumnSize(), cur.GetPrecision(), cur.GetScale(), bUnsigned);
			}
			catch (Exception)
			{

			}

			// When the provider type's asl is 2, the type and size comparisons are skipped, and
			// only the rename bit can be set.
			if (!(tti != null && tti.asl == 2))
			{
				nRet |= this.CompareDataTypes(curBefore, cur);
				nRet |= GetSizeChangeKind(curBefore, cur, rd.v, tti);
			}
			return (new ColumnMapping(curBefore, cur, nRet));
		}

		/// <summary>
		/// Prints the message to the logger, the level of the message output is specified in nLevel.
		/// </summary>
		protected internal void LogMessage(int nLevel, ILogModule module, string sMessage, params object[] messages)
		{
			// Does nothing when no logger was given.
			if ((logger != null))
			{
				logger.Log(nLevel, module, sMessage, messages);
			}
		}

		/// <summary>
		/// Creates the string with the specified Query parameters.
		/// </summary>
		/// <param name="pms"> Query parameters for the query. </param>
		/// <returns> the Query parameter as string. </returns>
		protected internal static string BuildQueryArgs(QueryParameterCollection pms)
		{
			// Unnamed parameters are called p1, p2 and so on by position, and the counter also
			// advances for named ones; for example, a named "a" with value 1 followed by an
			// unnamed null gives "a='1',p2='NULL'". A null collection gives an empty string.
			TextBuffer sb = new TextBuffer();
			if (pms != null)
			{
				int count = 1;
				foreach (QueryParameter pm in pms)
				{
					if (sb.GetLength() > 0)
					{
						sb.Append(",");
					}

					string key = pm.GetName() == null ? "p" + count : pm.GetName();
					string value = pm.GetValueAsString();
					if (value == null)
					{
						value = "NULL";
					}
					sb.Append(key).Append("=").Append("'").Append(value).Append("'");
					count++;
				}
			}
			return (sb.ToString());
		}

		/// <summary>
		/// Logs the executed cache query with the specified level.
		/// </summary>
		protected internal void LogQuery(ILogger msg, int nLevel, SqlParser parser, QueryParameterCollection pms)
		{
			// Logs through the msg argument rather than the logger field. The Args part is added
			// only for a non-empty argument string, and every call in this class passes null
			// parameters.
			if (null != msg && null != parser)
			{
				TextBuffer sb = new TextBuffer();
				sb.Append(MessageCatalog.Format("Executing cache query: [{0}]", new object[] { parser.GetOriginal() }));
				string args = BuildQueryArgs(pms);
				if (!StringUtil.IsNullOrEmpty(args))
				{
					sb.Append(" ").Append(MessageCatalog.Format("Args: [{0}].", new object[] { args }));
				}
				msg.Log(nLevel, LogEntry2.MetaCache.WithChannel(connection.GetUserName()), sb.ToString());
			}
		}

		/// <summary>
		/// Gets the corrected replication state, which determines what a secondary
		/// sync should actually do instead of overwriting everything.
		/// </summary>
		private int GetCorrectedState(ILogger logger, SqlTable table, ReplicationState no, int nState, ConnectionSettings rd)
		{
			// Under rd.V the result is 3 when rd.ask holds, and 1 otherwise.
			if (rd.V)
			{
				if (rd.ask)
				{
					return 3;
				}
				nState = 1;
				return nState;
			}

			// For actions 1 and 2: a table created or truncated in this run gives 3 unless rd.o
			// holds. A table with no key column gives 3 unless the connection's asm is set, rd.W
			// is 1 and rd.asi is non-empty. Otherwise rd.ase gives 6. Other actions pass through
			// unchanged.
			if (nState == 1 || nState == 2)
			{
				if (no.tableCreated || no.truncated)
				{
					if (!rd.o)
					{
						return 3;
					}
				}

				bool hasKey = false;
				// no.columns is already set by MapRow when this runs.
				foreach (ColumnInfo ci in no.columns)
				{
					if (ci.GetIsKey())
					{
						hasKey = true;
						break;
					}
				}

				if (!hasKey)
				{
					if (!connection.capabilities.asm || rd.W != 1 || rd.asi == null || rd.asi.Length == 0)
					{
						if (logger != null)
						{
							logger.Log(RealDbDataAccess.api, LogEntry2.SqlTransaction.WithChannel(connection.GetUserName()), "Optimize the action to Insert Only since there's no primary key found in the table '{0}'", table.GetFullName('[', ']'));
						}
						return 3;
					}
				}

				if (rd.ase)
				{
					return 6;
				}
			}
			return nState;
		}

		/// <summary>
		/// Compares the cache columns with the source columns and collects the columns
		/// that can't be found, the columns that differ and the remaining source columns.
		/// </summary>
		private ColumnMatchResult AlignSchema(ColumnInfo[] cisDestination, ColumnInfo[] cisSource, ConnectionSettings rd)
		{
			ItemList2<ColumnInfo> cisMissed = new ItemList2<ColumnInfo>();
			ItemList2<ColumnMapping> fos = new ItemList2<ColumnMapping>();
			ColumnInfoCollection ica = new ColumnInfoCollection(cisSource);

			foreach (ColumnInfo ci in cisDestination)
			{
				// The alias is tried first and the name second, both compared under rd.x.
				int nIndex = TableHelper.FindColumnIndex(cisSource, ci.GetColumnAlias(), rd.x);
				if (nIndex == -1)
				{
					nIndex = TableHelper.FindColumnIndex(cisSource, ci.GetColumnName(), rd.x);
				}
				if (nIndex > -1)
				{
					ColumnInfo tmpCi = cisSource[nIndex];
					ColumnMapping fo = MatchColumn(ci, tmpCi, rd);
					// The matched entry of the second array is passed to ica.R, so Unmatched is
					// built from the entries that were never matched.
					ica.R(tmpCi);
					// Pairs without differences are left out of Matches.
					if (fo.Options > 0)
					{
						fos.Add(fo);
					}
				}
				else
				{
					cisMissed.Add(ci);
				}
			}

			return new ColumnMatchResult(){NotFound = cisMissed.T(), Matches = fos.T(), Unmatched = ica.GetCount()};
		}

		/// <summary>
		/// Determines the mode that to use.
		/// </summary>
		private RowWriterBase CreateWriter(ConnectionSettings rd, int nState)
		{
			// Under rd.b(2) the writer follows the action code, and any code outside 1 to 6
			// throws. Under rd.b(4) the code is ignored, and rd.V alone chooses the writer. With
			// neither flag set, the method throws.
			if (rd.b(2))
			{
				switch (nState)
				{
				case 1:
					return new TempTableWriter(connection, logger, batchSize);
				case 6:
					return new CdcTempTableWriter(connection, logger, batchSize);
				case 2:
					return new UpsertRowWriter(connection, logger, batchSize);
				case 3:
					return new DirectInsertWriter(connection, logger, batchSize);
				case 4:
					return new TempTableInsertWriter(connection, logger, batchSize);
				case 5:
					return new UpdateDuplicateWriter(connection, logger, batchSize);
				default:
					throw new Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
				}
			}
			else if (rd.b(4))
			{
				if (rd.V)
				{
					return new TempTableWriter(connection, logger, batchSize);
				}
				else
				{
					return new DeleteWriter(connection, logger, batchSize);
				}
			}
			else
			{
				throw new Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
			}
		}

		/// <summary>
		/// Make spaces for the missed columns if it's required.
		/// </summary>
		private ColumnInfo[] ExpandColumns(ColumnInfo[] cols, ColumnInfo[] exists, ConnectionSettings rd)
		{
			// Computes the column list the cache would have after the changes that SyncSchema
			// would make, under the same rd.C flags, without running any DDL. With no cache
			// columns, or with both rd.b(1) and rd.C(1), the list is built from the source columns
			// instead.
			if (exists == null || exists.Length == 0)
			{
				return this.BuildDestinationColumns(cols);
			}

			if (rd.b(1) && rd.C(1))
			{
				return this.BuildDestinationColumns(cols);
			}

			ColumnMatchResult nu = AlignSchema(cols, exists, rd);
			ColumnInfoCollection ica = new ColumnInfoCollection(exists);
			foreach (ColumnInfo ci in nu.NotFound)
			{
				// As in SyncSchema, a missing column is an error unless rd.C(2) holds.
				if (!rd.C(2))
				{
					throw ErrorFactory.Y("", "Unable to cache data. The table schema has been modified.");
				}

				ica.f(ci);
			}

			foreach (ColumnMapping fo in nu.Matches)
			{
				int nLength;

					if (fo.HasOption(4))
				{
					if (!rd.C(8))
					{
						continue;
					}
					ColumnInfo col = fo.TargetColumn;
					int nJ = ica.i(col);
					if (nJ > -1)
					{
						// The entry is replaced with a copy built from the TargetColumn's own
						// values.
						ica.w(nJ, ColumnInfo.CreateFrom(col, col.GetOrdinal(), col.GetCatalogName(), col.GetSchemaName(), col.GetTableName(), col.GetTableAlias(), col.GetColumnName(), col.GetColumnAlias(), col.GetDataType(), col.GetBinaryDataType(), col.GetColumnSize(), col.GetPrecision(), col.GetScale(), col.GetIsDbGenerated(), col.GetIsOwnedByDB(), col.GetIsHidden(), col.GetIsNullable(), col.GetIsReadonly(), col.GetIsKey(), col.GetIsAutoIncrement(), col.GetDescription(), col.GetReference()));
					}
				}
				// For type codes 16 and 23 the length is multiplied, for example 30 × rd.v of 3 =
				// 90; other types keep the raw size.
				if (fo.SourceColumn.GetDataType() == 16 || (fo.SourceColumn.GetDataType() == 23))
				{
					nLength = (fo.SourceColumn.GetColumnSize() * rd.v);
				}
				else
				{
					nLength = (fo.SourceColumn.GetColumnSize());
				}

				// A type change takes the type, precision, scale and length from SourceColumn; a
				// size-only change keeps the type and replaces only the length.
				if (fo.HasOption(2))
				{
					if (rd.C(32))
					{
						ColumnInfo col = fo.TargetColumn;
						int nJ = ica.i(col);
						if (nJ > -1)
						{
							ica.w(nJ, ColumnInfo.CreateFrom(col, col.GetOrdinal(), col.GetCatalogName(), col.GetSchemaName(), col.GetTableName(), col.GetTableAlias(), col.GetColumnName(), col.GetColumnAlias(), fo.SourceColumn.GetDataType(), fo.SourceColumn.GetBinaryDataType(), nLength, fo.SourceColumn.GetPrecision(), fo.SourceColumn.GetScale(), col.GetIsDbGenerated(), col.GetIsOwnedByDB(), col.GetIsHidden(), col.GetIsNullable(), col.GetIsReadonly(), col.GetIsKey(), col.GetIsAutoIncrement(), col.GetDescription(), col.GetReference()));
						}
					}
				}
				else if (fo.HasOption(1) && rd.C(16))
				{
					ColumnInfo col = fo.TargetColumn;
					int nJ = ica.i(col);
					if (nJ > -1)
					{
						ica.w(nJ, ColumnInfo.CreateFrom(col, col.GetOrdinal(), col.GetCatalogName(), col.GetSchemaName(), col.GetTableName(), col.GetTableAlias(), col.GetColumnName(), col.GetColumnAlias(), col.GetDataType(), col.GetBinaryDataType(), nLength, col.GetPrecision(), col.GetScale(), col.GetIsDbGenerated(), col.GetIsOwnedByDB(), col.GetIsHidden(), col.GetIsNullable(), col.GetIsReadonly(), col.GetIsKey(), col.GetIsAutoIncrement(), col.GetDescription(), col.GetReference()));
					}
				}
			}

			// Leftover columns are passed to ica.R only when rd.C(4) holds.
			foreach (ColumnInfo ci in nu.Unmatched)
			{
				if (rd.C(4))
				{
					ica.R(ci);
				}
			}

			return ica.GetCount();
		}

		/// <summary>
		/// Checks if cur comes after curBefore in the specified list of types.
		/// </summary>
		/// <param name="cur"> source data type </param>
		/// <param name="curBefore"> data type in the cache </param>
		/// <param name="list"> the ordered list of types. </param>
		/// <returns> true if cur comes after curBefore. </returns>
		private bool IsWider(int cur, int curBefore, ItemList2<int> list)
		{
			int after = list.IndexOf(cur);
			int before = list.IndexOf(curBefore);
			if (after > before)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Generates the destination table schema from the column information,
		/// using the data types of the cache provider.
		/// </summary>
		/// <param name="cis"> the column information retrieved from source. </param>
		/// <returns> destination table column information. </returns>
		private ColumnInfo[] BuildDestinationColumns(ColumnInfo[] cis)
		{
			// Each output column takes the column alias over the column name and the table alias
			// over the table name, and gets its type code from the provider type that FindDataType
			// finds.
			ColumnInfo[] rer = new ColumnInfo[cis.Length];

			for (int i = 0; i < cis.Length; i++)
			{
				ColumnInfo precision = cis[i];

				string sRealName = precision.GetColumnAlias() == null ? precision.GetColumnName() : precision.GetColumnAlias();
				string sTableName = precision.GetTableAlias() == null ? precision.GetTableName() : precision.GetTableAlias();

				int nColumnSize = -1;
						string sName = null;
				sName = RealDbDataAccess.GetDbTypeName(precision.GetDataType());
				bool bUnsigned = StringUtil.Id((string) precision.GetExtraInfo("IsUnsigned"), false);
				DataTypeInfo2 tti = connection.FindDataType(sName, precision.GetColumnSize(), precision.GetPrecision(), precision.GetScale(), bUnsigned);
				string[] iss = RealDbDataAccess.GetTypeArguments(tti, precision.GetColumnSize(), precision.GetPrecision(), precision.GetScale());

				int nPrecision, nScale;
				// When the size argument is "MAX", size, precision and scale all become -1.
				// Otherwise iss[1] fills both size and precision and iss[2] fills scale, with -1
				// as the default; for example, "20" and "4" give size 20, precision 20 and scale
				// 4.
				if (StringUtil.Iq("MAX", iss[1]))
				{
					nColumnSize = -1;
					nPrecision = -1;
					nScale = -1;
				}
				else
				{
					nColumnSize = StringUtil.Kh(iss[1], -1);
					nPrecision = StringUtil.Kh(iss[1], -1);
					nScale = (!StringUtil.IsNullOrEmpty(iss[2]) ? StringUtil.Kh(iss[2], -1) : -1);
				}

				// The extra info is a flat list of key and value pairs, so each value is written
				// at the index right after its key, or both are appended when the key is absent.
				ItemList2<string> extraInfoList = (ItemList2<string>)(List<string>) (object) InfoUtilities.CloneExtraInfo(precision);
				int nFound = extraInfoList.IndexOf("SystemDataType");
				if (nFound > -1)
				{
					extraInfoList.n(nFound + 1, tti.G);
				}
				else
				{
					extraInfoList.Add("SystemDataType");
					extraInfoList.Add(tti.G);
				}

				nFound = extraInfoList.IndexOf("IsUnsigned");
				if(nFound > -1)
                {
									extraInfoList.n(nFound + 1, RealDbDataAccess.IsUnsignedType(tti.X) + "");
				}
				else
                {
					extraInfoList.Add("IsUnsigned");
					extraInfoList.Add(RealDbDataAccess.IsUnsignedType(tti.X) + "");
				}

				rer[i] = new ColumnInfo(precision.GetOrdinal(), precision.GetCatalogName(), precision.GetSchemaName(), sTableName, sRealName, tti.f(), precision.GetBinaryDataType(), nColumnSize, nPrecision, nScale, precision.GetIsDbGenerated(), precision.GetIsOwnedByDB(), precision.GetIsHidden(), precision.GetIsNullable(), precision.GetIsReadonly(), precision.GetIsKey(), precision.GetIsAutoIncrement(), precision.GetDescription(), precision.GetReference(), extraInfoList);
			}

			return (rer);
		}

		/// <summary>
		/// Checks if the metadata contains the columns those are for the history mode.
		/// </summary>
		/// <param name="ci1"> the metadata needs to be checked. </param>
		/// <returns> true if in contains. </returns>
		private bool HasHistoryColumns(ColumnInfo[] ci1)
		{
			// One of the three history column names is enough to return true.
			for (int i = 0; i < ci1.Length; i++)
			{
				string sColName = ci1[i].GetColumnName();
				if (StringUtil.Iq(sColName, "_cdatasync_start") || StringUtil.Iq(sColName, "_cdatasync_end") || StringUtil.Iq(sColName, "_cdatasync_active"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Discards the read-only columns that are neither keys nor listed, and makes
		/// the remaining not nullable columns nullable.
		/// </summary>
		private ColumnInfo[] FilterReadOnlyColumns(ColumnInfo[] cis, string[] schemaReadOnlyColumns, ILogger logger)
		{
			// Key columns and names in schemaReadOnlyColumns are kept as they are even when
			// read-only. Other read-only columns are dropped with a log entry, non-nullable
			// columns are copied with nullable set to true, and order is kept. For example, a
			// read-only key id, a read-only computed column and a not-null name give id and a
			// nullable copy of name. A null input is returned as is.
			if (cis == null)
			{
				return cis;
			}

			ItemList2<ColumnInfo> list = new ItemList2<ColumnInfo>();
			for (int i = 0; i < cis.Length; i++)
			{
				ColumnInfo c = cis[i];
				if (c.GetIsKey() || StringUtil.Im(schemaReadOnlyColumns, c.GetColumnName()))
				{
					list.Add(c);
				}
				else if (c.GetIsReadonly())
				{
					if (logger != null)
					{
						logger.Log(RealDbDataAccess.api, "Discard the readOnly column: " + c.GetColumnName(), "");
					}
				}

				else if (!c.GetIsNullable())
				{
					list.Add(ColumnInfo.CreateFrom(c, c.GetOrdinal(), c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableAlias(), c.GetColumnName(), c.GetColumnAlias(), c.GetDataType(), c.GetBinaryDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetIsDbGenerated(), c.GetIsOwnedByDB(), c.GetIsHidden(), true, c.GetIsReadonly(), c.GetIsKey(), c.GetIsAutoIncrement(), c.GetDescription(), c.GetReference()));
				}
				else
				{
					list.Add(c);
				}
			}

			return (list.T(typeof(ColumnInfo)));
		}
		/// <summary>
		/// Result of AlignSchema, read by SyncSchema and ExpandColumns.
		/// </summary>
		internal sealed class ColumnMatchResult
		{
			public ColumnInfo[] NotFound;
			public ColumnInfo[] Unmatched;
			public ColumnMapping[] Matches;
		}

		/// <summary>
		/// State shared by MapRow, ResolveColumns, TruncateTable, GetCorrectedState and
		/// TransferWithUpdates during one run.
		/// </summary>
		internal sealed class ReplicationState
		{
			/// <summary>
			/// Set by ResolveColumns (a rename backup) or by TruncateTable (a merge backup); MapRow
			/// drops it after a run without errors, and TransferWithUpdates restores it on a
			/// failure.
			/// </summary>
			public BackupStrategy backup = null;
			public ColumnInfo[] columns = null;
			/// <summary>
			/// One entry per source column: an index into columns, or -1 for a source column that
			/// is not mapped.
			/// </summary>
			public int[] ordinalMap = null;
			public bool tableExists = false;
			/// <summary>
			/// Set when ResolveColumns creates the table; it prevents truncation and can turn the
			/// action into 3.
			/// </summary>
			public bool tableCreated = false;
			/// <summary>
			/// Set only after TruncateTable deletes the rows without error.
			/// </summary>
			public bool truncated = false;
		}
	}
}
