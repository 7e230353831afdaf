/*
 * Collects rows of parameter values for one parsed REST SQL statement and runs them as a batch
 * through a batch operation manager taken from the connection settings. Callers set values with
 * SetParameterValue, call AddBatch once per row, then call ExectueBatch. AddBatch stores the
 * current parameter collection in BatchGroups, which splits rows into groups of at most the
 * configured batch size. Execution sends each group on its own and joins the update counts in row
 * order. OnExecuted then clears the groups and the parameter map, so the next round rebuilds them
 * from the statement.
 */
using OAuthClient;
using EvdeFen.Sql;
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace System.Data.CData.REST
{
	/// <summary> Represents a single REST batch statement.</summary>

	public class RESTBatchCommand : IDisposable 
	{
		private const int TypeForwardOnly = 1;
		private const int CreateLocalDbInstruction = 4;
		private const int SubtypeDateTime = 0;
		private const int SubtypeDate = 1;
		private const int SubtypeTime = 2;
		/// <summary>
		/// Error codes passed to RestErrorMessages: 240 when there is no connection or settings
		/// object, 201 when the settings report not connected, and 500 to wrap execution failures.
		/// </summary>
		private const int InvalidConnectionCode = 240;
		private const int NotConnectedCode = 201;
		private const int BatchExecuteFailedCode = 500;

		private RESTCommand _command;
		private RESTConnection _providerrestConnection;
		private RESTTransaction transaction;
		private IBatchOperationMgr _batchOperationMgr;
		private AdoStatement _adoStatement;

		private BatchGroups _batchGroups;
		private int _batchSize;
		private Hashtable _paramMap;

		private QueryParameterCollection _parameterCollection = new QueryParameterCollection();
		/// <summary>
		/// A value of -1 means no timeout was set, so a newly created statement keeps its own
		/// default.
		/// </summary>
		private int _commandTimeout = -1;

		private VariableDictionary<string, string> _contextVariables = new VariableDictionary<string, string>();

		/// <summary>
		/// BatchCommand Constructor.
		/// </summary>
		/// <param name="command">A REST Command.</param>
		public RESTBatchCommand(RESTCommand command)
		{
			this._command = command;

			this._providerrestConnection = command.Connection;
			// The connection is checked before InitializeStatement, because that method reads the
			// statement factory and settings from the connection.
			VerifyConnectionPresentAndOpen();

			InitializeStatement();

			var props = _providerrestConnection.GetConnectionSettings();
			// The batch size is read only when the source does not resolve it. Otherwise it stays
			// 0, and BatchGroups then puts every row into a single group.
			if (!props.GetBoolean(DbOptions.SourceResolvesBatchSize, false))
				_batchSize = props.GetInteger("BatchSize", 0);
		}

		~RESTBatchCommand()
		{
			try
			{
				// Exceptions are swallowed here because a finalizer must not throw.
				Dispose(true);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Gets or sets the Wait time (in seconds) after which the  command execution should be terminated.
		/// </summary>
		///
		/// <returns>The CommandTimeout value.
		///</returns>
		public int CommandTimeout
		{
			get { return _commandTimeout; }
			set
			{
				_commandTimeout = value;
				// The timeout is pushed to an existing statement right away. A statement created
				// later gets it in InitializeStatement.
				if (_adoStatement != null)
				{
					_adoStatement.SetQueryTimeout(_commandTimeout);
				}
			}
		}

		/// <summary>
		/// Sets the Context Variable.
		/// </summary>
		/// <param name="variableName">variable Name.</param>
		/// <param name="variableValue">Variable Value.</param>
		public void SetContextVariable(string variableName, string variableValue)
		{
			// Keys are lowercased, so names that differ only in case map to the same key.
			_contextVariables.Add(variableName.ToLower(), variableValue);
		}

		protected DbTransaction DbTransaction
		{
			get { return Transaction; }
			set { Transaction = (RESTTransaction)value; }
		}

		/// <summary>
		/// Gets or sets the Transaction object
		/// </summary>
		/// <returns>A DbTransaction instance.</returns>
		public RESTTransaction Transaction
		{
			get { return transaction; }
			set { transaction = value; }
		}

		/// <summary>
		/// Set the parameter value for the selected Database Connection.
		/// </summary>
		/// <param name="paramName">Name of the parameter.</param>
		/// <param name="paramValue">Value of the parameter.</param>
		/// <param name="paramType">Type of the parameter.</param>
		public void SetParameterValue(string paramName, Object paramValue, DbType paramType)
		{
			// Builds the name-to-position map and a null-filled collection on first use, or again
			// after OnExecuted has reset the map.
			InitializeParamMap();

			int jdbcType = (int)paramType;
			// For DbType.Object the type code comes from the value's runtime type, so an int
			// passed as Object is coded as the DbType that ProviderUtilities maps int to.
			if (paramType == DbType.Object && paramValue != null)
				jdbcType = (int)ProviderUtilities.ToDbType(paramValue.GetType());

			if (paramValue is DateTime)
			{
				DateTime dtparam = (DateTime)paramValue;
				// modifies the date to be the same (instant is the same).
				if (_providerrestConnection != null)
				{
					bool useLocalTime = _providerrestConnection.GetConnectionSettings().Options.UseLocalTime;

					// With UseLocalTime on, local and unspecified values are converted to UTC.
					// With it off, UTC values are converted to local time. A value already in the
					// wanted kind is left as is.
					if (useLocalTime && dtparam.Kind != DateTimeKind.Utc)
					{
						// This fixes an issue that the driver would convert the value to local time incorrectly
						dtparam = dtparam.ToUniversalTime();
					}
					else if (!useLocalTime && dtparam.Kind == DateTimeKind.Utc)
					{
						dtparam = dtparam.ToLocalTime();
					}
				}
				// modifies the date to be the same (instant is the same).
				paramValue = new DateParser(dtparam);

			}
			else if (paramValue is TimeSpan)
			{
				// The TimeSpan ticks are added to TimeConstants.TimeZeroTicks, which turns the
				// duration into a DateTime that DateParser can hold, and the result is marked with
				// the time subtype.
				paramValue = new DateParser(new DateTime((((TimeSpan)paramValue).Ticks) + TimeConstants.TimeZeroTicks));
				((DateParser)paramValue).SetSubtype(SubtypeTime);
			}
			else if (paramValue is Byte[])
			{
				paramValue = new MemoryStream((byte[])paramValue);
			}
			else if (paramValue is Stream)
			{
				paramValue = (BinaryValue)paramValue;
			}
			else if (paramValue == DBNull.Value)
			{
				paramValue = null;
			}

			// A DateTime, Date or Time paramType overrides the subtype set above. For example, a
			// TimeSpan passed with DbType.DateTime ends up with the DateTime subtype.
			if (paramValue is DateParser)
			{
				if (DbType.DateTime == paramType)
				{
					((DateParser)paramValue).SetSubtype(SubtypeDateTime);
				}
				else if (DbType.Date == paramType)
				{
					((DateParser)paramValue).SetSubtype(SubtypeDate);
				}
				else if (DbType.Time == paramType)
				{
					((DateParser)paramValue).SetSubtype(SubtypeTime);
				}
			}

			QueryParameter qp = new QueryParameter(paramName, jdbcType, paramValue);
			if (!StringUtil2.IsUnnamedParameter(paramName))
			{
				// The leading '@' is stripped so the name matches the keys stored by
				// InitializeParamMap.
				paramName = paramName[0] == '@' ? paramName.Substring(1) : paramName;
			}
			// A named parameter goes into its statement position. If "id" maps to index 2 and the
			// collection holds one entry, two nulls are appended before index 2 is set. Names not
			// in the map, including unnamed ones, are appended in call order.
			if (_paramMap.Contains(paramName))
			{
				int paramIndex = (int)_paramMap[paramName];
				while (_parameterCollection.Size() <= paramIndex)
				{
					_parameterCollection.Add(null);
				}
				_parameterCollection.Set(paramIndex, qp);
			}
			else
			{
				_parameterCollection.Add(qp);
			}
		}

		/// <summary>
		/// Add SQL statement to this batch.
		/// </summary>
		public void AddBatch() 
		{
			if (_batchGroups == null)
			{
				// The batch size is fixed when the first row is added.
				_batchGroups = new BatchGroups(_batchSize);
			}
			try
			{
				_batchGroups.AddParameters(_parameterCollection);
			}
			finally
			{
				// A new collection replaces the current one instead of clearing it, because
				// BatchGroup stores the collection reference it was given. The new collection is
				// pre-filled with one null per mapped name, so the next row can set named
				// parameters by index.
				if (_paramMap != null && _paramMap.Count != 0)
				{
					int parameterCount = _paramMap.Count;
					_parameterCollection = new QueryParameterCollection(parameterCount);
					for (int i = 0; i < parameterCount; i ++)
					{
						_parameterCollection.Add(null);
					}
				}
				else
				{
					_parameterCollection = new QueryParameterCollection();
				}
			}
		}

		/// <summary>
		/// Executes the batch of SQL statements.
		/// </summary>
		/// <returns>An array of update counts containing one element for each
		/// command in the batch.</returns>
		public int[] ExectueBatch() 
		{
			int[] updateResults;

			VerifyConnectionPresentAndOpen();
			// The statement is not re-initialized here. The manager is created on first use from
			// the statement that is already parsed.
			InitializeBatch();

			// The result array is sized to the total number of rows added across all groups.
			int totalCount = _batchGroups.GetTotalCount();
			updateResults = new int[totalCount];
			Exception lastError = null;
			try
			{
				int rowCount = 0;
				bool firstGroup = true;
				LinkedList<BatchGroup> batchGroups = _batchGroups.GetBatchGroups();
				// Each group is drained into the manager and executed as its own round trip. For
				// example, with a batch size of 2 and 5 rows, three executions return 2, 2 and 1
				// counts.
				while (batchGroups.Count > 0)
				{
					LinkedList<QueryParameterCollection> parameterCollections = batchGroups.First.Value.GetParameterCollections();
					int size = parameterCollections.Count;
					while (parameterCollections.Count > 0)
					{
						_batchOperationMgr.AddBatch(_adoStatement.StatementProperties, _adoStatement.GetStatement(), parameterCollections.First.Value);
						parameterCollections.RemoveFirst();
					}
					batchGroups.RemoveFirst();
					if (_batchOperationMgr is SqlBatchManager)
						((SqlBatchManager)_batchOperationMgr).SetAllowRows(firstGroup);
					int[] results = _batchOperationMgr.ExecuteBatch();
					// Errors for individual rows do not stop the loop. Only the last one is kept
					// and thrown after every group has run.
					for (int i = 0; i < results.Length; i++)
					{
						Exception result = _batchOperationMgr.GetBatchError(i);
						if (result != null)
						{
							lastError = result;
						}
					}
					// clear batch since _batchOperationMgr may be reused
					_batchOperationMgr.ClearBatch();

					// Counts are copied at the offset of the group's first row, so updateResults
					// stays in row order across groups.
					Array.Copy(results, 0, updateResults, rowCount, results.Length);
					rowCount += size;
					firstGroup = false;
				}
			}
			catch (Exception err)
			{
				// Exceptions whose inner exception is already a DbException are rethrown
				// unchanged. Anything else is wrapped with code 500.
				if (err.InnerException is DbException)
				{
					throw;
				}
				throw RestErrorMessages.BuildRestException(
					BatchExecuteFailedCode,
					ErrorFactory.FormatMessage("Execute batch command failed.", new object[] { err.Message }),
					err);
			}
			finally
			{
				// Runs on success and on failure, so a failed batch still leaves no queued rows,
				// groups or parameter map behind.
				this.OnExecuted();
			}

			if (lastError != null)
			{
				throw RestErrorMessages.BuildRestException(
					BatchExecuteFailedCode,
					ErrorFactory.FormatMessage("Execute batch command failed.", new object[] { lastError.Message }),
					lastError);
			}

			return updateResults;
		}

		/// <summary>
		/// Releases the resources of memory used by this statement
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Releases the resources of memory used by this statement
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			try
			{
				this.Close();
			}
			catch
			{
			}

			// Suppressing finalization after Close means the finalizer does not close the
			// statement a second time.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Closes Statement and releases condition resources.
		/// </summary>
		public void Close() 
		{
			if (_adoStatement != null)
			{
				_adoStatement.Close();
			}

			if (_batchGroups != null)
			{
				_batchGroups.Clear();
			}

			if (_parameterCollection != null)
			{
				_parameterCollection.Clear();
			}
		}

		private void VerifyConnectionPresentAndOpen()
		{
			if (_providerrestConnection == null || _providerrestConnection.GetConnectionSettings() == null)
			{
				throw RestErrorMessages.CreateRestException(InvalidConnectionCode);
			}

			if (!_providerrestConnection.GetConnectionSettings().IsConnected())
			{
				throw RestErrorMessages.CreateRestException(NotConnectedCode);
			}
		}

		private void InitializeStatement()
		{
			StatementFactory compiler = _providerrestConnection.GetStatementFactory();
			IConnection props = _providerrestConnection.GetConnectionSettings();
			string sql = this._command.CommandText;

			// The statement is created once. It is rebuilt only when CommandText differs from the
			// statement's original text, and then the stored timeout is applied again.
			if (_adoStatement == null)
			{
				_adoStatement = compiler.CreateStatement(props, TypeForwardOnly, sql);
				if (CommandTimeout != -1)
				{
					_adoStatement.SetQueryTimeout(CommandTimeout);
				}
			}
			else
			{
				var statement = _adoStatement.GetStatement();
				if (sql != null && !sql.Equals(statement.GetOriginal()))
				{
					_adoStatement.Close();
					_adoStatement = compiler.CreateStatement(props, TypeForwardOnly, sql);
					if (CommandTimeout != -1)
					{
						_adoStatement.SetQueryTimeout(CommandTimeout);
					}
				}
				else if (_adoStatement.GetConnection() != props)
				{
					_adoStatement.SetConnection(props);
				}
			}
			// Context variables are reapplied on every call, so variables set after construction
			// take effect the next time parameters are mapped.
			_adoStatement.SetContextVariables(_contextVariables);
		}

		private void InitializeBatch()
		{
			if (_batchOperationMgr == null)
			{
				_batchOperationMgr = _providerrestConnection.GetConnectionSettings().CreateBatchOperationMgr(_adoStatement.GetStatement().GetStatement());
			}
			// A manager that is BatchPreparable has its load state reset before each execution,
			// because the manager object is reused.
			if (_batchOperationMgr is BatchPreparable)
			{
				((BatchPreparable)_batchOperationMgr).ResetLoadState();
			}
			// When the statement's instruction flags include bit 4, the license is validated
			// before executing.
			if ((_adoStatement.GetInstructions() & CreateLocalDbInstruction) != 0)
			{
				_providerrestConnection.ValidateLicense();
			}
		}

		private void InitializeParamMap()
		{
			if (_paramMap == null)
			{
				_paramMap = new Hashtable();
				InitializeStatement();
				if (_adoStatement.GetStatement() != null && _adoStatement.GetStatement().GetStatement() != null)
				{
					SqlCollection<SqlValueExpression> paramList = _adoStatement.GetStatement().GetStatement().GetParameterList();
					// Each named parameter maps to its position i in the full list, unnamed ones
					// included. Hashtable.Add throws if the same stripped name appears twice.
					for (int i = 0; i < paramList.Count; i++)
					{
						string paramName = paramList.Get(i).GetParameterName();
						if (!StringUtil2.IsUnnamedParameter(paramName))
						{
							_paramMap.Add(paramName[0] == '@' ? paramName.Substring(1) : paramName, i);
						}
					}
				}
				if (_paramMap != null)
				{
					int parameterCount = _paramMap.Count;
					_parameterCollection = new QueryParameterCollection(parameterCount);
					for (int i = 0; i < parameterCount; i++)
					{
						_parameterCollection.Add(null);
					}
				}
			}
		}

		private void OnExecuted()
		{
			if (_batchOperationMgr != null)
			{
				_batchOperationMgr.ClearBatch();
			}

			if (_batchOperationMgr is SqlBatchManager)
			{
				((SqlBatchManager)_batchOperationMgr).SetAllowRows(true);
			}

			if (_batchGroups != null)
			{
				_batchGroups.Clear();
			}
			// Clearing the map makes the next SetParameterValue call rebuild it and call
			// InitializeStatement again.
			_paramMap = null;
		}

		private sealed class BatchGroups
		{
			private int batchSize;
			private LinkedList<BatchGroup> batchGroups = new LinkedList<BatchGroup>();

			public BatchGroups(int val)
			{
				batchSize = val;
			}

			public LinkedList<BatchGroup> GetBatchGroups()
			{
				return batchGroups;
			}

			public void AddParameters(QueryParameterCollection parameterCollection)
			{
				BatchGroup batchGroup;
				if (batchGroups.Count == 0)
				{
					batchGroup = new BatchGroup();
					batchGroup.AddParameters(parameterCollection);
					batchGroups.AddLast(batchGroup);
					return;
				}
				batchGroup = batchGroups.Last.Value;
                // A new group starts only when the size is positive and the last group is full.
                // For example, a size of 3 with 7 rows gives groups of 3, 3 and 1.
                if (batchSize > 0 && batchGroup.GetCount() >= batchSize)
				{
					batchGroup = new BatchGroup();
					batchGroup.AddParameters(parameterCollection);
					batchGroups.AddLast(batchGroup);
				}
				else
				{
					batchGroup.AddParameters(parameterCollection);
				}
			}

			public int GetTotalCount()
			{
				if (batchGroups.Count == 0)
				{
					return 0;
				}
				if (batchGroups.Count == 1)
				{
					return batchGroups.Last.Value.GetCount();
				}
				// Every group except the last holds exactly batchSize rows. With a size of 3 and
				// groups of 3, 3 and 1, the total is 3 × 2 + 1 = 7.
				return batchSize * (batchGroups.Count - 1) + batchGroups.Last.Value.GetCount();
			}

			public void Clear()
			{
				if (batchGroups != null)
				{
					batchGroups.Clear();
				}
			}
		}

		private sealed class BatchGroup
		{
			private LinkedList<QueryParameterCollection> parameterCollections = new LinkedList<QueryParameterCollection>();

			public LinkedList<QueryParameterCollection> GetParameterCollections()
			{
				return parameterCollections;
			}

			public void AddParameters(QueryParameterCollection parameterCollection)
			{
				parameterCollections.AddLast(parameterCollection);
			}

			public int GetCount()
			{
				return parameterCollections.Count;
			}
		}
	}
}
