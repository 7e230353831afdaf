/*
 * Presents a property table as a lightweight connection for the objects DataAccessFactory creates.
 * Properties are read and written through lower-cased names. Options are parsed from them with
 * fallbacks to defaults, and logging goes to the parent connection. Two converters are built
 * lazily from those options and kept for later calls. Catalog, schema, resolver and option queries
 * answer with null or the given default, and most other members throw.
 */
using EvdeFen.Sql;
using SqlFunctions;
using System;

namespace SqlFunctions
{
internal class ProviderConnection : IDataConnection, IDataContext, IProviderHost
{
	/// <summary>
	/// Used only as the logger source; may be null.
	/// </summary>
	private IDataConnection parentConnection;

	/// <summary>
	/// Built on the first GetCaseRules call and reused, so property changes made later do not reach
	/// it.
	/// </summary>
	private ConnectionTypeConverter caseRules;

	/// <summary>
	/// Built on the first GetNamingRules call and reused afterwards.
	/// </summary>
	private ConnectionTypeConverter namingRules;

	private SynchronizedHashtable properties = new SynchronizedHashtable();

	public ProviderConnection(SynchronizedHashtable properties, IDataConnection parentConnection)
	{
		// The caller's table is kept by reference, so entries added by either side are seen by
		// both.
		this.properties = properties;
		this.parentConnection = parentConnection;
	}

	public string GetCatalogName()
	{
		return null;
	}

	public string GetSchemaName()
	{
		return null;
	}

	public ItemList<string> ListConnectionPropertyNames()
	{
		// Returns a new list holding the keys exactly as stored in the table.
		ItemList<string> names = new ItemList<string>();
		ItemEnumerator enumerator = properties.GetKeyReader();
		while (enumerator.lA())
		{
			names.Add((string)enumerator.lV());
		}
		return names;
	}

	public IDataAccess GetReadAccess()
	{
		throw new Exception("Not implemented");
	}

	public IDataAccess GetWriteAccess()
	{
		throw new Exception("Not implemented");
	}

	public CacheManager GetBatchScheduler()
	{
		throw new Exception("Not implemented");
	}

	public CacheConnection CreateTransaction(bool value)
	{
		throw new Exception("Not implemented");
	}

	public IParserFactory GetParserFactory()
	{
		throw new Exception("Not implemented");
	}

	public string GetConnectionProperty(string name)
	{
		// Names are lower-cased before lookup, so DateTimeStringFormat reads the
		// datetimestringformat entry and keys must be stored lower-case. A stored value that is
		// not a string makes the cast throw.
		return (string)properties.GetValue(name.ToLower());
	}

	public void SetConnectionProperty(string name, string value)
	{
		// Adds a value only when the name is absent, so an existing setting is never overwritten.
		if (!properties.ContainsKey(name.ToLower()))
		{
			properties.Put(name.ToLower(), value);
		}
	}

	public CatalogInfo[] GetCatalogs()
	{
		throw new Exception("Not implemented");
	}

	public SchemaInfo[] GetSchemas(string catalog)
	{
		throw new Exception("Not implemented");
	}

	public TableInfo[] GetTables(string catalog, string schema, string table)
	{
		throw new Exception("Not implemented");
	}

	public TableInfo[] GetViews(string catalog, string schema, string view)
	{
		throw new Exception("Not implemented");
	}

	public ColumnInfo[] GetColumns(string catalog, string schema, string table)
	{
		throw new Exception("Not implemented");
	}

	public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
	{
		throw new Exception("Not implemented");
	}

	public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
	{
		throw new Exception("Not implemented");
	}

	public object GetDbOption(DbOptions option)
	{
		return null;
	}

	public void RegisterFunction(IFunction function)
	{
	}

	public IFunctionResolver GetFunctionResolver(SqlStatement statement)
	{
		return null;
	}

	public IQueryEvaluation GetQueryEvaluation()
	{
		throw new Exception("Not implemented");
	}

	public ResultContext GetEvaluator()
	{
		throw new Exception("Not implemented");
	}

	public FormulaEvaluationContext GetFormulaContext()
	{
		throw new Exception("Not implemented");
	}

	public global::EvdeFen.Sql.NormalizationOption GetNormalization()
	{
		throw new Exception("Not implemented");
	}

	public IFormulaBuilder GetFormulaBuilder()
	{
		throw new Exception("Not implemented");
	}

	public object CreateInstance(Type type)
	{
		throw new Exception("Not implemented");
	}

	public void LogMessage(string message, int level, string category, string source)
	{
		throw new Exception("Not implemented");
	}

	public void Reset()
	{
		throw new Exception("Not implemented");
	}

	public void RegisterAlias(string alias, string catalog, string schema)
	{
		throw new Exception("Not implemented");
	}

	public TypedHashtable<string, ColumnInfoCollection> Prepare(SqlStatement statement)
	{
		throw new Exception("Not implemented");
	}

	public ConnectionSettings GetSession()
	{
		throw new Exception("Not implemented");
	}

	public uint GetHandle()
	{
		throw new Exception("Not implemented");
	}

	public ProviderConnection2 GetEngineMode()
	{
		throw new Exception("Not implemented");
	}

	public void Disconnect2()
	{
		throw new Exception("Not implemented");
	}

	public BulkRowsTable GetSettings()
	{
		throw new Exception("Not implemented");
	}

