/*
 * Executes an updategram. The XML from the parsed statement is split into sync blocks, each row
 * change becomes SQL with converted parameter values, and the affected rows are summed. A sync
 * with one row runs as its own command, while a sync with several rows is queued on a batch
 * operation that runs after that sync. Errors are collected per sync, labelled with its 1-based
 * number, and thrown together at the end; otherwise the total goes to ResultSetBuilder.ApplyLimit.
 * Validation and wrapping are empty overrides.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Statement object which executes the sync blocks of an updategram.
	/// </summary>
	internal sealed class UpdategramStatement : SqlStatementExecutor
	{
		protected internal override void ValidateStatement()
		{
		}

		protected internal override IResultSet WrapResultSet(IResultSet rs)
		{
			return rs;
		}

		protected internal override IResultSet ExecuteCore()
		{
			IBatchOperationMgr batchStmt = null;
			SyncScriptParser xmlStr = new SyncScriptParser(Parser.GetXml().GetXmlString());
			TextBuilder errors = new TextBuilder();
			int syncCounter = 1;
			SyncBlock[] syncBlocks = xmlStr.GetSyncs();
			// Several syncs are allowed unless the enablemultiplesyncs property turns them off.
			if (syncBlocks.Length > 1 && !IsMultipleSyncsEnabled())
			{
				throw ErrorFactory2.CreateException("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.");
			}
			int nRowsAffected = 0;
			// One case-rules converter is reused for every parameter value.
			ConnectionTypeConverter cnvFac = Connection.GetCaseRules();

			foreach (SyncBlock oneSync in syncBlocks)
			{
				try
				{
					// A single-row sync gets its SQL built for the connection's dialect and runs
					// through ExecuteSingle.
					if (oneSync.GetCount() == 1)
					{
						int i = 0;
						RowChangeBuilder syncBlock = oneSync.GetBlock(i);
						SqlBuilder b = SqlBuilder.CreateBuilder(GetConnection().GetDialect());
						string query = syncBlock.ToSql(b);
						ItemList<ColumnValue> diffGramDataItr = syncBlock.parameters;
						// The shared Parameters collection is cleared and refilled for each row,
						// so it holds only the current row's values.
						Parameters.Clear();
						ItemEnumerator2<ColumnValue> qpItr = diffGramDataItr.Iterator();
						try
						{
							while (qpItr.MoveNext())
							{
								ColumnValue ss2 = qpItr.Current;
								// The column's type name, kept in extra, becomes a type code that
								// drives the value conversion.
								int typeVal = SqlMetadataHelpers.TypeNameToCode(ss2.extra);
								object value = cnvFac.ConvertValue(ss2.value, typeVal, 0);
								Parameters.Add(new QueryParameter(ss2.column, value));
							}
						}
						finally
						{
							if (qpItr != null)
							{
								((System.IDisposable)qpItr).Dispose();
							}
						}
						IResultSet rs = null;
						try
						{
							rs = ExecuteSingle(query, Parameters);
							// Only positive counts are added, so a negative count cannot lower the
							// total.
							if (rs.GetRowsAffected() > 0) nRowsAffected += rs.GetRowsAffected();
						}
						finally
						{
							if (rs != null)
							{
								rs.Close();
							}
						}
					}
					else
					{
						for (int ssp = 0; ssp < oneSync.GetCount(); ssp++)
						{
							// Each row's SQL is generated with ToSql without a builder and then
							// parsed again.
							SqlParser sql = EvdeFen.Sql.SqlParser.Parse(oneSync.GetBlock(ssp).ToSql());
							if (batchStmt == null)
							{
								// The batch is created from the first multi-row statement and then
								// kept for all later rows and syncs.
								batchStmt = Connection.CreateBatchOperation(sql.GetStatement());
							}
							ItemList<ColumnValue> diffGramDataItr = oneSync.GetBlock(ssp).parameters;
							Parameters.Clear();
							ItemEnumerator2<ColumnValue> qpItr = diffGramDataItr.Iterator();
							try
							{
								while (qpItr.MoveNext())
								{
									ColumnValue ss2 = qpItr.Current;
									int typeVal = SqlMetadataHelpers.TypeNameToCode(ss2.extra);
									object value = cnvFac.ConvertValue(ss2.value, typeVal, 0);
									Parameters.Add(new QueryParameter(ss2.column, value));
								}
							}
							finally
							{
								if (qpItr != null)
								{
									((System.IDisposable)qpItr).Dispose();
								}
							}
							batchStmt.AddBatch(sql, Parameters);
						} // for every block
					}
				}
				catch (System.Exception ex2)
				{
					// A failure stops the rest of this sync but is only recorded; later syncs
					// still run, and any queued batch still executes.
					if (errors.Length() > 0)
					{
						errors.Append(System.Environment.NewLine);
					}
					errors.Append("Sync[" + syncCounter + "]: " + StringUtil2.ExceptionMessage(ex2));
				}

				// Execute the batch
				if (batchStmt != null)
				{
					int[] results = (int[])batchStmt.ExecuteBatch();
					if (results != null)
					{
						for (int i = 0; i < results.Length; ++i)
						{
							// A batch entry with its own error is reported instead of counted.
							System.Exception ex = (System.Exception)batchStmt.GetBatchError(i);
							if (ex == null)
							{
								nRowsAffected += results[i];
							}
							else
							{
								if (errors.Length() > 0)
								{
									errors.Append(System.Environment.NewLine);
								}
								errors.Append("Sync[" + syncCounter + "]: " + StringUtil2.ExceptionMessage(ex));
							}
						} // for(int i = 0; i < results.length; ++i)
					} // if(results != null)
				}
				++syncCounter;
			} // for every sync block
			// All collected messages, one per line, are thrown together after every sync has run.
			if (errors.Length() > 0)
			{
				throw ErrorFactory2.CreateException("ExecutionException", "Updategrams error: {0}", errors.ToString());
			}

			return new ResultSetBuilder(Connection, null).ApplyLimit(nRowsAffected).GetResultSet();
		}

		private IResultSet ExecuteSingle(string query, QueryParameterCollection parameters)
		{
			return new CommandBuilder().Create(Connection, 1, query).ExecuteQuery2(parameters);
		}

		private bool IsMultipleSyncsEnabled()
		{
			string flagProperty = Connection.GetConnectionProperty("enablemultiplesyncs");
			// An absent or empty property means true; otherwise ParseBool decides, with false as
			// its fallback.
			bool flag = true;
			if (flagProperty != null && flagProperty.Length > 0)
			{
				flag = StringUtil2.ParseBool(flagProperty, false);
			}
			return flag;
		}
	}
}
