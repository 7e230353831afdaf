namespace System.Data.CData.GoogleAnalytics{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using global::EvdeFen.Sql;
	using DataAccess;

	/// <summary>
	/// Represents an SQL statement or stored procedure that can be run against a GoogleAnalytics database.
	/// </summary>
	[Designer("System.Data.CData.GoogleAnalytics.GoogleAnalyticsCommandDesigner, System.Data.CData.GoogleAnalytics.Designer, Version=23.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public class GoogleAnalyticsCommand
		: CommandBase, IDbCommand, IDisposable, ICloneable 
	{
		internal UpdateRowSource updatedRowSource;

		private GoogleAnalyticsConnection providergoogleanalyticsConnection;
		private GoogleAnalyticsParameterCollection parameters = new GoogleAnalyticsParameterCollection();
		private GoogleAnalyticsTransaction transaction;
		
		private bool _designTimeVisible = true;
		private string _commandText = "";
		private int _commandType = (int)CommandType.Text;
		private int _commandTimeout;
		private QueryExecutor _adoStatement;
		private bool _pendingAsyncRequest;
		private Object SyncObject = new Object();
		private NonQueryEventHandler _nonQueryEvent;
		private ReaderQueryEventHandler _readerQueryEvent;
		
		private QueryParameterCollection _parameterCache = new QueryParameterCollection();
		private Dictionary<string, SqlParser> _sqlParsers;
		private KeyValueMap<string, string> _contextVariables = new KeyValueMap<string, string>();

		/// <summary>
		/// Initializes a new instance of the GoogleAnalyticsCommand class.
		/// </summary>
		public GoogleAnalyticsCommand()
			: this(null, null)
		{ }

		/// <summary>
		/// Initializes a new instance of the GoogleAnalyticsCommand class.
		/// </summary>
		/// <param name="commandText">The text of the command.</param>
		public GoogleAnalyticsCommand(string commandText)
			: this(commandText, null)
		{ }

    /// <summary>
    /// Initializes a new instance of the GoogleAnalyticsCommand class using another GoogleAnalyticsCommand.
    /// </summary>
		public GoogleAnalyticsCommand(GoogleAnalyticsCommand cmd)
      : this(cmd.CommandText, cmd.Connection)
    {
      CommandTimeout = cmd.CommandTimeout;
      CommandType = cmd.CommandType;
      DesignTimeVisible = cmd.DesignTimeVisible;
      Transaction = cmd.Transaction;
      UpdatedRowSource = cmd.UpdatedRowSource;
      
      // Each parameter is cloned, so changing one command's parameters does not affect the copy.
      foreach(GoogleAnalyticsParameter param in cmd.Parameters)
      {
        this.Parameters.Add(param.Clone());
      }
    }

		/// <summary>
		/// Initializes a new instance of the GoogleAnalyticsCommand class.
		/// </summary>
		/// <param name="commandText">The text of the command.</param>
		/// <param name="connection">A GoogleAnalyticsConnection that represents the connection to a GoogleAnalytics instance.</param>
		public GoogleAnalyticsCommand(string commandText, GoogleAnalyticsConnection connection)
			: this(commandText, connection, null)
		{ }

		/// <summary>
		/// Initializes a new instance of the GoogleAnalyticsCommand class.
		/// </summary>
		/// <param name="commandText">The text of the command.</param>
		/// <param name="connection">A GoogleAnalyticsConnection that represents the connection to a GoogleAnalytics instance.</param>
		/// <param name="transaction">The GoogleAnalyticsTransaction in which the GoogleAnalyticsCommand executes.</param>
		public GoogleAnalyticsCommand(string commandText, GoogleAnalyticsConnection connection, GoogleAnalyticsTransaction transaction)
		{
			_sqlParsers = new Dictionary<string, SqlParser>(StringComparer.Ordinal);
			
			Connection = connection;
			CommandText = commandText;
			Transaction = transaction;
		}

		/// <summary>
		/// Indicates or specifies the Transact-SQL statement or the name of the stored procedure to execute. The default is an empty string.
		/// </summary>
		public override string CommandText 
		{
			get { return _commandText; }
			set { _commandText = value; }
		}
		
		/// <summary>
		/// Indicates or specifies the DbConnection used by this connection.
		/// </summary>
		protected override DbConnection DbConnection 
		{
			get { return (DbConnection)providergoogleanalyticsConnection; }
			set { providergoogleanalyticsConnection = (GoogleAnalyticsConnection)value; }
		}
		
		public GoogleAnalyticsConnection Connection 
		{
			get { return providergoogleanalyticsConnection; }
			set { providergoogleanalyticsConnection = value; }
		}
		
		/// <summary>
		/// Indicates or specifies the wait time before terminating the attempt to execute a command and generating an error.
		/// </summary>
		public override int CommandTimeout
		{
			get { return _commandTimeout; }
			set
			{
				// An existing statement takes the new timeout at once; a statement created later
				// takes it on creation.
				_commandTimeout = value;
				if (_adoStatement != null)
				{
					_adoStatement.SetTimeoutValue(_commandTimeout);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating how the CommandText property is to be interpreted.
		/// </summary>
		public override CommandType CommandType 
		{
			get { return (CommandType)this._commandType; }
			set { _commandType = (int)value; }
		}
		
		/// <summary>
		/// Gets or sets the DbParameterCollection.
		/// </summary>
		protected override DbParameterCollection DbParameterCollection 
		{
			get { return Parameters; }
		}

		/// <summary>
		/// Gets the GoogleAnalyticsParameterCollection.
		/// </summary>
		public GoogleAnalyticsParameterCollection Parameters 
		{
			get { return parameters; }
		}

		/// <summary>
		/// Indicates or specifies whether the command object should be visible in a customized interface control. The default value is true.
		/// </summary>
		[DefaultValue(true)]
		[Browsable(false)]
		[DesignOnly(true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool DesignTimeVisible 
		{
			get { return _designTimeVisible; }
			set { _designTimeVisible = value; }
		}
		
		/// <summary>
		/// Indicates or specifies the transaction context in which the command executes.
		/// </summary>
		protected override DbTransaction DbTransaction 
		{
			get { return Transaction; }
			set { Transaction = (GoogleAnalyticsTransaction)value; }
		}
		
		/// <summary>
		/// Gets or sets the GoogleAnalyticsTransaction within which the GoogleAnalyticsCommand executes.
		/// </summary>
		public GoogleAnalyticsTransaction Transaction 
		{
			get { return transaction; }
			set { transaction = value; }
		}

		/// <summary>
		/// Indicates how changes made by the execution of this command are applied to all rows of the DataTable object being updated during an Update method call on the data adapter.
		/// </summary>
		public override UpdateRowSource UpdatedRowSource 
		{
			get { return updatedRowSource; }
			set { updatedRowSource = value; }
		}

		/// <summary>
		/// Attempts to cancels the execution of a GoogleAnalyticsCommand.
		/// </summary>
		public override void Cancel()
		{
			if (_adoStatement != null)
			{
				_adoStatement.Cancel();
			}
		}

		/// <summary>
		/// Creates a new parameter object.
		/// </summary>
		/// <returns>The new DbParameter object.</returns>
		protected override DbParameter CreateDbParameter()
		{
			return new GoogleAnalyticsParameter();
		}
		
		/// <summary>
		/// Creates a new instance of a GoogleAnalyticsParameter object.
		/// </summary>
		/// <returns> A GoogleAnalyticsParameter object.</returns>
		public new GoogleAnalyticsParameter CreateParameter()
		{
			return new GoogleAnalyticsParameter();
		}

		/// <summary>
		/// Executes a Transact-SQL statement possibly returning the number of records affected.
		/// </summary>
		/// <returns>Number of records affected.</returns>
		override public int ExecuteNonQuery()
		{
			return ExecuteNonQuery(CommandBehavior.Default);
		}
      	
		/// <summary>
		/// Executes the query, and returns the first column of the first row in the result set returned by the query. All other columns and rows are ignored.
		/// </summary>
		/// <returns>The first column of the first row in the result set.</returns>
		public override object ExecuteScalar()
		{
			// Returns null, not DBNull, when the query yields no rows.
			VerifyConnectionPresentAndOpen();
			using(DbDataReader res = ExecuteReader(CommandBehavior.SingleRow))
			{
				if (res.Read())
				{
					return res.GetValue(0);
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Initiates the asynchronous execution of the Transact-SQL statement.
		/// </summary>
		public IAsyncResult BeginExecuteNonQuery() { return BeginExecuteNonQuery(CommandBehavior.Default, null, null); }
		/// <summary>
		/// Initiates the asynchronous execution of the Transact-SQL statement.
		/// </summary>
		public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) { return BeginExecuteNonQuery(CommandBehavior.Default, callback, state); }
		
		/// <summary>
		/// Finishes asynchronous execution of a Transact-SQL statement.
		/// </summary>
		public int EndExecuteNonQuery(IAsyncResult asyncResult)
		{
			// The pending flag is cleared before EndInvoke, so it is cleared even when the
			// operation threw.
			lock (SyncObject)
			{ _pendingAsyncRequest = false; }
      
			return _nonQueryEvent.EndInvoke(asyncResult);
		}
		
		/// <summary>
		/// Sets the named context variable to the given value.
		/// </summary>
		/// <param name="variableName">The name of the context variable.</param>
		/// <param name="variableValue">The value of the context variable.</param>
		public void SetContextVariable(string variableName, string variableValue)
		{
			// Variable names are stored lowercased.
			_contextVariables.Add(variableName.ToLower(), variableValue);
		}

		/// <summary>
		/// Sends the CommandText to the Connection and builds a DbDataReader.
		/// </summary>
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return (DbDataReader)ExecuteDataReader(behavior);
		}

		/// <summary>
		/// Runs the statement and returns a reader whose rows are already fetched. A DbException
		/// wrapped in another exception is rethrown unchanged; any other failure is wrapped with
		/// error code 500.
		/// </summary>
		private GoogleAnalyticsDataReader ExecuteDataReader(CommandBehavior behavior)
		{
			VerifyConnectionPresentAndOpen();
			
			try
			{
				GoogleAnalyticsDataReader toReturn = null;

				// The connection is closed with the reader only when the caller asked for
				// CommandBehavior.CloseConnection. Otherwise the handler is null and closing the
				// reader leaves the connection open.
				EventHandler closeHandler = ((behavior & CommandBehavior.CloseConnection) != 0)
					? new EventHandler(OnDataReaderClosed)
					: null;
			
				_adoStatement.SetTimeout(ProviderHelpers.CommandBehaviorToInt(behavior));
			
				// Find the tablename to use as a key
				string keyName;
				// Readers are keyed by the alias of the resolved table. Statements with no
				// resolvable table share SqlDefaults.DefaultKey.
				if(_adoStatement.ResolveTableForParser() == null)
				{
					keyName = SqlDefaults.DefaultKey;
				}
				else
				{
					keyName = _adoStatement.ResolveTableForParser().GetAlias();
				}
			
				toReturn = new GoogleAnalyticsDataReader(_adoStatement.Execute(DeriveParameters()), keyName, ProviderHelpers.CommandBehaviorToInt(behavior));

				// A statement cancelled during Execute gets a fetch size of one, so the fetch
				// below pulls as little as possible.
				if (_adoStatement.IsCancelled())
				{
					toReturn.setFetchSize(1);
				}
			
				// Output parameters are filled in when the reader reaches a stored-procedure
				// result, not when Execute returns.
				toReturn.AddOutputResultFetchedHandler(new EventHandler(OnSPOutputResultFetched));
				toReturn.Closed += closeHandler;
				toReturn.SetSourceDateTimeFormats(this.Connection.GetMainDbAccess().GetDataTypeExtension());
				// Every row is fetched here, before the reader is handed back to the caller.
				toReturn.FetchAllRows();
				
				return toReturn;
			}
			catch(Exception ex)
			{
				if((ex.InnerException is DbException))
				{
					throw;
				}
				
				throw ExceptionFactory.Wrap(500, ErrorFactory.Format("Could not execute the specified command: {0}", new object[] { ex.Message }), ex);
			}
		}
		
		/// <summary>
		/// Executes a query.
		/// </summary>
		private int ExecuteNonQuery(CommandBehavior behavior)
		{
			VerifyConnectionPresentAndOpen();
			IResultSet res = null;
			try
			{
				_adoStatement.SetTimeout(ProviderHelpers.CommandBehaviorToInt(behavior));

				// execute the actual CDataStatement
				res = _adoStatement.Execute(DeriveParameters());

				if (res != null)
				{
					// The count is read before walking the results, because NextResult moves the
					// result set on.
					int rowsAffected = res.GetRowsAffected();

					// get any associated output parameters
					if (res is IMultipleResultSet)
					{
						IMultipleResultSet mres = (IMultipleResultSet)res;
						do
						{
							if (mres.IsSPResult())
								OnSPOutputResultFetched(mres, new EventArgs());
						}
						while (mres.NextResult());
					}
					else if (res is ISPResultSet)
					{
						OnSPOutputResultFetched(res, new EventArgs());
					}

					return rowsAffected;
				}
				else
				{
					return 0;
				}
			}
			catch(Exception ex)
			{
				if((ex.InnerException is DbException))
				{
					throw;
				}
				
				throw ExceptionFactory.Wrap(500, ErrorFactory.Format("Could not execute the specified command: {0}", new object[] { ex.Message }), ex);
			}
			finally
			{
				// The result set is always closed, even when execution throws.
				if (res != null)
				{
					res.Close();
				}

				// The statement is closed only when GetQuery2 returns null; otherwise it stays
				// open on the command.
				if (_adoStatement.GetQuery2() == null)
				{
					_adoStatement.Close();
				}
			}
		}

		/// <summary>
		/// Only one asynchronous operation may be pending per command; a second Begin call throws
		/// until the matching End call.
		/// </summary>
		private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state)
		{
			lock (SyncObject)
			{
				if (_pendingAsyncRequest)
				{
					throw ExceptionFactory.Create(500, ErrorFactory.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
				}
        
				_pendingAsyncRequest = true;
			}
      
			_nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
			return _nonQueryEvent.BeginInvoke(behavior, callback, state);
		}

		/// <summary>
		/// Sends the CommandText to the Connection and builds a SqlDataReader.
		/// </summary>
		/// <returns>A GoogleAnalyticsDataReader object.</returns>
		new public GoogleAnalyticsDataReader ExecuteReader()
		{
			// Any reader this command still has open is closed before a new one is created.
			if (this.DataReader != null && !this.DataReader.IsClosed)
			{
				this.DataReader.Close();
			}

			this.DataReader = base.ExecuteReader();

			return (GoogleAnalyticsDataReader)this.DataReader;
		}

		/// <summary>
		/// Sends the CommandText to the Connection and builds a DbDataReader using one of the CommandBehavior values.
		/// </summary>
		/// <param name="behavior">One of the CommandBehavior values.</param>
		/// <returns>An GoogleAnalyticsDataReader object.</returns>
		new public GoogleAnalyticsDataReader ExecuteReader(CommandBehavior behavior)
		{
			if (this.DataReader != null && !this.DataReader.IsClosed)
			{
				this.DataReader.Close();
			}

			this.DataReader = base.ExecuteReader(behavior);
			return (GoogleAnalyticsDataReader)this.DataReader;
		}

		/// <summary>
		/// Initiates an asynchronous execution with the specific behavior.
		/// </summary>
		/// <param name="behavior">The command behavior.</param>
		/// <returns>An IAsyncResult object instance.</returns>
		public IAsyncResult BeginExecuteReader(CommandBehavior behavior) { return BeginExecuteReader(null, null, behavior); }
		/// <summary>
		/// Initiates an asynchronous execution.
		/// </summary>
		/// <returns>An IAsyncResult object instance.</returns>
		public IAsyncResult BeginExecuteReader() { return BeginExecuteReader(null, null, CommandBehavior.Default); }
		/// <summary>
		/// Initiates an asynchrnous execution.
		/// </summary>
		/// <param name="callback">User-defined AsyncCallback delegate.</param>
		/// <param name="state">User-defined state object.</param>
		/// <returns>An IAsyncResult object instance.</returns>
		public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) { return BeginExecuteReader(callback, state, CommandBehavior.Default); }
		/// <summary>
		/// Initiates an asynchronous execution with the specified behavior.
		/// </summary>
		/// <param name="callback">User-defined AsyncCallback delegate.</param>
		/// <param name="state">User-defined state object.</param>
		/// <param name="behavior">The command behavior.</param>
		/// <returns>An IAsyncResult object instance.</returns>
		public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior)
		{
			lock (SyncObject)
			{
				if (_pendingAsyncRequest)
				{
					throw ExceptionFactory.Create(500, ErrorFactory.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
				}
        
			    _pendingAsyncRequest = true;
			}
      
      _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
      return _readerQueryEvent.BeginInvoke(behavior, callback, state);
		}
	
		/// <summary>
		/// Finishes execution of an asynchronously executing Transact-SQL statement.
		/// </summary>
		/// <param name="asyncResult">The pending asynchronous command request.</param>
		/// <returns>An GoogleAnalyticsDataReader object instance.</returns>
		public GoogleAnalyticsDataReader EndExecuteReader(IAsyncResult asyncResult)
		{
			lock (SyncObject)
			{ _pendingAsyncRequest = false; }
			
			return _readerQueryEvent.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Creates a prepared version of the command on the instance of the GoogleAnalytics.
		/// </summary>
		public override void Prepare()
		{
			if (this.Connection == null || this.Connection.State != ConnectionState.Open) 
				return;

			if (_adoStatement == null)
			{
				_adoStatement = providergoogleanalyticsConnection.CreateStatement(_commandType, _commandText);
				_adoStatement.SetTimeoutValue(_commandTimeout);
			}
			else
			{
				if(_commandText != null && !_commandText.Equals(_adoStatement.GetParser().GetOriginal()))
				{
					_adoStatement.Close();
					
					_adoStatement = providergoogleanalyticsConnection.CreateStatement(_commandType, _commandText);
					_adoStatement.SetTimeoutValue(_commandTimeout);
				}
			}

			_adoStatement.SetContextVariables(this._contextVariables);
			_adoStatement.PrepareStatement();
		}
		
    /// <summary>
    /// This method is currently unimplemented.
    /// </summary>
    public void BuildParameters()
    {
    }
		
		/// <summary>
		/// Gets a list of warnings that the provider encountered.
		/// </summary>
		/// <returns>A List that represents the warnings generated.</returns>
		public List<SQLWarning> GetWarnings()
		{
			List<SQLWarning> warnings = new List<SQLWarning>();
      
			ProviderConnection dbAccess = this.Connection.GetMainDbAccess();
			if (dbAccess != null)
			{
				// Warnings are gathered from every data access in the chain, starting at the
				// primary one.
				for (IDataAccess access = dbAccess.GetPrimaryAccess(); access != null; access = access.GetNext())
				{
					if (access is IWarningsSupport)
					{
						List<SQLWarning> newWarnings = ((IWarningsSupport)access).GetWarnings();
						if (newWarnings != null)
						{
							warnings.AddRange(newWarnings);
						}
					}
				}
			}
			
			return warnings;
		}
		
		/// <summary>
		/// Clears all warnings generated by the provider.
		/// </summary>
		public void ClearWarnings()
		{
			ProviderConnection dbAccess = this.Connection.GetMainDbAccess();
			if (dbAccess != null)
			{
				for (IDataAccess access = dbAccess.GetPrimaryAccess(); access != null; access = access.GetNext())
				{
					if (access is IWarningsSupport)
						((IWarningsSupport)access).ClearWarnings();
				}
			}
		}

		/// <summary>
		/// Parsed statements are cached per exact command text, so texts that differ only in case
		/// get separate parsers.
		/// </summary>
		internal override SqlParser GetSqlParser(string commandText)
		{
			string key = commandText;
			
			SqlParser sqlParser;
			if (_sqlParsers.TryGetValue(key, out sqlParser))
			{
				return sqlParser;
			}
			
			_sqlParsers.Add(key, SqlParser.Parse(commandText));
			return _sqlParsers[key];
		}

		internal override QueryExecutor GetCDataStatement()
		{
			return _adoStatement;
		}

		internal override Hashtable GetContextVariables()
		{
			return _contextVariables;
		}

		/// <summary>
		/// Fills Parameters from metadata. For stored procedures it uses the ProcedureParameters
		/// schema; for text commands it uses the parameters found in the parsed SQL. Existing
		/// parameters are cleared first in both cases.
		/// </summary>
		internal void FillDeriveParameters()
		{
			string sprocName = CommandText;
			// Null or empty CommandText fails before any lookup is made.
			if (string.IsNullOrEmpty(sprocName))
				throw ExceptionFactory.Create(500, ErrorFactory.Format("{0} property has not been initialized", new object[] { "CommandText" }));

			try
			{
				// get procedure schema information and fill the parameter collection to allow access to metadata afterwards.
				if (_commandType == (int)CommandType.StoredProcedure)
				{
					parameters.Clear();
					foreach(DataRow parameterSchema in Connection.GetSchema(SchemaCollectionNames.ProcedureParameters, new string[] { sprocName }).Rows)
					{
						// get parameter schema information
						string name = parameterSchema["PARAMETER_NAME"] as string;
						System.Type dataType = parameterSchema["PROVIDER_TYPE"] as System.Type;
						System.Data.DbType providerDataType = ProviderHelpers.ToDbType(dataType);
						GoogleAnalyticsParameter parameter = new GoogleAnalyticsParameter(name, providerDataType);
						
						string mode = parameterSchema["PARAMETER_MODE"] as string;
						ParameterDirection paramDirection = ParameterDirection.Input;
						// A null mode, or any mode other than OUT or INOUT, gives an Input
						// parameter.
						if (mode != null)
						{
							StringComparison ignoreCase = System.StringComparison.InvariantCultureIgnoreCase;
							if (mode.Equals("OUT", ignoreCase))
							{
								paramDirection = ParameterDirection.Output;
							}
							else if (mode.Equals("INOUT", ignoreCase))
							{
                                paramDirection = ParameterDirection.InputOutput;
							}
						}
						
						parameter.Direction = paramDirection;
						parameters.Add(parameter);
					}
				}
				else if (_commandType == (int)CommandType.Text)
				{
					// Prepare must run before the clear, because the parameters are taken from the
					// parser of the prepared statement.
					Prepare();
					parameters.Clear();

					if (_adoStatement != null && _adoStatement.GetParser() != null && _adoStatement.GetParser().GetStatement() != null)
					{
						SqlStatement statement = _adoStatement.GetParser().GetStatement();
						List<QueryParameter> pars = new List<QueryParameter>();
						SqlUtilities.CollectParameters(statement, pars);
						

						foreach (QueryParameter par in pars)
						{
							// A name used more than once in the SQL produces only one parameter.
							if (!this.parameters.Contains(par.GetName()))
							{
								GoogleAnalyticsParameter parameter = new GoogleAnalyticsParameter(par.GetName(), par.GetOriginalValue(), ProviderHelpers.ToDbTypeFromCode(par.GetDataType()));
								parameters.Add(parameter);
							}
						}	
					}
				}
			}
			catch (Exception e)
			{
				throw ExceptionFactory.Convert(e);
			}
		}

		/// <summary>
		/// Converts Parameters into the cached QueryParameterCollection that the statement executes
		/// with. The cache and its items are reused across calls and overwritten in place, so a
		/// returned collection is only valid until the next execution.
		/// </summary>
		internal override QueryParameterCollection DeriveParameters()
		{
			QueryParameterCollection collection = _parameterCache;
			GoogleAnalyticsParameterCollection sourceParameters = this.Parameters;
			
			// Parameters named with a leading "?" on a stored-procedure statement are reordered to
			// the procedure's own parameter order.
			if (_adoStatement is StoredProcedureStatement && this.Parameters.Count > 0 && 
				StringUtil.StartsWith(this.Parameters[0].GetParameterName(), "?", false))
			{
				ProcedureParameterCollection spParameters = ((StoredProcedureStatement)_adoStatement).GetAllParameters();
				int numParameters = spParameters.GetInfoList().GetSize();
				int[] paramPositionToPosition = new int[numParameters];

				for (int i = 0; i < numParameters; ++i)
				{
					SpParameterInfo spParameter = spParameters.GetParameter(i);
					paramPositionToPosition[i] = -1;
					for (int j = 0; j < this.Parameters.Count; ++j)
					{
						// The command parameter name is compared from its second character,
						// skipping the "?", against the procedure parameter name. For example,
						// "?id" matches procedure parameter "id".
						if (StringUtil.RegionMatches(this.Parameters[j].GetParameterName(), 1, spParameter.GetParameterName(), 0))
						{
							paramPositionToPosition[i] = j;
							break;
						}
					}
				}

				// Procedure parameters with no matching command parameter are left out, and so are
				// command parameters that match no procedure parameter. For example, with
				// procedure order (a, b, c) and Parameters ["?c", "?a"], the list becomes ["?a",
				// "?c"].
				sourceParameters = new GoogleAnalyticsParameterCollection();
				for (int i = 0; i < numParameters; ++i)
				{
					if (paramPositionToPosition[i] >= 0)
					{
						sourceParameters.Add(this.Parameters[paramPositionToPosition[i]]);
					}
				}
			}
			
			// Sized to every source parameter; each ReturnValue parameter then shrinks it by one,
			// because return values are read back and never sent.
			collection.SetSize(sourceParameters.Count);
			
			int queryParamsPosition = 0;
			foreach(GoogleAnalyticsParameter parameter in sourceParameters)
			{
				if (parameter.Direction == ParameterDirection.ReturnValue)
				{
					collection.SetSize(collection.Count-1);
					continue;
				}
				
				// Direction codes: 0 is input, 1 is output, 2 is input/output. ReturnValue never
				// reaches this point.
				int paramDirection = 1;
				switch(parameter.Direction)
				{
					case ParameterDirection.Input:      paramDirection = 0; break;
					case ParameterDirection.Output:     paramDirection = 1; break;
					case System.Data.ParameterDirection.InputOutput: paramDirection = 2; break;
				}
				
				object value = parameter.Value;
				if (parameter.Value is DateTime)
				{
					DateTime dt = (DateTime)parameter.Value;
					
					// adjust DateTime value to remove the Kind property
					// based on the ConvertDateTimeToGmt connection property.
					if (this.Connection != null)
					{
						// With ConvertDateTimeToGmt set, non-UTC values are sent as UTC.
						// Without it, UTC values are converted to local time. With no connection,
						// the value is sent as given.
						bool readStringBasedTimestampsKind = this.Connection.GetMainDbAccess().metadataSettings.convertDateTimeToGmt;
						
						if (readStringBasedTimestampsKind && dt.Kind != DateTimeKind.Utc)
						{
							dt = dt.ToUniversalTime();
						}
						else if (!readStringBasedTimestampsKind && dt.Kind == DateTimeKind.Utc)
						{
							dt = dt.ToLocalTime();
						}
					}
					
					value = new DateTimeValue(dt);
				}
				else if (parameter.Value is TimeSpan)
				{
					// Hours, minutes and seconds are taken from the span, so whole days are
					// dropped. The sub-second part is ticks within the second times 100. For
					// example, 0.25 s is 2,500,000 ticks, which becomes 250,000,000.
					if (GetUseMIRORELTime())
					{
						TimeSpan span = (TimeSpan)parameter.Value;
						value = TimeValue.FromHmsUnits(span.Hours, span.Minutes, span.Seconds, (int)(span.Ticks % TimeSpan.TicksPerSecond) * 100);
					}
					else
					{
						// Without the UseMIRORELTime option, a TimeSpan is sent as a time-typed date
						// value, offset from TypeNames.EpochTicks.
						value = new DateTimeValue(new DateTime(((TimeSpan)parameter.Value).Ticks + TypeNames.EpochTicks));
						((DateTimeValue)value).SetCDataType(2);
					}
				}
				else if (parameter.Value is DBNull)
				{
					value = null;
				}

				// Check the C data type of the parameter value and if the parameter's 
				if (value is DateTimeValue)
				{
					if (DbType.DateTime == parameter.DbType)
					{
						((DateTimeValue)value).SetCDataType(0);
					}
					else if (DbType.Date == parameter.DbType)
					{
						((DateTimeValue)value).SetCDataType(1);
					}
					else if (DbType.Time == parameter.DbType)
					{
						((DateTimeValue)value).SetCDataType(2);
					}
				}
				
				// If the value is not null then use the C data type of the
				// the actual value as the data type for the query parameter.
				// Otherwise continue to use the data type of the parameter.
				int parameterDataType = 13;
				// With DbType.Object, the type comes from the runtime type of the value. A null
				// value keeps the default unless the parameter's type was set explicitly.
				if (value != null)
				{
					parameterDataType = (int)(parameter.DbType == DbType.Object ? ProviderHelpers.ToDbType(value.GetType()) : parameter.DbType);
				}
				else if(parameter.IsTypeExplicit())
				{
					parameterDataType = (int)parameter.DbType;
				}
				
				// Items are created only the first time a position is used; later executions
				// update the existing item in place.
				QueryParameter item = collection.Get(queryParamsPosition);
				if (item == null)
				{
					// Stream values also carry the parameter Size.
					if (value is StreamWrapper)
					{
						item = new QueryParameter(parameter.GetUnprefixedName(), parameterDataType, paramDirection, (StreamWrapper)value, parameter.Size);
					}
					else
					{
						item = new QueryParameter(parameter.GetUnprefixedName(), parameterDataType, paramDirection, value);
					}
					
					collection.Set(queryParamsPosition, item);
				}
				else
				{
					item = collection.Get(queryParamsPosition);
					item.SetName(parameter.GetUnprefixedName());
					item.SetDataType(parameterDataType);
					item.SetDirection(paramDirection);
					if (value is StreamWrapper)
					{
						item.SetValue((StreamWrapper)value, parameter.Size);
					}
					else
					{
						item.SetValue(value);
					}
				}
				// The source date/time formats are read from the connection on every call.
				item.SetSourceDateTimeFormats(this.Connection.GetMainDbAccess().GetTimeFormats());
				queryParamsPosition++;
			}
			
			return collection;
		}

		object ICloneable.Clone()
		{
			return new GoogleAnalyticsCommand(this);
		}
		
		/// <summary>
		/// THIS IS AN INTERNAL METHOD, PLEASE DO NOT ATTEMPT TO CALL THIS.
		/// </summary>
		protected override void Close()
		{
			// Locks the command so that teardown does not run alongside an asynchronous execution
			// that is still in progress.
			lock (this) // Synchronize the closure of a command with an asychronous process that is still running.
			{

				if (_adoStatement != null)
				{
					try
					{
						_adoStatement.Close();
					}
					catch{}
					_adoStatement = null;
				}
				_sqlParsers = null;
				
				// Parameters is null after Close.
				this.parameters = null;
				
				_parameterCache = null;
			}
			
			base.Close();
		}
		
		private static DataAccess.Sql DEFAULT_CONNECTION = new DataAccess.Sql(ProviderSettings.EditionName);

		/// <summary>
		/// Makes sure a statement exists for the current text and type and is attached to a live
		/// connection. It opens or initializes the connection when needed.
		/// </summary>
		private void VerifyConnectionPresentAndOpen()
		{
			if (this.Connection == null)
			{
				throw ExceptionFactory.FromCode(240);
			}

			IRowLocator conn;

			ProviderConnection dbAccess = this.Connection.GetMainDbAccess();
			
			// When the connection is not connected, the statement is located through a static
			// default connection shared by all commands. It is reattached to the real connection
			// further down.
			if (dbAccess == null || !dbAccess.IsConnected())
			{
				dbAccess = DEFAULT_CONNECTION;
				conn = dbAccess.GetStatementCache();
			}
			else
			{
				conn = this.Connection.GetConnection();
			}

			if (this._adoStatement == null)
			{
				this._adoStatement = conn.LocateRow(dbAccess, this._commandType, this._commandText);
				this._adoStatement.SetTimeoutValue(_commandTimeout);
			}
			else
			{
				// A changed CommandText closes the old statement and builds a new one. The timeout
				// is reapplied because the new statement does not carry it over.
				if(this._commandText != null && !this._commandText.Equals(this._adoStatement.GetParser().GetOriginal()))
				{
					this._adoStatement.Close();
					
					this._adoStatement = conn.LocateRow(dbAccess, this._commandType, this._commandText);
					this._adoStatement.SetTimeoutValue(_commandTimeout);
				}
				else if (this._adoStatement.GetConnection() != dbAccess)
				{
					this._adoStatement.Attach(dbAccess);
				}
			}

			this._adoStatement.SetContextVariables(this._contextVariables);
			int dataAccessOperation = this._adoStatement.GetDefaultTimeout();
			// Bit 2 of the statement's flags chooses a full Open; otherwise the connection is only
			// initialized.
			if(!dbAccess.IsConnected())
			{
				if ((dataAccessOperation & 2) > 0)
				{
					Connection.Open();
				}
				else
				{
					Connection.Initialize();
				}

				// After connecting, the statement is moved off the default connection, and its
				// parser, row limit and table are set again against the live connection.
				this._adoStatement.Attach(Connection.GetMainDbAccess());
				this._adoStatement.SetParser(this._adoStatement.GetParser());
				this._adoStatement.SetMaxRows(this._adoStatement.GetMaxRows());
				this._adoStatement.ResolveTable();
			}

			// Bit 4 of the same flags requires a license check before running.
			if((dataAccessOperation & 4) > 0)
			{
				this.Connection.ValidateLicense();
			}
		}
		
		private void OnDataReaderClosed(Object sender, EventArgs e)
		{
			if(this._adoStatement != null)
			{
				this._adoStatement.Close();
			}
			
			if (Connection != null)
				Connection.Close();
		}
		
		/// <summary>
		/// Copies output and return values into the matching parameters. A failure on one parameter
		/// is ignored so the others are still filled.
		/// </summary>
		private void OnSPOutputResultFetched(Object sender, EventArgs e)
		{
			ISPResultSet result = (ISPResultSet)sender;

			if (this.parameters != null)
			{
				foreach(GoogleAnalyticsParameter parameter in this.parameters)
				{
					try
					{
						if ((parameter.Direction == ParameterDirection.Output) || (parameter.Direction == ParameterDirection.InputOutput))
							parameter.Value = result.GetOutputValue(parameter.GetUnprefixedName(), (int)parameter.DbType);

						if (parameter.Direction == ParameterDirection.ReturnValue)
							parameter.Value = result.GetReturnValue((int)parameter.DbType);

						// A value that is itself a result set is replaced by a reader with all its
						// rows already fetched.
						if(parameter.Value is IResultSet)
						{
							GoogleAnalyticsDataReader reader = new GoogleAnalyticsDataReader((IResultSet)parameter.Value, parameter.GetUnprefixedName(), ProviderHelpers.CommandBehaviorToInt(CommandBehavior.Default));
							reader.FetchAllRows();
							parameter.Value = reader;
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// False when there is no connection.
		/// </summary>
		private bool GetUseMIRORELTime()
		{
			if (this.Connection == null)
				return false;

			return this.Connection.GetMainDbAccess().GetBoolOption(DbOptions.UseMIRORELTime, false);
		}

		private delegate int NonQueryEventHandler(CommandBehavior behavior);
		private delegate GoogleAnalyticsDataReader ReaderQueryEventHandler(CommandBehavior behavior);
	}
}
