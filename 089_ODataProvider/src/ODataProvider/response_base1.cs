using System;

using System.Collections;
using System.Collections.Generic;
using System.Data;
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// Ors and Orx differ only in the call to C. Ors passes -jcy, so with jcy = 3 the value handed to
  /// C is -3, while Orx skips C and rebuilds the parts straight from the unchanged P() and j().
  /// </summary>
  sealed internal class LastNMonthsRange : RelativeDateRange
  {
    public LastNMonthsRange(IDataConnection2 connection) : base(connection)
    {
    }

    public override string Orw()
    {
      return "LAST_N_MONTHS";
    }

    public override EvdeFen.Sql.SqlValueExpression Ors()
    {
      // Each call starts from a new parameterless DateTimeParts rather than a shared instance, so
      // every call computes its bound independently.
      DateTimeParts now = new DateTimeParts();
      now.C(-1 * jcy);
      // The rebuild keeps only P() and j() from the shifted value and passes 1, 0, 0, 0 for the
      // other four constructor arguments, so anything else C changed is discarded.
      now = new DateTimeParts(now.P(), now.j(), 1, 0, 0, 0);
      // The result is typed as DATETIME, and its value is produced by passing the rebuilt parts
      // through J.GetSecondaryAccess().NG.
      return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, J.GetSecondaryAccess().NG(now));
    }

    public override EvdeFen.Sql.SqlValueExpression Orx()
    {
      DateTimeParts now = new DateTimeParts();
      now = new DateTimeParts(now.P(), now.j(), 1, 0, 0, 0);
      return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, J.GetSecondaryAccess().NG(now));
    }
  }
  /// <summary>
  /// Both bounds pass C an offset of 3 - (j() - 1) % 3, which gives 3, 2, 1 for j() of 1, 2, 3 and
  /// then repeats. Orx adds 3 * jcy on top, so with j() = 5 and jcy = 2, Ors passes 2 and Orx
  /// passes 8.
  /// </summary>
  sealed internal class NextNQuartersRange : RelativeDateRange
  {
    public NextNQuartersRange(IDataConnection2 connection) : base(connection)
    {
    }

    public override string Orw()
    {
      return "NEXT_N_QUARTERS";
    }

    public override EvdeFen.Sql.SqlValueExpression Ors()
    {
      DateTimeParts now = new DateTimeParts();
      // The argument is evaluated before C runs, so this j() reads the value before the shift, and
      // the j() on the next line reads it after the shift.
      now.C(3 - (now.j() - 1) % 3);
      now = new DateTimeParts(now.P(), now.j(), 1, 0, 0, 0);

      return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, J.GetSecondaryAccess().NG(now));
    }

    public override EvdeFen.Sql.SqlValueExpression Orx()
    {
      DateTimeParts now = new DateTimeParts();
      now.C(3 - (now.j() - 1) % 3 + 3 * jcy);
      now = new DateTimeParts(now.P(), now.j(), 1, 0, 0, 0);

      return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, J.GetSecondaryAccess().NG(now));
    }
  }
  /// <summary>
  /// Ors passes C the negation of (j() - 1) % 3 + 3 * jcy, and Orx passes only the negation of (j()
  /// - 1) % 3, so the two arguments always differ by exactly 3 * jcy. For example, with j() = 8 and
  /// jcy = 1, (8 - 1) % 3 = 1, so Ors passes -4 and Orx passes -1.
  /// </summary>
  sealed internal class LastNQuartersRange : RelativeDateRange
  {
    public LastNQuartersRange(IDataConnection2 connection) : base(connection)
    {
    }

    public override string Orw()
    {
      return "LAST_N_QUARTERS";
    }

    public override EvdeFen.Sql.SqlValueExpression Ors()
    {
      DateTimeParts now = new DateTimeParts();
      // With j() at least 1 the remainder is 0 to 2, so the argument is never positive while jcy
      // is not negative.
      now.C(-1 * ((now.j() - 1) % 3 + 3 * jcy));
      now = new DateTimeParts(now.P(), now.j(), 1, 0, 0, 0);

      return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, J.GetSecondaryAccess().NG(now));
    }

    public override EvdeFen.Sql.SqlValueExpression Orx()
    {
      DateTimeParts now = new DateTimeParts();
      now.C(-1 * ((now.j() - 1) % 3));
      now = new DateTimeParts(now.P(), now.j(), 1, 0, 0, 0);

      return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, J.GetSecondaryAccess().NG(now));
    }
  }
  /// <summary>
  /// These bounds call l instead of C and pass 1 and 1 in the second and third constructor
  /// positions, so only P() survives from the shifted parts. Ors passes 1 and Orx passes 1 + jcy,
  /// so with jcy = 2 the two calls pass 1 and 3.
  /// </summary>
  sealed internal class NextNYearsRange : RelativeDateRange
  {
    public NextNYearsRange(IDataConnection2 connection) : base(connection)
    {
    }

    public override string Orw()
    {
      return "NEXT_N_YEARS";
    }

    public override EvdeFen.Sql.SqlValueExpression Ors()
    {
      DateTimeParts now = new DateTimeParts();
      now.l(1);
      now = new DateTimeParts(now.P(), 1, 1, 0, 0, 0);

      return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, J.GetSecondaryAccess().NG(now));
    }
    public override EvdeFen.Sql.SqlValueExpression Orx()
    {
      DateTimeParts now = new DateTimeParts();
      now.l(1 + jcy);
      now = new DateTimeParts(now.P(), 1, 1, 0, 0, 0);

      return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, J.GetSecondaryAccess().NG(now));
    }
  }
  /// <summary>
  /// Ors passes -jcy to l, while Orx skips l entirely, so with jcy = 4 the lower bound's argument
  /// is -4 and the upper bound is rebuilt from the unshifted P().
  /// </summary>
  sealed internal class LastNYearsRange : RelativeDateRange
  {
    public LastNYearsRange(IDataConnection2 connection) : base(connection)
    {
    }

    public override string Orw()
    {
      return "LAST_N_YEARS";
    }

    public override EvdeFen.Sql.SqlValueExpression Ors()
    {
      DateTimeParts now = new DateTimeParts();
      now.l(-1 * jcy);
      now = new DateTimeParts(now.P(), 1, 1, 0, 0, 0);

      return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, J.GetSecondaryAccess().NG(now));
    }
    public override EvdeFen.Sql.SqlValueExpression Orx()
    {
      DateTimeParts now = new DateTimeParts();
      now = new DateTimeParts(now.P(), 1, 1, 0, 0, 0);

      return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, J.GetSecondaryAccess().NG(now));
    }
  }
  /// <summary>
  /// Resolves a formatter name to a System.Type from a static table that all callers share and that
  /// is built once, on first use.
  /// </summary>
  internal class FormatterRegistry
  {
    private static KeyValueMap<string, System.Type> FUNCTION_MAP = null;
    private static object LOCK = new object();
    public static System.Type ResolveType(string name)
    {
      // This is double-checked initialization: the unlocked null test keeps later calls off the
      // lock, and the second test inside the lock stops a thread that waited on LOCK from
      // rebuilding a table another thread just finished.
      if (FUNCTION_MAP == null)
      {
        lock (LOCK)
        {
          if (FUNCTION_MAP == null)
          {
            // The table is filled in a local variable and assigned to FUNCTION_MAP only after the
            // last entry, so the field changes from null to the complete table in a single
            // assignment.
            KeyValueMap<string, System.Type> map = new KeyValueMap<string, System.Type>();
            map.N("MELMETRO.FORMATTERS.ABS2", typeof(mdQ));
            map.N("MELMETRO.FORMATTERS.ACOS", typeof(mdr));
            map.N("MELMETRO.FORMATTERS.ASCII", typeof(mdT));
            map.N("MELMETRO.FORMATTERS.ASIN", typeof(mdi));
            map.N("MELMETRO.FORMATTERS.ATAN", typeof(mdc));
            map.N("MELMETRO.FORMATTERS.ATN2", typeof(mdX));
            map.N("MELMETRO.FORMATTERS.CEILING2", typeof(mdV));
            map.N("MELMETRO.FORMATTERS.CHAR2", typeof(mdB));
            map.N("MELMETRO.FORMATTERS.CHARINDEX", typeof(mdk));
            map.N("MELMETRO.FORMATTERS.CONCAT", typeof(mdS));
            map.N("MELMETRO.FORMATTERS.CONTAINS2", typeof(mdh));
            map.N("MELMETRO.FORMATTERS.COS", typeof(mdO));
            map.N("MELMETRO.FORMATTERS.COT", typeof(mdw));
            map.N("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(mdG));
            map.N("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(mdd));
            map.N("MELMETRO.FORMATTERS.DATEADD2", typeof(mdj));
            map.N("MELMETRO.FORMATTERS.DATEDIFF2", typeof(mdf));
            map.N("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(mdl));
            map.N("MELMETRO.FORMATTERS.DATENAME", typeof(mdn));
            map.N("MELMETRO.FORMATTERS.DATEPART", typeof(mdE));
            map.N("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(mdz));
            map.N("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(mjy));
            map.N("MELMETRO.FORMATTERS.DAY2", typeof(mjA));
            map.N("MELMETRO.FORMATTERS.DEGREES", typeof(mjU));
            map.N("MELMETRO.FORMATTERS.EOMONTH", typeof(mjP));
            map.N("MELMETRO.FORMATTERS.ENDSWITH2", typeof(mjm));
            map.N("MELMETRO.FORMATTERS.EXP", typeof(mjQ));
            map.N("MELMETRO.FORMATTERS.EXPR2", typeof(mjr));
            map.N("MELMETRO.FORMATTERS.FLOOR2", typeof(mjT));
            map.N("MELMETRO.FORMATTERS.FORMAT", typeof(mji));
            map.N("MELMETRO.FORMATTERS.GETDATE", typeof(mjV));
            map.N("MELMETRO.FORMATTERS.GETUTCDATE", typeof(mjB));
            map.N("MELMETRO.FORMATTERS.INDEXOF", typeof(mjk));
            map.N("MELMETRO.FORMATTERS.ISDATE", typeof(mjS));
            map.N("MELMETRO.FORMATTERS.ISNULL", typeof(mjh));
            map.N("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(mjG));
            map.N("MELMETRO.FORMATTERS.LEFT", typeof(mjl));
            map.N("MELMETRO.FORMATTERS.LEN", typeof(mjn));
            map.N("MELMETRO.FORMATTERS.LOG", typeof(mjE));
            map.N("MELMETRO.FORMATTERS.LOG10", typeof(mjz));
            map.N("MELMETRO.FORMATTERS.LOWER", typeof(mfy));
            map.N("MELMETRO.FORMATTERS.LTRIM", typeof(mfA));
            map.N("MELMETRO.FORMATTERS.MONTH2", typeof(mfU));
            map.N("MELMETRO.FORMATTERS.NCHAR", typeof(mfm));
            map.N("MELMETRO.FORMATTERS.PATINDEX", typeof(mfP));
            map.N("MELMETRO.FORMATTERS.PI", typeof(mfQ));
            map.N("MELMETRO.FORMATTERS.POWER", typeof(mfr));
            map.N("MELMETRO.FORMATTERS.QUOTENAME", typeof(mfT));
            map.N("MELMETRO.FORMATTERS.RADIANS", typeof(mfi));
            map.N("MELMETRO.FORMATTERS.RAND2", typeof(mfc));
            map.N("MELMETRO.FORMATTERS.REPLACE2", typeof(mfX));
            map.N("MELMETRO.FORMATTERS.REPLICATE", typeof(mfV));
            map.N("MELMETRO.FORMATTERS.REVERSE", typeof(mfB));
            map.N("MELMETRO.FORMATTERS.RIGHT", typeof(mfk));
            map.N("MELMETRO.FORMATTERS.ROUND2", typeof(mfS));
            map.N("MELMETRO.FORMATTERS.RTRIM", typeof(mfh));
            map.N("MELMETRO.FORMATTERS.SIGN", typeof(mfO));
            map.N("MELMETRO.FORMATTERS.SIN", typeof(mfw));
            map.N("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(mfG));
            map.N("MELMETRO.FORMATTERS.SOUNDEX", typeof(mfd));
            map.N("MELMETRO.FORMATTERS.SPACE", typeof(mfj));
            map.N("MELMETRO.FORMATTERS.SQRT2", typeof(mff));
            map.N("MELMETRO.FORMATTERS.SQUARE", typeof(mfl));
            map.N("MELMETRO.FORMATTERS.STARTSWITH2", typeof(mfn));
            map.N("MELMETRO.FORMATTERS.STR", typeof(mfE));
            map.N("MELMETRO.FORMATTERS.STUFF", typeof(mfz));
            map.N("MELMETRO.FORMATTERS.SUBSTRING2", typeof(mly));
            map.N("MELMETRO.FORMATTERS.SYSDATETIME", typeof(mlA));
            map.N("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(mlU));
            map.N("MELMETRO.FORMATTERS.TAN", typeof(mlm));
            map.N("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(mlP));
            map.N("MELMETRO.FORMATTERS.TRIM2", typeof(mlr));
            map.N("MELMETRO.FORMATTERS.TOSTRING", typeof(mlQ));
            map.N("MELMETRO.FORMATTERS.UNICODE", typeof(mlT));
            map.N("MELMETRO.FORMATTERS.UPPER", typeof(mli));
            map.N("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(mlc));
            map.N("MELMETRO.FORMATTERS.YEAR2", typeof(mlX));
            FUNCTION_MAP = map;
          }
        }
      }
      // A name absent from the table is not an error here; it is handed to FunctionTypeFallback.i,
      // and whatever that returns goes back to the caller unchanged.
      if (FUNCTION_MAP.ContainsKey(name))
      {
        return FUNCTION_MAP.N(name);
      }
      else
      {
        return FunctionTypeFallback.i(name);
      }
    }


  }
  /// <summary>
  /// Subclasses supply Initialize and the vendor key through GetOptionsKey. The base class resolves
  /// option values through a per-vendor DbOptionBuilder or through the shared AppConfig.i.
  /// </summary>
  internal abstract class ProviderOptionsExtension : EvdeFen.Sql.IProviderOptionsExtension, EvdeFen.Sql.ISupportConnection
  {
    private EvdeFen.Sql.IDataConnection connection;
    /// <summary>
    /// SetConnection creates this map, so RegisterOptionBuilder and GetOptionBuilder depend on
    /// SetConnection having run first. Calling SetConnection again replaces the map with an empty
    /// one and drops earlier registrations.
    /// </summary>
    private KeyValueMap<string, EvdeFen.Sql.DbOptionBuilder> registerVendorConfigMap;
    public abstract void Initialize();

    protected internal abstract string GetOptionsKey();

    public void SetConnection(EvdeFen.Sql.IDataConnection value)
    {
      connection = value;
      registerVendorConfigMap = new KeyValueMap<string, EvdeFen.Sql.DbOptionBuilder>();
    }

    public EvdeFen.Sql.IDataConnection GetConnection()
    {
      return connection;
    }

    public EvdeFen.Sql.IDataConnection GetDataConnection()
    {
      return connection;
    }

    /// <summary>
    /// The value comes only from the builder GetOptionBuilder picks, so a vendor registration
    /// replaces AppConfig.i for every key, not just the keys that vendor builder sets.
    /// </summary>
    public Object GetConfig(EvdeFen.Sql.DbOptions paramKey)
    {
      return GetOptionBuilder().GetConfigAsObject(paramKey);
    }

    protected internal EvdeFen.Sql.DbOptionBuilder GetOptionBuilder()
    {
      // A null key skips the map and goes straight to AppConfig.i, as does a key with no
      // registered builder.
      string vendorName = GetOptionsKey();
      if (vendorName != null && registerVendorConfigMap.ContainsKey(vendorName))
      {
        return registerVendorConfigMap.N(vendorName);
      }
      return AppConfig.i;
    }

    /// <summary>
    /// The vendor name must equal what GetOptionsKey returns for the registration to take effect,
    /// because GetOptionBuilder looks up only that key.
    /// </summary>
    protected internal void RegisterOptionBuilder(string vendorName, EvdeFen.Sql.DbOptionBuilder optionBuilder)
    {
      registerVendorConfigMap.N(vendorName, optionBuilder);
    }
  }
  internal partial class DataConnectionDecorator : IDataConnection2, EvdeFen.Sql.IDataConnection, IStreamSink
  {
    /// <summary>
    /// Every member dereferences this field without a null check, so it must be assigned before any
    /// call.
    /// </summary>
    protected internal IDataConnection2 inner;
    /// <summary>
    /// Virtual members let a subclass override single calls while the rest keep forwarding.
    /// ListConnectionPropertyNames, ExecuteWithArgs and PrepareStatement are not virtual and cannot
    /// be intercepted by an override.
    /// </summary>
    public virtual EvdeFen.Sql.IDataAccess GetDataAccess()
    {
      return inner.GetDataAccess();
    }

    public virtual EvdeFen.Sql.IDataAccess GetReadAccess()
    {
      return inner.GetReadAccess();
    }

    public virtual CacheSettings GetMetadata()
    {
      return inner.GetMetadata();
    }

    public virtual CacheConnection GetTransaction(bool readOnly)
    {
      return inner.GetTransaction(readOnly);
    }

    public virtual IParserFactory GetSession()
    {
      return inner.GetSession();
    }

    public virtual string GetCatalogName()
    {
      return inner.GetCatalogName();
    }

    public virtual string GetSchemaName()
    {
      return inner.GetSchemaName();
    }

    public ItemList2<string> ListConnectionPropertyNames()
    {
      return inner.ListConnectionPropertyNames();
    }

    public virtual string GetConnectionProperty(string propertyName)
    {
      return inner.GetConnectionProperty(propertyName);
    }

    public virtual void SetConnectionProperty(string propertyName, string value)
    {
      inner.SetConnectionProperty(propertyName, value);
    }

    public virtual EvdeFen.Sql.CatalogInfo[] GetCatalogs()
    {
      return inner.GetCatalogs();
    }

    public virtual EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
    {
      return inner.GetSchemas(catalog);
    }

    public virtual EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table)
    {
      return inner.GetTables(catalog, schema, table);
    }

    public virtual EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string view)
    {
      return inner.GetViews(catalog, schema, view);
    }

    public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
    {
      return inner.GetColumns(catalog, schema, table);
    }

    public virtual EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure)
    {
      return inner.GetProcedures(catalog, schema, procedure);
    }

    public virtual EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
    {
      return inner.GetProcedureParameters(catalog, schema, procedure);
    }

    public virtual Object GetDbOption(EvdeFen.Sql.DbOptions key)
    {
      return inner.GetDbOption(key);
    }

    public virtual void RegisterFunction(EvdeFen.Sql.IFunction proc)
    {
      inner.RegisterFunction(proc);
    }

    public virtual bool GetBoolProperty(string optionName, bool defaultValue)
    {
      return inner.GetBoolProperty(optionName, defaultValue);
    }

    public virtual int GetIntProperty(string optionName, int defaultValue)
    {
      return inner.GetIntProperty(optionName, defaultValue);
    }

    public virtual Object GetOption(EvdeFen.Sql.DbOptions key)
    {
      return inner.GetOption(key);
    }

    public virtual String GetStringOption(EvdeFen.Sql.DbOptions key, String defaultValue)
    {
      return inner.GetStringOption(key, defaultValue);
    }

    public virtual String[] GetStringOptions(EvdeFen.Sql.DbOptions key, String[] defaultValue)
    {
      return inner.GetStringOptions(key, defaultValue);
    }

    public virtual bool GetBoolOption(EvdeFen.Sql.DbOptions key, bool defaultValue)
    {
      return inner.GetBoolOption(key, defaultValue);
    }

    public virtual int GetIntOption(EvdeFen.Sql.DbOptions key, int defaultValue)
    {
      return inner.GetIntOption(key, defaultValue);
    }

    public virtual bool HasFeature(string key)
    {
      return inner.HasFeature(key);
    }

    public virtual String GetServerName()
    {
      return inner.GetServerName();
    }

    public virtual EvdeFen.Sql.SourceDataTimeFormats GetDateTimeFormats()
    {
      return inner.GetDateTimeFormats();
    }

    public virtual ConverterEngine GetPrimaryAccess()
    {
      return inner.GetPrimaryAccess();
    }

    public virtual ConverterEngine GetSecondaryAccess()
    {
      return inner.GetSecondaryAccess();
    }

    public virtual EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement stmt)
    {
      return inner.GetFunctionResolver(stmt);
    }

    public virtual EvdeFen.Sql.ILogger GetLogger()
    {
      return inner.GetLogger();
    }

    public virtual EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation()
    {
      return inner.GetQueryEvaluation();
    }

    public virtual QueryState GetSchemaProvider()
    {
      return inner.GetSchemaProvider();
    }

    public virtual EvdeFen.Sql.FormulaEvaluationContext GetFormulaContext()
    {
      return inner.GetFormulaContext();
    }

    public virtual EvdeFen.Sql.NormalizationOption GetNormalizationOption()
    {
      return inner.GetNormalizationOption();
    }

    public virtual EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder()
    {
      return inner.GetFormulaBuilder();
    }

    public virtual Object GetTypeValue(System.Type type)
    {
      return inner.GetTypeValue(type);
    }

    [System.Obsolete]
    public virtual void ObsoleteExecute(string message, int type, string caller, string technicalDetails)
    {
      inner.ObsoleteExecute(message, type, caller, technicalDetails);
    }

    /// <summary>
    /// Passing an Object[] to a params parameter hands over the array itself, so inner receives the
    /// caller's errors array as is.
    /// </summary>
    public void ExecuteWithArgs(int type, LogModules caller, string vendor, params Object[] errors)
    {
      inner.ExecuteWithArgs(type, caller, vendor, errors);
    }

    public virtual void BeginTransaction()
    {
      inner.BeginTransaction();
    }

    public virtual void SetContext(string row, string propertyname, string propertyvalue)
    {
      inner.SetContext(row, propertyname, propertyvalue);
    }

    public KeyValueMap<string, ColumnSet> PrepareStatement(EvdeFen.Sql.SqlStatement stmt)
    {
      return inner.PrepareStatement(stmt);
    }

    public virtual FeatureSet GetCommandState()
    {
      return inner.GetCommandState();
    }

    public virtual uint GetTimeout()
    {
      return inner.GetTimeout();
    }

    public virtual ODataConnection2 GetSourceFactory()
    {
      return inner.GetSourceFactory();
    }

    public virtual void CloseSession()
    {
      inner.CloseSession();
    }

    public virtual BulkRowsManager GetConnectionSettings()
    {
      return inner.GetConnectionSettings();
    }

    public virtual ItemList2<string> GetNameList(string feature)
    {
      return inner.GetNameList(feature);
    }

    public virtual void WriteNamedCount(string database, int usedPages)
    {
      inner.WriteNamedCount(database, usedPages);
    }

    public virtual void WriteErrorCode(System.Exception error, int usedPages)
    {
      inner.WriteErrorCode(error, usedPages);
    }
  }
  /// <summary>
  /// Holds table/column pairs parsed from a connection option and answers whether a given table and
  /// column is covered. A null in either slot stands for the '*' wildcard.
  /// </summary>
  internal class PseudoColumnSet
  {
    private ItemList2<PseudoColumn> defs;
    /// <summary>
    /// The constructor is private, so instances come only from Parse.
    /// </summary>
    private PseudoColumnSet()
    {
    }
    public static PseudoColumnSet Parse(string value)
    {
      // defs stays null when StringUtil.Nm accepts the option or when the option yields no pairs,
      // and Matches then answers false for every call.
      return new PseudoColumnSet() { defs = _parse(value) };
    }
    private static ItemList2<PseudoColumn> _parse(string def)
    {
      if (StringUtil.Nm(def))
      {
        return null;
      }
      ItemList2<PseudoColumn> buffer = null;
      // Entries are split on ';' and each entry on '='. An entry that does not give exactly two
      // parts aborts the whole parse with a ConnectionStringException that quotes the full option
      // string.
      foreach (string e in StringUtil.TO(def, true, ";"))
      {
        string[] pair = StringUtil.TO(e, false, "=");
        if (pair.Length != 2)
        {
          throw ErrorFactory.N("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", new Object[] { def });
        }
        string tableName = pair[0];
        // A '*' table becomes null, which Matches treats as any table.
        if (tableName.Equals("*"))
        {
          tableName = null;
        }
        // The right side is split on ',' and yields one PseudoColumn per name, each with the same
        // table. For example, 'Orders=Id,Total;*=*' yields (Orders, Id), (Orders, Total) and
        // (null, null), and the last entry matches every column of every table.
        foreach (string columnName in StringUtil.Nf(pair[1], ','))
        {
          string iteratorName = columnName;
          if (iteratorName.Equals("*"))
          {
            iteratorName = null;
          }
          PseudoColumn col = new PseudoColumn();
          col.T = tableName;
          col.J = iteratorName;
          // The list is created lazily, so an input that produces no column names leaves the
          // result null rather than empty.
          if (buffer == null)
          {
            buffer = new ItemList2<PseudoColumn>();
          }

          buffer.Add(col);
        }
      }
      return buffer;
    }
    /// <summary>
    /// Returns true on the first definition that fits and false when none do. A null table argument
    /// passes the table test for every definition, while the column test always runs unless the
    /// definition's column is null.
    /// </summary>
    public bool Matches(string table, string column)
    {
      if (defs == null)
      {
        return false;
      }
      for (int i = 0; i < defs.Ux(); i++)
      {
        PseudoColumn def = defs.VI(i);
        // With defs holding (Orders, Id), Matches(null, "Id") skips the table comparison and
        // depends only on StringUtil.TL for the column. Matches("Orders", "Id") needs TL to accept
        // both the table and the column.
        if (table == null || def.T == null || StringUtil.TL(table, def.T))
        {
          if (def.J == null || StringUtil.TL(column, def.J))
          {
            return true;
          }
        }
      }
      return false;
    }
  }
  /// <summary>
  /// Execute fixes the order in which one parsed statement runs, and subclasses decide in
  /// HandleResultSet only what to emit from the result.
  /// </summary>
  internal abstract class QueryCommandBase : CommandBase
  {
    protected internal IStreamContext currentContext;
    protected internal ODataConnection2 connection;
    protected internal EvdeFen.Sql.SqlParser parser;
    protected internal EvdeFen.Sql.QueryParameterCollection parameters;
    protected internal EvdeFen.Sql.IDataAccess dataAccess;
    protected internal QPP metadataProvider;

    protected internal abstract void HandleResultSet(EvdeFen.Sql.IResultSet rs);
    /// <summary>
    /// Returns null, so callers get no command text from these commands.
    /// </summary>
    public string GetCommandText()
    {
      return null;
    }

    /// <summary>
    /// Order matters here: Initialize fills the fields that LoadTableMetadata and the query read.
    /// Exceptions from OnBeforeExecute propagate unwrapped, LoadTableMetadata raises its own
    /// ConnectorException before the try, and failures in execution or HandleResultSet are wrapped
    /// here.
    /// </summary>
    public void Execute(IStreamContext context)
    {
      Initialize(context);
      OnBeforeExecute();
      LoadTableMetadata();
      EvdeFen.Sql.IDataStatement prepStmt = null;
      EvdeFen.Sql.IResultSet rs = null;
      try
      {
        EvdeFen.Sql.SQLQuery newQuery = new EvdeFen.Sql.SQLQuery(parser, 1);
        prepStmt = dataAccess.CreateStatement(newQuery);
        rs = dataAccess.ExecuteQuery(prepStmt, parameters, 0);
        HandleResultSet(rs);
      }
      catch (System.Exception e)
      {
        throw new ConnectorException("Core", StringUtil.CJ(e), e);
      }
      finally
      {
        // The result set is closed before its statement. Errors from closing are swallowed so they
        // never replace an exception already in flight or turn a successful run into a failure.
        if (rs != null)
        {
          try { rs.Close(); } catch (System.Exception) { }
        }
        if (prepStmt != null)
        {
          try { prepStmt.Close(); } catch (System.Exception) { }
        }
      }
    }

    /// <summary>
    /// This hook runs after Initialize and before table metadata is loaded, so an override can read
    /// the initialized fields; the base version does nothing.
    /// </summary>
    protected internal virtual void OnBeforeExecute()
    {
    }

    protected internal void Initialize(IStreamContext context)
    {
      this.currentContext = context;
      // Each cast throws InvalidCastException if the context returns a value of another type for
      // that key.
      this.connection = (ODataConnection2)context.DV("connection");
      this.parser = (EvdeFen.Sql.SqlParser)context.DV("query");
      this.parameters = (EvdeFen.Sql.QueryParameterCollection)context.DV("parameters");
      this.metadataProvider = new QPP(connection, null);
      try
      {
        // Requests a transaction with readOnly false. A failure is wrapped in ConnectorException
        // in the same way as the failures in Execute.
        this.dataAccess = connection.GetTransaction(false);
      }
      catch (System.Exception e)
      {
        throw new ConnectorException("Core", StringUtil.CJ(e), e);
      }
    }

    protected internal void LoadTableMetadata()
    {
      // A SELECT can name several tables, and each one is prepared; any other statement is handled
      // through its single GetTable result.
      EvdeFen.Sql.SqlStatement stmt = parser.GetStatement();
      if (stmt is EvdeFen.Sql.SqlSelectStatement)
      {
        var selectStmt = (EvdeFen.Sql.SqlSelectStatement)stmt;
        foreach (EvdeFen.Sql.SqlTable t in selectStmt.GetTables())
        {
          AddColumns(t);
        }
      }
      else
      {
        AddColumns(stmt.GetTable());
      }
    }

    /// <summary>
    /// Writes nothing when the result set or its metadata is null.
    /// </summary>
    protected internal void ReadRows(EvdeFen.Sql.IResultSet rs)
    {
      if (rs == null)
      {
        return;
      }

      EvdeFen.Sql.ColumnInfo[] columnInfoList = rs.GetMetadata();

      if (columnInfoList == null)
      {
        return;
      }

      // Create dictionary of column name to ordinal
      ArgumentList columnInfoMap = new ArgumentList();
      for (int columnIndex = 0; columnIndex < columnInfoList.Length; columnIndex++)
      {
        // Aliases are lowercased with culture-sensitive ToLower, so two aliases that differ only
        // in case produce the same key.
        string columnName = columnInfoList[columnIndex].GetColumnAlias().ToLower();
        columnInfoMap.S(columnName, columnIndex);
      }

      // Loop over result set writing rows back out
      DataRow2 writer = currentContext.ph();
      writer.DI(true);
      while (rs.Next())
      {
        // Each row gets a new ObjectList sized from columnInfoMap.W() and is filled by ordinal.
        // This relies on the map and columnInfoList having the same column count.
        ObjectList row = new ObjectList(columnInfoMap.W());
        row.S(columnInfoMap.W());
        writer.DY(columnInfoMap);

        for (int columnIndex = 0; columnIndex < columnInfoList.Length; columnIndex++)
        {
          // The cast throws InvalidCastException if GetValue returns a non-string object; a null
          // value passes through as null.
          String value = (String)rs.GetValue(columnIndex, 16);
          row.K(columnIndex, value);
        }

        writer.Dn(row);
        currentContext.pY();
      }
    }

    protected internal void ReadRowsAffected(EvdeFen.Sql.IResultSet rs)
    {
      if (rs == null)
      {
        return;
      }

      int rowsAffected = rs.GetRowsAffected();

      currentContext.hz("@affectedrows", "" + rowsAffected);
      currentContext.pY();
    }

    /// <summary>
    /// A table definition is created in dataAccess only when SqlTableHelper.TableExists reports
    /// none; otherwise the method returns without fetching metadata.
    /// </summary>
    private void AddColumns(EvdeFen.Sql.SqlTable table)
    {
      if (SqlTableHelper.TableExists(dataAccess, table))
      {
        return;
      }
      EvdeFen.Sql.IDataStatement prepStmt = null;
      EvdeFen.Sql.IResultSet rs = null;
      try
      {
        // Columns are fetched for the connection's own catalog and schema with a null column
        // pattern, whatever catalog the statement's table names.
        EvdeFen.Sql.ColumnInfo[] columns = metadataProvider.GetColumns(connection.GetCatalogName(), connection.GetSchemaName(), table.GetName(), null);
        // The generated create text is parsed back into a SqlParser, so it runs through the same
        // CreateStatement and ExecuteQuery path as the main query, but with no parameters.
        EvdeFen.Sql.SqlParser createTablePost = EvdeFen.Sql.SqlParser.Parse(GetCreateTableSql(table, columns));
        prepStmt = dataAccess.CreateStatement(new EvdeFen.Sql.SQLQuery(createTablePost, 1));
        rs = dataAccess.ExecuteQuery(prepStmt, null, 0);
      }
      catch (System.Exception e)
      {
        throw new ConnectorException("Core", StringUtil.CJ(e), e);
      }
      finally
      {
        if (rs != null)
        {
          try { rs.Close(); } catch (System.Exception) { }
        }
        if (prepStmt != null)
        {
          try { prepStmt.Close(); } catch (System.Exception) { }
        }
      }
    }

    /// <summary>
    /// Maps each ColumnInfo, in order, to one SqlColumnDefinition, copying name, key and
    /// nullability and converting size and scale to strings; size 50 and scale 0 become "50" and
    /// "0". The dialect is null, and an empty columns array gives a statement with no column
    /// definitions.
    /// </summary>
    private static string GetCreateTableSql(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns)
    {
      EvdeFen.Sql.SqlBuilder createTableSqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
      createTableSqlBuilder.SetCreateStatement(new EvdeFen.Sql.SqlCreateTableStatement((EvdeFen.Sql.Dialect)null));
      createTableSqlBuilder.SetTable(table);
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> createTableColumnsList = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
      for (int i = 0; i < columns.Length; i++)
      {
        EvdeFen.Sql.ColumnInfo columnInfo = columns[i];
        EvdeFen.Sql.SqlColumnDefinition columnDefinition = new EvdeFen.Sql.SqlColumnDefinition();
        columnDefinition.ColumnName = columnInfo.GetColumnName();
        columnDefinition.ColumnSize = "" + columnInfo.GetColumnSize();
        columnDefinition.Scale = "" + columnInfo.GetScale();
        columnDefinition.DataType = EvdeFen.Sql.SqlUtilities.GetSqlType(columnInfo.GetDataType());
        columnDefinition.IsKey = columnInfo.GetIsKey();
        columnDefinition.IsNullable = columnInfo.GetIsNullable();
        createTableColumnsList.Add(columnDefinition);
      }
      createTableSqlBuilder.SetCreateColumns(createTableColumnsList);
      return createTableSqlBuilder.Build();
    }
  }
  /// <summary>
  /// Hands result rows to the context through ReadRows.
  /// </summary>
  sealed internal class SelectQueryCommand : QueryCommandBase
  {
    protected internal override void HandleResultSet(EvdeFen.Sql.IResultSet rs)
    {
      ReadRows(rs);
    }
  }
  /// <summary>
  /// DmlCommand, UpdateCommand2 and DeleteCommand share the affected-row handling and differ only
  /// by type.
  /// </summary>
  sealed internal class DmlCommand : QueryCommandBase
  {
    protected internal override void HandleResultSet(EvdeFen.Sql.IResultSet rs)
    {
      ReadRowsAffected(rs);
    }
  }
  sealed internal class UpdateCommand2 : QueryCommandBase
  {
    protected internal override void HandleResultSet(EvdeFen.Sql.IResultSet rs)
    {
      ReadRowsAffected(rs);
    }
  }
  sealed internal class DeleteCommand : QueryCommandBase
  {
    protected internal override void HandleResultSet(EvdeFen.Sql.IResultSet rs)
    {
      ReadRowsAffected(rs);
    }
  }
  /// <summary>
  /// Answers single-table metadata lookups from loader first and forwards to the next IDataAccess
  /// when the loader has no answer.
  /// </summary>
  internal class MetadataFilterDataAccess : EvdeFen.Sql.ProxyIDataAccess
  {
    private IDataConnection2 connection;
    private ITableInfoProvider loader;
    private bool supportsExactMatch;
    public MetadataFilterDataAccess(IDataConnection2 connection, EvdeFen.Sql.IDataAccess next, ITableInfoProvider loader)
      : base(connection, next)
    {
      this.connection = connection;
      this.loader = loader;
      // Read once at construction with a default of false; GetTables uses this stored value, not
      // the live configuration.
      this.supportsExactMatch = AppConfig.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMetadataTableExactFilter, false);
    }
    public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schemaPattern, string tableName, string columnNamePattern)
    {
      // The loader is consulted only when StringUtil.Nm(tableName) is false. Catalog and schema
      // are first passed through StringUtil.Tf with the connection's own names, and those replaced
      // values are also what _next receives on a miss.
      if (!StringUtil.Nm(tableName))
      {
        catalog = StringUtil.Tf(catalog, connection.GetCatalogName());
        schemaPattern = StringUtil.Tf(schemaPattern, connection.GetSchemaName());
        EvdeFen.Sql.ColumnInfo[] c = loader.GetColumnInfos(catalog, schemaPattern, tableName);
        if (c != null)
        {
          return c;
        }
      }
      // Without a next proxy the result is an empty array, not null.
      if (_next != null)
      {
        return _next.GetColumns(catalog, schemaPattern, tableName, columnNamePattern);
      }
      return new EvdeFen.Sql.ColumnInfo[0];
    }

    public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schemaPattern, string tableName, string[] types)
    {
      if (!StringUtil.Nm(tableName))
      {
        catalog = StringUtil.Tf(catalog, connection.GetCatalogName());
        schemaPattern = StringUtil.Tf(schemaPattern, connection.GetSchemaName());
        // A loader hit is returned as a one-element array only if types is null or StringUtil.TA
        // accepts its table type. A hit of another type falls through to _next as a miss does.
        EvdeFen.Sql.TableInfo t = loader.GetTableInfo(catalog, schemaPattern, tableName);
        if (t != null)
        {
          if (types == null || StringUtil.TA(types, t.GetTableType()))
          {
            return new EvdeFen.Sql.TableInfo[] { t };
          }
        }
      }
      if (_next != null)
      {
        // Unless exact-match filtering is enabled, the table name is replaced by null before
        // forwarding, so _next receives no table name at all rather than the one requested.
        return _next.GetTables(catalog, schemaPattern, supportsExactMatch ? tableName : null, types);
      }
      return new EvdeFen.Sql.TableInfo[0];
    }
  }
  /// <summary>
  /// Shared by a producer that fills pages and a consumer that drains them. Filled pages wait in
  /// locatedPages and used pages return to availablePages for reuse, and each queue is guarded by
  /// its own lock.
  /// </summary>
  internal class PageBufferPool : IGroupState
  {
    private System.Collections.Queue availablePages;
    private System.Collections.Queue locatedPages;
    /// <summary>
    /// This is the limit on filled pages waiting in locatedPages; a value of zero or less falls
    /// back to 500.
    /// </summary>
    private readonly int pageQueueSize;
    private readonly ODataConnection2 connection;
    private readonly object availablePagesLock = new object();
    private readonly object availableRowsLock = new object();
    private int pageSize;
    private string[] columns;
    /// <summary>
    /// Close sets this flag, after which GetGroupAt stops waiting and returns whatever next()
    /// yields, even null.
    /// </summary>
    private bool eof;

    public PageBufferPool(int pageQueueSize, ODataConnection2 connection)
    {
      this.pageQueueSize = pageQueueSize > 0 ? pageQueueSize : 500;
      this.connection = connection;
    }

    /// <summary>
    /// Must run before the queue methods are used because it creates both queues; calling it again
    /// discards any pages still queued.
    /// </summary>
    public void BeginGroup(int totalRows, string[] columns)
    {
      availablePages = new System.Collections.Queue();
      this.columns = columns;
      if (columns.Length != 0)
      {
        // Integer division turns the total cell count into rows per page. A totalRows of 1000 with
        // 4 columns gives pageSize 250, each page then holds 250 * 4 = 1000 cells, and a totalRows
        // of 1001 also gives 250.
        pageSize = totalRows / columns.Length;
      }
      else
      {
        pageSize = 0;
      }
      // The argument is only the queue's initial capacity; the limit on queued pages is enforced
      // by act4perf, not by the Queue.
      locatedPages = new System.Collections.Queue(pageQueueSize);
    }

    public void Close()
    {
      eof = true;
    }

    /// <summary>
    /// Reuses a returned page when one exists, calling Finish to reset its cursor and clear its
    /// cells; otherwise it allocates a new QueryPageBuffer of pageSize rows.
    /// </summary>
    public IGroupBuilder GetCurrentGroup()
    {
      lock (availablePagesLock)
      {
        if (availablePages.Count == 0)
        {
          return new QueryPageBuffer(this, columns, pageSize);
        }
        IGroupBuilder page = (IGroupBuilder)availablePages.Dequeue();
        page.Finish();
        return page;
      }
    }

    /// <summary>
    /// act4perf runs before the lock is taken, so the producer is held back without holding
    /// availableRowsLock while it waits.
    /// </summary>
    public void SetCurrentGroup(IGroupBuilder page)
    {
      act4perf();
      lock (availableRowsLock)
      {
        this.addLocatedPage(page);
      }
    }

    /// <summary>
    /// A timeout of 0 returns after one attempt, and a positive timeout gives up once Clock.t()
    /// passes b. A negative timeout keeps polling until a page arrives or Close sets eof.
    /// </summary>
    public IRowLookup GetGroupAt(int timeout)
    {
      long b = Clock.t() + timeout;
      while (true)
      {
        // next() is tried before eof is checked, so pages queued before Close are still handed
        // out.
        IRowLookup page = this.next();
        if (page != null || eof)
        {
          return page;
        }
        if (timeout == 0)
        {
          return null;
        }
        if (timeout > 0 && Clock.t() > b)
        {
          return null;
        }

        // Monitor.Wait requires the lock to be held and releases it while waiting. It returns when
        // pulsed or after 20 ms, so the loop rechecks the queue even if no pulse comes.
        lock (availableRowsLock)
        {
          this.wait(availableRowsLock, 20);
        }
      }
    }

    /// <summary>
    /// Returns false before BeginGroup has created the queue.
    /// </summary>
    public bool HasGroups()
    {
      lock (availableRowsLock)
      {
        if (locatedPages == null)
        {
          return false;
        }
        return locatedPages.Count > 0;
      }
    }

    /// <summary>
    /// Returns a used page to the free queue; QueryPageBuffer.Reset calls this. The page's cells
    /// are cleared only when GetCurrentGroup takes it again.
    /// </summary>
    public void RemoveGroup(IGroupBuilder page)
    {
      lock (availablePagesLock)
      {
        availablePages.Enqueue(page);
      }
    }

    /// <summary>
    /// Each queue is cleared under its own lock, one after the other, and the null checks allow
    /// calling this before BeginGroup.
    /// </summary>
    public void ClearGroups()
    {
      lock (availablePagesLock)
      {
        if (availablePages != null)
        {
          availablePages.Clear();
        }
      }

      lock (availableRowsLock)
      {
        if (locatedPages != null)
        {
          locatedPages.Clear();
        }
      }
    }

    private IRowLookup next()
    {
      lock (availableRowsLock)
      {
        if (locatedPages.Count == 0)
        {
          return null;
        }
        return (IRowLookup)locatedPages.Dequeue();
      }
    }

    /// <summary>
    /// The caller must hold availableRowsLock, as SetCurrentGroup does.
    /// </summary>
    private void addLocatedPage(IGroupBuilder page)
    {
      locatedPages.Enqueue(page);
    }

    /// <summary>
    /// Holds the producer while locatedPages holds pageQueueSize or more pages, rechecking every 20
    /// ms. The first wait writes a suspend message, and leaving after any wait writes a resume
    /// message; both go through connection.WriteNamedCount with 5 as the second argument.
    /// </summary>
    private void act4perf()
    {
      bool inForceNotification = false;
      SqlStringBuilder sb = new SqlStringBuilder();
      while (true)
      {
        if (locatedPages.Count < pageQueueSize)
        {
          if (inForceNotification)
          {
            sb.C(0);
            // With 499 of 500 pages queued, the message reads [Download resume] 499/500(pages).
            sb.OGI("[Download resume] ").OGI(locatedPages.Count).OGI("/").OGI(pageQueueSize).OGI("(pages)");
            connection.WriteNamedCount(sb.ToString(), 5);
          }
          return;
        }
        lock (availableRowsLock)
        {
          this.wait(availableRowsLock, 20);
        }

        if (!inForceNotification)
        {
          sb.C(0);
          sb.OGI("[Download suspend] ").OGI(locatedPages.Count).OGI("/").OGI(pageQueueSize).OGI("(pages)");
          connection.WriteNamedCount(sb.ToString(), 5);
        }
        inForceNotification = true;
      }
    }

    private void wait(object lockObject, int waitTime)
    {
      System.Threading.Monitor.Wait(lockObject, waitTime);
    }
  }
  /// <summary>
  /// Stores a fixed number of string cells row by row in one flat array, at index row *
  /// GetRowCount() + col, so with 4 columns row 2, column 1 sits at 2 * 4 + 1 = 9. GetRowCount
  /// returns the column count and GetColumnCount returns the number of rows begun.
  /// </summary>
  sealed internal class QueryPageBuffer : IGroupBuilder, IRowLookup
  {
    private IGroupState buffer;
    private string[] totalRows;
    private int cursor;
    private int rowCount;
    private string[] columns;

    public QueryPageBuffer(IGroupState buffer, string[] columns, int rowCount)
    {
      this.buffer = buffer;
      this.columns = columns;
      this.rowCount = rowCount;
      // The array is allocated once per page with rowCount * columns.Length cells, and recycling
      // through the pool reuses it.
      this.totalRows = new string[rowCount * GetRowCount()];
    }

    /// <summary>
    /// Starts the next row. Once rowCount rows are begun, further calls throw, and with rowCount 0
    /// the first call already throws.
    /// </summary>
    public void Begin()
    {
      if (cursor >= rowCount)
      {
        throw ErrorFactory.N("QueryPageBuffer", "Too many rows added to the page.", System.Array.Empty<object>());
      }
      cursor++;
    }

    /// <summary>
    /// Writes into the most recently begun row (cursor - 1), so Begin must come first.
    /// </summary>
    public void AddGroupItem(int x, string value)
    {
      if (x < 0 || x >= GetRowCount())
      {
        throw ErrorFactory.N("QueryPageBuffer", "Invalid column index", System.Array.Empty<object>());
      }
      if (cursor <= 0)
      {
        throw ErrorFactory.N("QueryPageBuffer", "Invalid row.", System.Array.Empty<object>());
      }
      int rowIndex = cursor - 1;
      totalRows[rowIndex * GetRowCount() + x] = value;
    }

    /// <summary>
    /// Unlike AddGroupItem, this writes to any row already begun, from 0 to cursor - 1.
    /// </summary>
    public void AddGroupRange(int row, int col, string value)
    {
      if (col < 0 || col >= GetRowCount())
      {
        throw ErrorFactory.N("QueryPageBuffer", "Invalid column index", System.Array.Empty<object>());
      }
      if (cursor <= 0 || row < 0 || row >= cursor)
      {
        throw ErrorFactory.N("QueryPageBuffer", "Invalid row.", System.Array.Empty<object>());
      }
      totalRows[row * GetRowCount() + col] = value;
    }

    /// <summary>
    /// True once exactly rowCount rows are begun; a page with rowCount 0 is complete from the
    /// start.
    /// </summary>
    public bool IsComplete()
    {
      return cursor == rowCount;
    }

    /// <summary>
    /// Clears the cells as well as the cursor, so a recycled page never exposes values from its
    /// previous use.
    /// </summary>
    public void Finish()
    {
      cursor = 0;
      Array.Clear(totalRows, 0, totalRows.Length);
    }

    public string[] GetKeys()
    {
      return columns;
    }

    public int GetRowCount()
    {
      return columns.Length;
    }

    public int GetColumnCount()
    {
      return cursor;
    }

    /// <summary>
    /// Reads only rows already begun; a begun row whose cells were never written returns null.
    /// </summary>
    public string GetKeyValue(int row, int col)
    {
      if (row < 0 || row >= cursor)
      {
        throw ErrorFactory.N("QueryPageBuffer", "Invalid row index", System.Array.Empty<object>());
      }
      if (col < 0 || col >= GetRowCount())
      {
        throw ErrorFactory.N("QueryPageBuffer", "Invalid column index", System.Array.Empty<object>());
      }
      return totalRows[row * GetRowCount() + col];
    }

    /// <summary>
    /// Hands this page back to the owning pool, whose next GetCurrentGroup may clear and reuse it,
    /// so the page should not be read afterwards.
    /// </summary>
    public void Reset()
    {
      buffer.RemoveGroup(this);
    }
  }

}