	public ItemList<string> GetStrings(string name)
	{
		throw new Exception("Not implemented");
	}

	public ILogger GetLogger()
	{
		// With no parent connection, there is no logger.
		if (parentConnection != null)
		{
			return parentConnection.GetLogger();
		}
		return null;
	}

	public ConnectionTypeConverter GetCaseRules()
	{
		if (caseRules == null)
		{
			caseRules = ConnectionTypeConverter.Default.Clone();
			caseRules.SetUseGmtForDates(this.GetBoolOption("UseGMTForDates", false));
			caseRules.SetReportGmtTime(this.GetBoolOption("convertdatetimetogmt", false));
			caseRules.SetConvertToGmt(this.GetBoolOption("convertdatetimetogmt", false));
			try
			{
				// A failure here is ignored, leaving the culture the clone already had.
				caseRules.SetCulture(ConnectionTypeConverter.GetCultureOrCurrent("Current"));
			}
			catch (Exception)
			{
			}
			// Each format falls back to a fixed pattern when StringUtil2.ge is true for the
			// property value. For example, the date format then becomes yyyy-MM-dd.
			string text = GetConnectionProperty("DateTimeStringFormat");
			if (StringUtil2.ge(text))
			{
				text = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			}
			caseRules.SetDateTimeFormat(text);
			text = GetConnectionProperty("DateStringFormat");
			if (StringUtil2.ge(text))
			{
				text = "yyyy-MM-dd";
			}
			caseRules.SetDateFormat(text);
			text = GetConnectionProperty("TimeStringFormat");
			if (StringUtil2.ge(text))
			{
				text = "HH:mm:ss.fff";
			}
			caseRules.SetTimeFormat(text);
			caseRules.SetPreferredDateFormats(new string[0]);
			caseRules.SetDateHandling(ConnectionTypeConverter.DateHandling.mX);
			caseRules.SetBooleanAsBit(this.GetBoolOption("BooleanAsBit", false));
		}
		return caseRules;
	}

	public ConnectionTypeConverter GetNamingRules()
	{
		if (namingRules == null)
		{
			namingRules = ConnectionTypeConverter.Default.Clone();
			namingRules.SetUseGmtForDates(this.GetBoolOption("UseGMTForDates", false));
			namingRules.SetConvertToGmt(this.GetBoolOption("convertdatetimetogmt", false));
			namingRules.SetReportGmtTime(this.GetBoolOption("ReportsGMTTime", true));
			// The PreferredDateFormats value becomes the single entry of the preferred-format
			// list.
			namingRules.SetPreferredDateFormats(new string[] { GetConnectionProperty("PreferredDateFormats") });
			// The value is used when StringUtil2.ge is false for it; otherwise the format is an
			// empty string.
			if (!StringUtil2.ge(GetConnectionProperty("SourceDatetimeStringFormat")))
			{
				namingRules.SetDateTimeFormat(GetConnectionProperty("SourceDatetimeStringFormat"));
			}
			else
			{
				namingRules.SetDateTimeFormat("");
			}
			namingRules.SetDateFormat("yyyy-MM-dd");
			namingRules.SetReplaceInvalidDatesWithNull(this.GetBoolOption("replaceinvaliddateswithnull", false));
			namingRules.SetReplaceInvalidTypesWithNull(this.GetBoolOption("ReplaceInvalidTypesWithNull", false));
			namingRules.SetDateHandling(ConnectionTypeConverter.DateHandling.Cp);
			// Through GetIntOption and GetBoolOption, the timestamp scale falls back to 3 and
			// ReportsGMTTime to true.
			namingRules.SetTimestampScale(this.GetIntOption("defaulttimestampscale", 3));
			namingRules.SetEmptyDateValue(StringUtil2.cB(GetConnectionProperty("EmptyDateValue"), null));
		}
		return namingRules;
	}

	public bool GetBoolOption(string name, bool defaultValue)
	{
		try
		{
			// Any exception from the lookup or from StringUtil2.cS yields defaultValue.
			return StringUtil2.cS(GetConnectionProperty(name), defaultValue);
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	public int GetIntOption(string name, int defaultValue)
	{
		try
		{
			// Any exception from the lookup or from StringUtil2.z yields defaultValue.
			return StringUtil2.z(GetConnectionProperty(name), defaultValue);
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	public object GetOption(DbOptions option)
	{
		throw new Exception("Not implemented");
	}

	public string GetStringOption(DbOptions option, string defaultValue)
	{
		throw new Exception("Not implemented");
	}

	public string[] GetStringArrayOption(DbOptions option, string[] defaultValue)
	{
		throw new Exception("Not implemented");
	}

	public bool GetBoolOptionFor(DbOptions option, bool defaultValue)
	{
		// Ignores the option and always returns defaultValue.
		return defaultValue;
	}

	public int GetIntOptionFor(DbOptions option, int defaultValue)
	{
		throw new Exception("Not implemented");
	}

	public bool IsFeatureEnabled(string feature)
	{
		throw new Exception("Not implemented");
	}

	public string GetVersion()
	{
		throw new Exception("Not implemented");
	}

	public SourceDataTimeFormats GetTimeFormats()
	{
		throw new Exception("Not implemented");
	}

	public void SetIntProperty(string name, int value)
	{
		throw new Exception("Not implemented");
	}

	public void HandleError(Exception exception, int level)
	{
		throw new Exception("Not implemented");
	}
}
}
