namespace System.Data.CData.GoogleAnalytics{
	using System;
	using global::EvdeFen.Sql;
	using DataAccess;

	public class GoogleAnalyticsCommandBuilder
		: System.Data.Common.DbCommandBuilder
	{		
		public GoogleAnalyticsCommandBuilder()
			:base()
		{
			QuotePrefix = AppConfig.Instance.GetConfigAsString(DbOptions.IdentifierOpenQuote, "[");
			QuoteSuffix = AppConfig.Instance.GetConfigAsString(DbOptions.IdentifierCloseQuote,"]");
		}

		public GoogleAnalyticsCommandBuilder(GoogleAnalyticsDataAdapter dataAdapter)
			:this()
		{
			DataAdapter=dataAdapter;
		}

		/// <summary>
		/// Fills the command's parameters from metadata. Out-of-memory and stack-overflow errors
		/// are swallowed after closing an open connection; all other exceptions propagate.
		/// </summary>
		public static void DeriveParameters(GoogleAnalyticsCommand command)
		{
			if (command == null)
				throw ExceptionFactory.Convert(new ArgumentNullException("command"));

			try
			{
				command.FillDeriveParameters();
			}
			catch (OutOfMemoryException)
			{
				if (command !=null & command.Connection != null & command.Connection.State == ConnectionState.Open)
				{
					command.Connection.Close();
				}
			}
			catch (StackOverflowException)
			{
				if (command !=null & command.Connection != null & command.Connection.State == ConnectionState.Open)
				{
					command.Connection.Close();
				}
			}
			
		}

		protected override void ApplyParameterInfo(System.Data.Common.DbParameter parameter, System.Data.DataRow dataRow, System.Data.StatementType statementType, bool whereClause)
		{
		}
		
		public override string QuoteIdentifier(string unquoted) 
		{
			// Backslashes are escaped first so that the escapes added for brackets are not
			// doubled. For example, a]b becomes [a\]b] with the default quotes.
			unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
			return QuotePrefix + unquoted + QuoteSuffix;
		}
		
		public override string UnquoteIdentifier(string quoted) 
		{
			if (string.IsNullOrEmpty(quoted))
				return quoted;
			
			// Unquoting happens only when the first character is '['. The last character is then
			// dropped whatever it is, and the escapes are undone in the reverse order of
			// QuoteIdentifier.
			if (quoted[0] == '[')
			{
				quoted = quoted.Substring(1, quoted.Length-2);
				quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
			}
			return quoted;
		}

		/// <summary>
		/// Gets or sets a DbDataAdapter object for which ADO.NET generates Transact-SQL statements.
		/// </summary>
		public new GoogleAnalyticsDataAdapter DataAdapter
		{
			get { return (GoogleAnalyticsDataAdapter)base.DataAdapter; }
			set { base.DataAdapter=value; }
		}

		/// <summary>
		/// Gets the automatically generated GoogleAnalyticsCommand object required to perform deletions.
		/// </summary>
		public new GoogleAnalyticsCommand GetDeleteCommand()
		{
			return (GoogleAnalyticsCommand)base.GetDeleteCommand();
		}

		/// <summary>
		/// Gets the automatically generated GoogleAnalyticsCommand object required to perform deletions.
		/// </summary>
		public new GoogleAnalyticsCommand GetDeleteCommand(bool useColumnsForParameterNames)
		{
			return (GoogleAnalyticsCommand)base.GetDeleteCommand(useColumnsForParameterNames);
		}
		
		/// <summary>
		/// Gets the automatically generated GoogleAnalyticsCommand object required to perform insertions.
		/// </summary>
		public new GoogleAnalyticsCommand GetInsertCommand()
		{
			return (GoogleAnalyticsCommand)base.GetInsertCommand();
		}

		/// <summary>
		/// Gets the automatically generated GoogleAnalyticsCommand object required to perform insertions.
		/// </summary>
		public new GoogleAnalyticsCommand GetInsertCommand(bool useColumnsForParameterNames)
		{
			return (GoogleAnalyticsCommand)base.GetInsertCommand(useColumnsForParameterNames);
		}
		
		/// <summary>
		/// Returns the paramater name at the specified ordinal in the parameter collection.
		/// </summary>
		protected override string GetParameterName(int ordinal)
		{
			// Ordinal 3 gives "@p3"; placeholders use the same form.
			return "@p" + ordinal;
		}
		
		/// <summary>
		/// Returns the parameter name of the named parameter in the parameter collection.
		/// </summary>
		protected override string GetParameterName(string name)
		{
			return "@" + name;
		}
		
		/// <summary>
		/// Gets the name of the parameter in the parameter collection at the specified ordinal position.
		/// </summary>
		protected override string GetParameterPlaceholder(int ordinal)
		{
			return GetParameterName(ordinal);
		}
		
		protected override System.Data.DataTable GetSchemaTable(System.Data.Common.DbCommand srcCommand)
		{
			// A KeyInfo and SchemaOnly reader supplies the key columns needed to generate
			// commands. It is closed even if reading the schema fails.
			IDataReader rdr = srcCommand.ExecuteReader(CommandBehavior.KeyInfo|CommandBehavior.SchemaOnly);
			try
			{
				return rdr.GetSchemaTable();
			}
			finally
			{
				rdr.Close();
			}
		}

		/// <summary>
		/// Gets the automatically generated GoogleAnalyticsCommand object required to perform updates.
		/// </summary>
		public new GoogleAnalyticsCommand GetUpdateCommand()
		{
			return (GoogleAnalyticsCommand)base.GetUpdateCommand();
		}
		
		/// <summary>
		/// Gets the automatically generated GoogleAnalyticsCommand object required to perform updates.
		/// </summary>
		public new GoogleAnalyticsCommand GetUpdateCommand(bool useColumnsForParameterNames)
		{
			return (GoogleAnalyticsCommand)base.GetUpdateCommand(useColumnsForParameterNames);
		}
		
		protected override void SetRowUpdatingHandler(System.Data.Common.DbDataAdapter adapter)
		{
			// The base builder passes the adapter it is already attached to when detaching, so a
			// match removes the handler and any other adapter gets it added.
			if (adapter == base.DataAdapter)
			{
				((GoogleAnalyticsDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
			}
			else
			{
				((GoogleAnalyticsDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
			}
		}

		private void OnRowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e)
		{
			this.RowUpdatingHandler(e);
		}

    /// <summary>
    /// Generated update and delete commands never compare original values, so concurrent changes
    /// are overwritten.
    /// </summary>
    public override ConflictOption ConflictOption => System.Data.ConflictOption.OverwriteChanges;
  }
}
