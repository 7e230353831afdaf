// IConnection as the session of the data access chain (IDataSession of the hub: the layers of the chain take the
// connection as one, DataAccessBase2(session, next)), like the connection proxy of
// src/ConnectionMetadataStatement.cs, which forwards the same members: the access chain (GetDataAccess, the chain that
// DataAccessFactory.CreateDataAccess builds), the cache (none: GetDataAccessAlt/OpenSession), the options of the
// connection string read as flags, numbers, texts and lists, with the process's (DataAccessFactory.GlobalConfig) when the
// connection names none, the date formats, the log and the session's stores.
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class IConnection : IDataSession
	{
		private IDataAccess dataAccess;

		/// <summary>The data access chain of the connection (RsdConnection, ScriptDataAccess, the OAuth layer, the enhanced query and the cache layers), made once.</summary>
		public IDataAccess GetDataAccess()
		{
			if (this.dataAccess == null)
			{
				DataAccessOptions options = this.GetBoolOption("SupportEnhancedSQL", this.GetDbOptionFlag(DbOptions.SupportEnhancedSql, true)) ? DataAccessOptions.EnhancedQuery : DataAccessOptions.Default;
				this.dataAccess = DataAccessFactory.CreateDataAccess(this, options);
			}
			return this.dataAccess;
		}

		/// <summary>The cache database's access: none is opened here (Lb).</summary>
		public IDataAccess GetDataAccessAlt() { return this.Lb(false); }

		public CacheConnectionManager GetSessionState() { return this.Uh(); }

		/// <summary>The cache database's connection: none is opened here.</summary>
		public CacheConnection2 OpenSession(bool create) { return null; }

		public bool GetBoolOption(string name, bool defaultValue)
		{
			try
			{
				return StringUtil2.kd(this.GetConnectionProperty(name), defaultValue);
			}
			catch (MelmeTro.MIRORELException)
			{
				return defaultValue;
			}
		}

		public int GetIntOption(string name, int defaultValue) { return this.GetIntProperty(name, defaultValue); }

		/// <summary>An engine option: the connection's (named in its connection string), else the process's.</summary>
		public object GetDbOption2(DbOptions option)
		{
			object value = this.LL(option);
			return value ?? DataAccessFactory.GlobalConfig.GetConfigAsObject(option);
		}

		public string GetDbOptionText(DbOptions option, string defaultValue)
		{
			object value = this.GetDbOption2(option);
			if (value is string)
			{
				return (string)value;
			}
			if (value is string[])
			{
				return string.Join(",", (string[])value);
			}
			return defaultValue;
		}

		public string[] GetDbOptionList(DbOptions option, string[] defaultValue)
		{
			object value = this.GetDbOption2(option);
			if (value is string[])
			{
				return (string[])value;
			}
			if (value is string)
			{
				return ((string)value).Split(',');
			}
			return defaultValue;
		}

		/// <summary>An engine option as a flag; a text of the connection string is read as "true"/"false".</summary>
		public bool GetDbOptionFlag(DbOptions option, bool defaultValue)
		{
			object value = this.GetDbOption2(option);
			if (value is bool)
			{
				return (bool)value;
			}
			return value is string ? StringUtil2.kd((string)value, defaultValue) : defaultValue;
		}

		public int GetDbOptionNumber(DbOptions option, int defaultValue)
		{
			object value = this.GetDbOption2(option);
			if (value is int)
			{
				return (int)value;
			}
			int number;
			return value is string && int.TryParse((string)value, out number) ? number : defaultValue;
		}

		/// <summary>True when the connection string sets the property.</summary>
		public bool HasOption(string name) { return !StringUtil2.Tk(this.GetConnectionProperty(name)); }

		public string GetDateFormat() { return this.GetConnectionProperty("DateFormat"); }

		public SourceDataTimeFormats GetSourceDateFormats() { return this.TL(); }

		/// <summary>The formatter of the values the driver writes (the session's culture).</summary>
		public SessionSettings GetTimeFormat() { return this.Tw(); }

		/// <summary>The formatter of the values of the results: the same session's.</summary>
		public SessionSettings GetTimeFormatAlt() { return this.Tw(); }

		/// <summary>The connection has no query evaluation of its own: the engine evaluates every clause.</summary>
		public IQueryEvaluation GetQueryEvaluation() { return this.GetDbOption2(DbOptions.QueryEvaluation) as IQueryEvaluation; }

		/// <summary>None of its own: the engine's is used.</summary>
		public FormulaEvaluationContext GetFormulaContext() { return null; }

		public NormalizationOption GetNormalizationOption() { return NormalizationOption.BuildNormalizationOption(NormalizationOption.DEFAULT_NORMALIZATIONS); }

		/// <summary>None of its own: the engine's is used.</summary>
		public IFormulaBuilder GetFormulaBuilder() { return null; }

		/// <summary>A value of the connection by its type: none is kept.</summary>
		public object GetTypedValue(Type type) { return null; }

		[Obsolete]
		public void ExecuteLegacy(string message, int level, string category, string detail) { this.bU(message, level); }

		/// <summary>Writes a line of a log category ({0}, {1}, ... take the arguments).</summary>
		public void ExecuteWithArgs(int level, LogCategory category, string format, params object[] args) { this.Log(level, category, format, args); }

		/// <summary>Ends the session's state: the last results and the in-memory tables.</summary>
		public void ResetSession()
		{
			this.Uh().Shutdown();
		}

		public void SetSessionValue(string name, string value, string scope) { this.SetConnectionProperty(name, value); }

		/// <summary>The columns of the tables that a statement reads (its table and the tables it joins), as the chain gives them, by lower-case table name.</summary>
		public VariableDictionary<string, ColumnInfoCollection> GetStatementPlan(SqlStatement statement)
		{
			VariableDictionary<string, ColumnInfoCollection> plan = new VariableDictionary<string, ColumnInfoCollection>();
			if (statement == null)
			{
				return plan;
			}
			System.Collections.Generic.List<SqlTable> tables = new System.Collections.Generic.List<SqlTable>();
			for (SqlTable table = statement.GetTable(); table != null; table = table.HasJoin() ? table.GetJoin().GetTable() : null)
			{
				tables.Add(table);
			}
			foreach (SqlTable table in tables)
			{
				string key = table.GetName().ToLower();
				if (!plan.ContainsKey(key))
				{
					plan.Put(key, new ColumnInfoCollection(this.GetDataAccess().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())));
				}
			}
			return plan;
		}

		public ConnectionOptions GetSessionCache() { return new ConnectionOptions(this); }

		/// <summary>The operations the connection allows (the hub names them so; ProviderUtilities.CheckConstraint reads them).</summary>
		public uint GetSessionId() { return this.TQ(); }

		public IConnection GetSessionLimits() { return this; }

		public void CloseSessionLimits() { this.nQm(); }

		public BulkRowsManager GetSessionTimer() { return this.GetBulkRowsManager(); }

		/// <summary>The names of the connection's properties that start with the given name.</summary>
		public ItemList<string> GetSessionNames(string name)
		{
			ItemList<string> names = new ItemList<string>();
			foreach (string property in this.ListConnectionPropertyNames())
			{
				if (name == null || property.StartsWith(name, StringComparison.OrdinalIgnoreCase))
				{
					names.Add(property);
				}
			}
			return names;
		}
	}
}
