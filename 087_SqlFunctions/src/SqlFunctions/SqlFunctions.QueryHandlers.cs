/*
 * Computes relative date ranges for SQL literals, maps function names to implementing types, and
 * runs parsed queries against a provider connection, with paged buffering of result rows. The five
 * DateLiteral subclasses build their bounds the same way: shift a fresh DateValue, snap it to the
 * first of a month or year at midnight, then format it through the context's naming rules as a
 * DATETIME value. QueryExecutorBase2.Execute reads its connection, parser and parameters from
 * ConnectionProperties, creates any missing tables, runs the query and passes the result set to a
 * subclass that emits rows or an affected-row count. PagePool and PageBuffer form a bounded
 * producer/consumer cycle: pages go from Acquire to Release to GetEntry, and then back through
 * Retire.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using EvdeFen.Sql;
namespace SqlFunctions
{
    /// <summary>
    /// Range covering the Amount whole months before the month of a new DateValue. Example: in May
    /// with Amount 2, the start is March 1 00:00 and the end is May 1 00:00. With Amount 0 the
    /// start and end are equal.
    /// </summary>
    internal sealed class LastNMonthsFunction : DateLiteral
    {
        public LastNMonthsFunction(IDataContext context) : base(context)
        {
        }
        public override string LiteralName()
        {
            return "LAST_N_MONTHS";
        }
        /// <summary>
        /// Shifts back Amount months, then rebuilds the date on day 1 at midnight, so the day and
        /// time of the starting DateValue never reach the result.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression StartValue()
        {
            DateValue date = new DateValue();
            date.AddMonths((-1) * base.Amount);
            date = new DateValue(date.GetYear(), date.GetMonth(), 1,0,0,0);
            return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, Context.GetNamingRules().FormatObject(date));
        }
        /// <summary>
        /// The end is the first day of the starting month at midnight, so the current month itself
        /// is outside the range.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression EndValue()
        {
            DateValue date = new DateValue();
            date = new DateValue(date.GetYear(), date.GetMonth(), 1,0,0,0);
            return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, Context.GetNamingRules().FormatObject(date));
        }
    }
    /// <summary>
    /// Range of Amount whole quarters that begins at the next quarter boundary. Quarters start in
    /// January, April, July and October.
    /// </summary>
    internal sealed class NextNQuartersFunction : DateLiteral
    {
        public NextNQuartersFunction(IDataContext context) : base(context)
        {
        }
        public override string LiteralName()
        {
            return "NEXT_N_QUARTERS";
        }
        /// <summary>
        /// (month - 1) % 3 is the month's position inside its quarter (0, 1 or 2), so 3 minus that
        /// value reaches the next quarter start. Examples: May gives 3 - 1 = 2 and lands on July;
        /// January gives 3 and lands on April; March gives 1 and lands on April.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression StartValue()
        {
            DateValue date = new DateValue();
            date.AddMonths(3 - (date.GetMonth() - 1) % 3);
            date = new DateValue(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
            return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, Context.GetNamingRules().FormatObject(date));
        }
        /// <summary>
        /// The end adds 3 * Amount months to the start shift. Example: May with Amount 2 shifts by
        /// 2 + 6 = 8 months, to January 1 of the next year.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression EndValue()
        {
            DateValue date = new DateValue();
            date.AddMonths(3 - (date.GetMonth() - 1) % 3 + 3 * base.Amount);
            date = new DateValue(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
            return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, Context.GetNamingRules().FormatObject(date));
        }
    }
    /// <summary>
    /// Range of Amount whole quarters that ends at the start of the current quarter.
    /// </summary>
    internal sealed class LastNQuartersFunction : DateLiteral
    {
        public LastNQuartersFunction(IDataContext context) : base(context)
        {
        }
        public override string LiteralName()
        {
            return "LAST_N_QUARTERS";
        }
        /// <summary>
        /// Steps back to the start of the current quarter, then back 3 * Amount months more.
        /// Example: May with Amount 2 shifts by -(1 + 6) = -7, to October 1 of the previous year.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression StartValue()
        {
            DateValue date = new DateValue();
            date.AddMonths((-1) * ((date.GetMonth() - 1) % 3 + 3 * base.Amount));
            date = new DateValue(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
            return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, Context.GetNamingRules().FormatObject(date));
        }
        /// <summary>
        /// Shifts back only by the month's position inside its quarter. Example: May shifts by -1
        /// and gives April 1, so the current quarter is excluded from the range.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression EndValue()
        {
            DateValue date = new DateValue();
            date.AddMonths((-1) * ((date.GetMonth() - 1) % 3));
            date = new DateValue(date.GetYear(), date.GetMonth(), 1,0,0,0);
            return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, Context.GetNamingRules().FormatObject(date));
        }
    }
    /// <summary>
    /// Range of Amount whole calendar years that begins on January 1 of the year after the starting
    /// date.
    /// </summary>
    internal sealed class NextNYearsFunction : DateLiteral
    {
        public NextNYearsFunction(IDataContext context) : base(context)
        {
        }
        public override string LiteralName()
        {
            return "NEXT_N_YEARS";
        }
        /// <summary>
        /// Only the year survives the rebuild. Month and day are forced to January 1, so the month
        /// of the starting date has no effect.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression StartValue()
        {
            DateValue date = new DateValue();
            date.AddYears(1);
            date = new DateValue(date.GetYear(), 1, 1, 0, 0, 0);
            return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, Context.GetNamingRules().FormatObject(date));
        }
        /// <summary>
        /// Example: in year Y with Amount 2, the start is January 1 of Y+1 and the end is January 1
        /// of Y+3.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression EndValue()
        {
            DateValue date = new DateValue();
            date.AddYears(1 + base.Amount);
            date = new DateValue(date.GetYear(), 1, 1, 0, 0, 0);
            return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, Context.GetNamingRules().FormatObject(date));
        }
    }
    /// <summary>
    /// Range of Amount whole calendar years that ends on January 1 of the starting year. Example:
    /// in year Y with Amount 3, the range runs from January 1 of Y-3 to January 1 of Y.
    /// </summary>
    internal sealed class LastNYearsFunction : DateLiteral
    {
        public LastNYearsFunction(IDataContext context) : base(context)
        {
        }
        public override string LiteralName()
        {
            return "LAST_N_YEARS";
        }
        public override EvdeFen.Sql.SqlValueExpression StartValue()
        {
            DateValue date = new DateValue();
            date.AddYears((-1) * base.Amount);
            date = new DateValue(date.GetYear(), 1, 1, 0, 0, 0);
            return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, Context.GetNamingRules().FormatObject(date));
        }
        public override EvdeFen.Sql.SqlValueExpression EndValue()
        {
            DateValue date = new DateValue();
            date = new DateValue(date.GetYear(), 1, 1, 0, 0, 0);
            return new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME, Context.GetNamingRules().FormatObject(date));
        }
    }
    /// <summary>
    /// Maps fully qualified function names to the types that implement them. Names not found here
    /// are looked up in FormatterRegistry.
    /// </summary>
    internal class FunctionTypeRegistry
    {
        /// <summary>
        /// Stays null until the first lookup. After that it holds the complete map and is never
        /// modified again.
        /// </summary>
        private static Dictionary<string, Type> functionTypes = null;
        private static object syncRoot = new object();
        /// <summary>
        /// The map is built with double-checked locking. The outer null test keeps later calls from
        /// taking the lock, and the inner test stops a second thread that waited on the lock from
        /// building the map again.
        /// </summary>
        public static Type ResolveFunctionType(string name)
        {
            if (FunctionTypeRegistry.functionTypes == null)
            {
                lock (FunctionTypeRegistry.syncRoot)
                {
                    if (FunctionTypeRegistry.functionTypes == null)
                    {
                        // The map is filled in a local variable and published only when complete,
                        // so a reader that skips the lock never sees a partial map. Every key must
                        // be unique: a duplicate Add throws before publishing, and the next call
                        // would then try the build again.
                        Dictionary<string, Type> d = new Dictionary<string, Type>();
                        d.Add("MELMETRO.FORMATTERS.ABS2", typeof(AbsFunction));
                        d.Add("MELMETRO.FORMATTERS.ACOS", typeof(AcosFunction));
                        d.Add("MELMETRO.FORMATTERS.ASCII", typeof(AsciiFunction));
                        d.Add("MELMETRO.FORMATTERS.ASIN", typeof(AsinFunction));
                        d.Add("MELMETRO.FORMATTERS.ATAN", typeof(AtanFunction));
                        d.Add("MELMETRO.FORMATTERS.ATN2", typeof(Atan2Function));
                        d.Add("MELMETRO.FORMATTERS.CEILING2", typeof(CeilingFunction));
                        d.Add("MELMETRO.FORMATTERS.CHAR2", typeof(CharFunction));
                        d.Add("MELMETRO.FORMATTERS.CHARINDEX", typeof(CharIndexFunction));
                        d.Add("MELMETRO.FORMATTERS.CONCAT", typeof(ConcatFunction));
                        d.Add("MELMETRO.FORMATTERS.CONTAINS2", typeof(ContainsFunction));
                        d.Add("MELMETRO.FORMATTERS.COS", typeof(CosFunction));
                        d.Add("MELMETRO.FORMATTERS.COT", typeof(CotFunction));
                        d.Add("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(CurrentDateFunction));
                        d.Add("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(CurrentTimestampFunction));
                        d.Add("MELMETRO.FORMATTERS.DATEADD2", typeof(DateAddFunction));
                        d.Add("MELMETRO.FORMATTERS.DATEDIFF2", typeof(DateDiffFunction));
                        d.Add("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(DateFromPartsFunction));
                        d.Add("MELMETRO.FORMATTERS.DATENAME", typeof(DateNameFunction));
                        d.Add("MELMETRO.FORMATTERS.DATEPART", typeof(DatePartFunction));
                        d.Add("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(DateTime2FromPartsFunction));
                        d.Add("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(DateTimeFromPartsFunction));
                        d.Add("MELMETRO.FORMATTERS.DAY2", typeof(DayFunction));
                        d.Add("MELMETRO.FORMATTERS.DEGREES", typeof(DegreesFunction));
                        d.Add("MELMETRO.FORMATTERS.EOMONTH", typeof(EomonthFunction));
                        d.Add("MELMETRO.FORMATTERS.ENDSWITH2", typeof(EndsWithFunction));
                        d.Add("MELMETRO.FORMATTERS.EXP", typeof(ExpFunction));
                        d.Add("MELMETRO.FORMATTERS.EXPR2", typeof(ExprFunction));
                        d.Add("MELMETRO.FORMATTERS.FLOOR2", typeof(FloorFunction2));
                        d.Add("MELMETRO.FORMATTERS.FORMAT", typeof(Formatters.FormatFunction));
                        d.Add("MELMETRO.FORMATTERS.GETDATE", typeof(GetDateFunction2));
                        d.Add("MELMETRO.FORMATTERS.GETUTCDATE", typeof(GetUtcDateFunction2));
                        d.Add("MELMETRO.FORMATTERS.INDEXOF", typeof(IndexOfFunction2));
                        d.Add("MELMETRO.FORMATTERS.ISDATE", typeof(IsDateFunction2));
                        d.Add("MELMETRO.FORMATTERS.ISNULL", typeof(IsNullFunction));
                        d.Add("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(JsonExtractFunction2));
                        d.Add("MELMETRO.FORMATTERS.LEFT", typeof(LeftFunction));
                        d.Add("MELMETRO.FORMATTERS.LEN", typeof(LengthFunction));
                        d.Add("MELMETRO.FORMATTERS.LOG", typeof(LogFunction));
                        d.Add("MELMETRO.FORMATTERS.LOG10", typeof(Log10Function));
                        d.Add("MELMETRO.FORMATTERS.LOWER", typeof(LowerFunction));
                        d.Add("MELMETRO.FORMATTERS.LTRIM", typeof(LeftTrimFunction));
                        d.Add("MELMETRO.FORMATTERS.MONTH2", typeof(MonthFunction));
                        d.Add("MELMETRO.FORMATTERS.NCHAR", typeof(NcharFunction));
                        d.Add("MELMETRO.FORMATTERS.PATINDEX", typeof(PatIndexFunction));
                        d.Add("MELMETRO.FORMATTERS.PI", typeof(PiFunction));
                        d.Add("MELMETRO.FORMATTERS.POWER", typeof(PowerFunction));
                        d.Add("MELMETRO.FORMATTERS.QUOTENAME", typeof(QuoteNameFunction2));
                        d.Add("MELMETRO.FORMATTERS.RADIANS", typeof(RadiansFunction2));
                        d.Add("MELMETRO.FORMATTERS.RAND2", typeof(RandFunction2));
                        d.Add("MELMETRO.FORMATTERS.REPLACE2", typeof(ReplaceFunction2));
                        d.Add("MELMETRO.FORMATTERS.REPLICATE", typeof(ReplicateFunction2));
                        d.Add("MELMETRO.FORMATTERS.REVERSE", typeof(ReverseFunction2));
                        d.Add("MELMETRO.FORMATTERS.RIGHT", typeof(RightFunction2));
                        d.Add("MELMETRO.FORMATTERS.ROUND2", typeof(RoundFunction2));
                        d.Add("MELMETRO.FORMATTERS.RTRIM", typeof(RightTrimFunction));
                        d.Add("MELMETRO.FORMATTERS.SIGN", typeof(SignFunction2));
                        d.Add("MELMETRO.FORMATTERS.SIN", typeof(SinFunction2));
                        d.Add("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(SmallDateTimeFromPartsFunction2));
                        d.Add("MELMETRO.FORMATTERS.SOUNDEX", typeof(SoundexFunction2));
                        d.Add("MELMETRO.FORMATTERS.SPACE", typeof(SpaceFunction2));
                        d.Add("MELMETRO.FORMATTERS.SQRT2", typeof(SqrtFunction2));
                        d.Add("MELMETRO.FORMATTERS.SQUARE", typeof(SquareFunction2));
                        d.Add("MELMETRO.FORMATTERS.STARTSWITH2", typeof(StartsWithFormatter));
                        d.Add("MELMETRO.FORMATTERS.STR", typeof(FloatToStringFormatter));
                        d.Add("MELMETRO.FORMATTERS.STUFF", typeof(StuffFormatter));
                        d.Add("MELMETRO.FORMATTERS.SUBSTRING2", typeof(SubstringFormatter));
                        d.Add("MELMETRO.FORMATTERS.SYSDATETIME", typeof(SysDateTimeFormatter));
                        d.Add("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(SysUtcDateTimeFormatter));
                        d.Add("MELMETRO.FORMATTERS.TAN", typeof(TangentFormatter));
                        d.Add("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(TimeFromPartsFormatter));
                        d.Add("MELMETRO.FORMATTERS.TRIM2", typeof(TrimFormatter));
                        d.Add("MELMETRO.FORMATTERS.TOSTRING", typeof(ToStringFormatter));
                        d.Add("MELMETRO.FORMATTERS.UNICODE", typeof(UnicodeFormatter));
                        d.Add("MELMETRO.FORMATTERS.UPPER", typeof(UpperFormatter));
                        d.Add("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XmlExtractFormatter));
                        d.Add("MELMETRO.FORMATTERS.YEAR2", typeof(YearFormatter2));
                        FunctionTypeRegistry.functionTypes = d;
                    }
                }
            }
            // Lookup uses the Dictionary's default string comparer, so keys match only with
            // exactly the same case and spelling.
            if (FunctionTypeRegistry.functionTypes.ContainsKey(name))
            {
                return FunctionTypeRegistry.functionTypes[name];
            }
            return FormatterRegistry.GetFormatterType(name);
        }
    }
    /// <summary>
    /// Base for provider option extensions. It holds the connection and resolves a DbOptionBuilder
    /// by the key that the subclass supplies.
    /// </summary>
    internal abstract class ProviderOptionsBase : EvdeFen.Sql.IProviderOptionsExtension, ISupportConnection
    {
        private IDataConnection connection;
        /// <summary>
        /// Created empty by SetConnection. Until SetConnection has run it is null, so
        /// ResolveOptionBuilder must not be called before it when the key is non-null.
        /// </summary>
        private Dictionary<string, DbOptionBuilder> optionBuilders;
        public abstract void Initialize();
        protected internal abstract string GetOptionsKey();
        /// <summary>
        /// Every call replaces the builder dictionary with a new empty one, so any builders stored
        /// for an earlier connection are dropped.
        /// </summary>
        public void SetConnection(EvdeFen.Sql.IDataConnection connection)
        {
            this.connection = connection;
            this.optionBuilders = new Dictionary<string, DbOptionBuilder>();
        }
        /// <summary>
        /// GetConnection and GetDataConnection return the same stored field.
        /// </summary>
        public EvdeFen.Sql.IDataConnection GetConnection()
        {
            return this.connection;
        }
        public EvdeFen.Sql.IDataConnection GetDataConnection()
        {
            return this.connection;
        }
        /// <summary>
        /// Reads the option from whichever builder ResolveOptionBuilder picks: a keyed builder if
        /// one exists, otherwise the shared defaults.
        /// </summary>
        public object GetConfig(EvdeFen.Sql.DbOptions option)
        {
            return this.ResolveOptionBuilder().GetConfigAsObject(option);
        }
        /// <summary>
        /// A null key, or a key missing from the dictionary, falls back to
        /// ConfigHost.DefaultOptions, so this method never returns a per-instance builder that is
        /// absent.
        /// </summary>
        protected internal DbOptionBuilder ResolveOptionBuilder()
        {
            string key = this.GetOptionsKey();
            if (key != null && this.optionBuilders.ContainsKey(key))
            {
                return this.optionBuilders[key];
            }
            return ConfigHost.DefaultOptions;
        }
    }
    /// <summary>
    /// Forwards every member to innerConnection without changing arguments or results. Subclasses
    /// can override the virtual members to change single behaviours. ListConnectionPropertyNames
    /// and Prepare are not virtual, so they always forward.
    /// </summary>
    internal class DelegatingConnection : IDataContext, EvdeFen.Sql.IDataConnection, IProviderHost
    {
        /// <summary>
        /// Must be assigned before any member is called; no forwarding method checks it for null.
        /// </summary>
        protected internal IDataContext innerConnection;
        public virtual EvdeFen.Sql.IDataAccess GetReadAccess()
        {
            return this.innerConnection.GetReadAccess();
        }
        public virtual EvdeFen.Sql.IDataAccess GetWriteAccess()
        {
            return this.innerConnection.GetWriteAccess();
        }
        public virtual CacheManager GetBatchScheduler()
        {
            return this.innerConnection.GetBatchScheduler();
        }
        public virtual CacheConnection CreateTransaction(bool value)
        {
            return this.innerConnection.CreateTransaction(value);
        }
        public virtual IParserFactory GetParserFactory()
        {
            return this.innerConnection.GetParserFactory();
        }
        public virtual string GetCatalogName()
        {
            return this.innerConnection.GetCatalogName();
        }
        public virtual string GetSchemaName()
        {
            return this.innerConnection.GetSchemaName();
        }
        public ItemList<string> ListConnectionPropertyNames()
        {
            return this.innerConnection.ListConnectionPropertyNames();
        }
        public virtual string GetConnectionProperty(string name)
        {
            return this.innerConnection.GetConnectionProperty(name);
        }
        public virtual void SetConnectionProperty(string name, string value)
        {
            this.innerConnection.SetConnectionProperty(name, value);
        }
        public virtual EvdeFen.Sql.CatalogInfo[] GetCatalogs()
        {
            return this.innerConnection.GetCatalogs();
        }
        public virtual EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
        {
            return this.innerConnection.GetSchemas(catalog);
        }
        public virtual EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table)
        {
            return this.innerConnection.GetTables(catalog, schema, table);
        }
        public virtual EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string view)
        {
            return this.innerConnection.GetViews(catalog, schema, view);
        }
        public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            return this.innerConnection.GetColumns(catalog, schema, table);
        }
        public virtual EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            return this.innerConnection.GetProcedures(catalog, schema, procedure);
        }
        public virtual EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            return this.innerConnection.GetProcedureParameters(catalog, schema, procedure);
        }
        public virtual object GetDbOption(EvdeFen.Sql.DbOptions option)
        {
            return this.innerConnection.GetDbOption(option);
        }
        public virtual void RegisterFunction(EvdeFen.Sql.IFunction function)
        {
            this.innerConnection.RegisterFunction(function);
        }
        public virtual bool GetBoolOption(string name, bool defaultValue)
        {
            return this.innerConnection.GetBoolOption(name, defaultValue);
        }
        public virtual int GetIntOption(string name, int defaultValue)
        {
            return this.innerConnection.GetIntOption(name, defaultValue);
        }
        public virtual object GetOption(EvdeFen.Sql.DbOptions option)
        {
            return this.innerConnection.GetOption(option);
        }
        public virtual string GetStringOption(EvdeFen.Sql.DbOptions option, string defaultValue)
        {
            return this.innerConnection.GetStringOption(option, defaultValue);
        }
        public virtual string[] GetStringArrayOption(EvdeFen.Sql.DbOptions option, string[] defaultValue)
        {
            return this.innerConnection.GetStringArrayOption(option, defaultValue);
        }
        public virtual bool GetBoolOptionFor(EvdeFen.Sql.DbOptions option, bool defaultValue)
        {
            return this.innerConnection.GetBoolOptionFor(option, defaultValue);
        }
        public virtual int GetIntOptionFor(EvdeFen.Sql.DbOptions option, int defaultValue)
        {
            return this.innerConnection.GetIntOptionFor(option, defaultValue);
        }
        public virtual bool IsFeatureEnabled(string feature)
        {
            return this.innerConnection.IsFeatureEnabled(feature);
        }
        public virtual string GetVersion()
        {
            return this.innerConnection.GetVersion();
        }
        public virtual EvdeFen.Sql.SourceDataTimeFormats GetTimeFormats()
        {
            return this.innerConnection.GetTimeFormats();
        }
        public virtual ConnectionTypeConverter GetCaseRules()
        {
            return this.innerConnection.GetCaseRules();
        }
        public virtual ConnectionTypeConverter GetNamingRules()
        {
            return this.innerConnection.GetNamingRules();
        }
        public virtual EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement statement)
        {
            return this.innerConnection.GetFunctionResolver(statement);
        }
        public virtual EvdeFen.Sql.ILogger GetLogger()
        {
            return this.innerConnection.GetLogger();
        }
        public virtual EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation()
        {
            return this.innerConnection.GetQueryEvaluation();
        }
        public virtual ResultContext GetEvaluator()
        {
            return this.innerConnection.GetEvaluator();
        }
        public virtual EvdeFen.Sql.FormulaEvaluationContext GetFormulaContext()
        {
            return this.innerConnection.GetFormulaContext();
        }
        public virtual EvdeFen.Sql.NormalizationOption GetNormalization()
        {
            return this.innerConnection.GetNormalization();
        }
        public virtual EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder()
        {
            return this.innerConnection.GetFormulaBuilder();
        }
        public virtual object CreateInstance(System.Type type)
        {
            return this.innerConnection.CreateInstance(type);
        }
        public virtual void LogMessage(string message, int level, string source, string detail)
        {
            this.innerConnection.LogMessage(message, level, source, detail);
        }
        public virtual void Reset()
        {
            this.innerConnection.Reset();
        }
        public virtual void RegisterAlias(string name, string target, string alias)
        {
            this.innerConnection.RegisterAlias(name, target, alias);
        }
        public TypedHashtable<string, ColumnInfoCollection> Prepare(EvdeFen.Sql.SqlStatement statement)
        {
            return this.innerConnection.Prepare(statement);
        }
        public virtual ConnectionSettings GetSession()
        {
            return this.innerConnection.GetSession();
        }
        public virtual uint GetHandle()
        {
            return this.innerConnection.GetHandle();
        }
        public virtual ProviderConnection2 GetEngineMode()
        {
            return this.innerConnection.GetEngineMode();
        }
        public virtual void Disconnect2()
        {
            this.innerConnection.Disconnect2();
        }
        public virtual BulkRowsTable GetSettings()
        {
            return this.innerConnection.GetSettings();
        }
        public virtual ItemList<string> GetStrings(string key)
        {
            return this.innerConnection.GetStrings(key);
        }
        public virtual void WriteLog(string message, int level)
        {
            this.innerConnection.WriteLog(message, level);
        }
        public virtual void LogException(System.Exception exception, int level)
        {
            this.innerConnection.LogException(exception, level);
        }
    }
    internal abstract partial class QueryExecutorBase2 : OperationBase
    {
        /// <summary>
        /// These fields are filled by InitializeContext and are only meaningful after it has run in
        /// Execute.
        /// </summary>
        protected internal ConnectionProperties context;
        protected internal ProviderConnection2 connection;
        protected internal EvdeFen.Sql.SqlParser sqlParser;
        protected internal EvdeFen.Sql.QueryParameterCollection queryParameters;
        protected internal EvdeFen.Sql.IDataAccess dataAccess;
        protected internal MetadataConnection metadataReader;
        protected internal abstract void ProcessResults(EvdeFen.Sql.IResultSet resultSet);
        /// <summary>
        /// Always returns null.
        /// </summary>
        public string GetCommandText()
        {
            return null;
        }
        /// <summary>
        /// The order matters. InitializeContext must run first because CreateTempTables and the
        /// query both need sqlParser, dataAccess and metadataReader. Tables are created before the
        /// query so that the statement finds them. InitializeContext and CreateTempTables sit
        /// outside the try, but each wraps its own failures. Exceptions from OnBeforeExecute are
        /// not wrapped.
        /// </summary>
        public void Execute(ConnectionProperties properties)
        {
            this.InitializeContext(properties);
            this.OnBeforeExecute();
            this.CreateTempTables();
            EvdeFen.Sql.IDataStatement dataStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            try
            {
                // Any failure while creating the statement, executing it or processing results is
                // rethrown as a ProviderException that keeps the original as inner exception.
                EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(this.sqlParser, 1);
                dataStatement = this.dataAccess.CreateStatement(query);
                resultSet = this.dataAccess.ExecuteQuery(dataStatement, this.queryParameters, 0);
                this.ProcessResults(resultSet);
            }
            catch (System.Exception e)
            {
                throw new ProviderException("Core", StringUtil2.GetMessage(e), e);
            }
            finally
            {
                // The result set is closed before its statement. Errors while closing are
                // swallowed so they cannot replace an exception already in flight.
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
                if (dataStatement != null)
                {
                    try
                    {
                        dataStatement.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Hook that runs after the context is set and before tables are created. The default does
        /// nothing.
        /// </summary>
        protected internal virtual void OnBeforeExecute()
        {
        }
        /// <summary>
        /// Expects the properties to hold "connection", "query" and "parameters" objects of the
        /// cast types. A value of another type makes the cast throw InvalidCastException, and that
        /// exception is not wrapped.
        /// </summary>
        protected internal void InitializeContext(ConnectionProperties properties)
        {
            this.context = properties;
            this.connection = (ProviderConnection2)properties.GetObject("connection");
            this.sqlParser = (EvdeFen.Sql.SqlParser)properties.GetObject("query");
            this.queryParameters = (EvdeFen.Sql.QueryParameterCollection)properties.GetObject("parameters");
            this.metadataReader = new MetadataConnection(this.connection, null);
            try
            {
                // The access object comes from CreateTransaction(false). A failure here is wrapped
                // as a ProviderException, the same way as query failures.
                this.dataAccess = this.connection.CreateTransaction(false);
            }
            catch (System.Exception e)
            {
                throw new ProviderException("Core", StringUtil2.GetMessage(e), e);
            }
        }
        /// <summary>
        /// For a SELECT, every table the statement references is checked. Any other statement has a
        /// single target table from GetTable.
        /// </summary>
        protected internal void CreateTempTables()
        {
            EvdeFen.Sql.SqlStatement statement = this.sqlParser.GetStatement();
            if (statement is EvdeFen.Sql.SqlSelectStatement)
            {
                foreach (EvdeFen.Sql.SqlTable t in ((EvdeFen.Sql.SqlSelectStatement)statement).GetTables())
                {
                    this.CreateTempTable(t);
                }
            }
            else
            {
                this.CreateTempTable(statement.GetTable());
            }
        }
        /// <summary>
        /// Emits one context row for each result-set row. A null result set or null metadata emits
        /// nothing.
        /// </summary>
        protected internal void ReadRows(EvdeFen.Sql.IResultSet resultSet)
        {
            if (resultSet == null)
            {
                return;
            }
            EvdeFen.Sql.ColumnInfo[] columnInfos = resultSet.GetMetadata();
            if (columnInfos == null)
            {
                return;
            }
            // Keys are the lowercased column aliases, so later lookups by name must use lowercase.
            // ToLower uses the current culture.
            SynchronizedHashtable columnIndexes = new SynchronizedHashtable();
            for (int i = 0; i < columnInfos.Length; i++)
            {
                string s = columnInfos[i].GetColumnAlias().ToLower();
                columnIndexes.Put(s, i);
            }
            DataRow2 row = this.context.GetRow();
            // The shared row is reused for every record. New-row mode is set once, before the
            // loop.
            row.SetNewRowMode(true);
            ObjectList values;
            while (resultSet.Next())
            {
                // A fresh list per record, resized to the column count so that ReplaceAt can fill
                // each index.
                values = new ObjectList(columnInfos.Length);
                values.Resize(columnInfos.Length);
                row.SetColumnIndexes(columnIndexes);
                for (int i = 0; i < columnInfos.Length; i++)
                {
                    // Each value is cast to string. A non-string value would make the cast throw,
                    // and Execute would then wrap that as a ProviderException.
                    string val = (string)resultSet.GetValue(i, 16);
                    values.ReplaceAt(i, val);
                }
                row.SetValues(values);
                // The row is emitted right after its values are set, so the next record can
                // overwrite them.
                this.context.EmitRow();
            }
        }
        protected internal void ReportAffectedRows(EvdeFen.Sql.IResultSet resultSet)
        {
            if (resultSet == null)
            {
                return;
            }
            int rowsAffected = resultSet.GetRowsAffected();
            this.context.SetValue("@affectedrows", "" + rowsAffected);
            this.context.EmitRow();
        }
        /// <summary>
        /// Creates a table only if it does not already exist. Column definitions come from the
        /// connection's catalog and schema metadata for the table name.
        /// </summary>
        private void CreateTempTable(EvdeFen.Sql.SqlTable table)
        {
            if (TableOperations2.TableExists(this.dataAccess, table))
            {
                return;
            }
            EvdeFen.Sql.IDataStatement dataStatement = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            try
            {
                EvdeFen.Sql.ColumnInfo[] dataType = this.metadataReader.GetColumns(this.connection.GetCatalogName(), this.connection.GetSchemaName(), table.GetName());
                // The CREATE TABLE text is built, parsed again and run with no parameters. Its
                // result set and statement are closed in the same way as in Execute.
                EvdeFen.Sql.SqlParser paramSqlParser = EvdeFen.Sql.SqlParser.Parse(QueryExecutorBase2.BuildCreateTableSql(table, dataType));
                EvdeFen.Sql.SQLQuery paramQuery = new EvdeFen.Sql.SQLQuery(paramSqlParser, 1);
                dataStatement = this.dataAccess.CreateStatement(paramQuery);
                resultSet = this.dataAccess.ExecuteQuery(dataStatement, null, 0);
            }
            catch (System.Exception e)
            {
                throw new ProviderException("Core", StringUtil2.GetMessage(e), e);
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
                if (dataStatement != null)
                {
                    try
                    {
                        dataStatement.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Copies each column's name, size, scale, mapped SQL type, key flag and nullability into a
        /// column definition. Size and scale are stored as strings. An empty columns array produces
        /// a CREATE statement with no columns.
        /// </summary>
        private static string BuildCreateTableSql(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns)
        {
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetCreateStatement(new EvdeFen.Sql.SqlCreateTableStatement(null));
            builder.SetTable(table);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> createColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
            for (int i = 0; i < columns.Length; i++)
            {
                EvdeFen.Sql.ColumnInfo c = columns[i];
                EvdeFen.Sql.SqlColumnDefinition column = new EvdeFen.Sql.SqlColumnDefinition();
                column.ColumnName = c.GetColumnName();
                column.ColumnSize = "" + c.GetColumnSize();
                column.Scale = "" + c.GetScale();
                column.DataType = EvdeFen.Sql.SqlUtilities.GetSqlType(c.GetDataType());
                column.IsKey = c.GetIsKey();
                column.IsNullable = c.GetIsNullable();
                createColumns.Add(column);
            }
            builder.SetCreateColumns(createColumns);
            return builder.Build();
        }
    }
    /// <summary>
    /// Turns a query result into emitted rows.
    /// </summary>
    internal sealed class RowResultHandler : QueryExecutorBase2
    {
        protected internal override void ProcessResults(EvdeFen.Sql.IResultSet resultSet)
        {
            base.ReadRows(resultSet);
        }
    }
    /// <summary>
    /// Reports only the affected-row count and reads no row data.
    /// </summary>
    internal sealed class AffectedRowsHandler : QueryExecutorBase2
    {
        protected internal override void ProcessResults(EvdeFen.Sql.IResultSet resultSet)
        {
            base.ReportAffectedRows(resultSet);
        }
    }
    /// <summary>
    /// Reports only the affected-row count, like AffectedRowsHandler.
    /// </summary>
    internal sealed class ExecuteNonQueryHandler : QueryExecutorBase2
    {
        protected internal override void ProcessResults(EvdeFen.Sql.IResultSet resultSet)
        {
            base.ReportAffectedRows(resultSet);
        }
    }
    /// <summary>
    /// Reports only the affected-row count, like AffectedRowsHandler.
    /// </summary>
    internal sealed class UpdateStatementHandler : QueryExecutorBase2
    {
        protected internal override void ProcessResults(EvdeFen.Sql.IResultSet resultSet)
        {
            base.ReportAffectedRows(resultSet);
        }
    }
    /// <summary>
    /// Answers single-table metadata requests from the schema reader first. It falls back to the
    /// next data access in the chain when the reader has no answer.
    /// </summary>
    internal class MetadataFilterDataAccess : EvdeFen.Sql.ProxyIDataAccess
    {
        private IDataContext context;
        private ISchemaReader schemaReader;
        /// <summary>
        /// Read once, in the constructor, from the default options; false when the option is unset.
        /// It decides whether the table name is passed on to the next access.
        /// </summary>
        private bool supportsExactTableFilter;

        public MetadataFilterDataAccess(IDataContext context, EvdeFen.Sql.IDataAccess next, ISchemaReader schemaReader) : base(context, next)
        {
            this.context = context;
            this.schemaReader = schemaReader;
            this.supportsExactTableFilter = ConfigHost.DefaultOptions.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMetadataTableExactFilter, false);
        }
        /// <summary>
        /// An empty catalog or schema is replaced with the context's own values, but only when a
        /// table name is given. Calls without a table name go straight to the next access with the
        /// arguments as they came.
        /// </summary>
        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            if (!StringUtil2.IsNullOrEmpty(table))
            {
                catalog = StringUtil2.IfEmpty(catalog, this.context.GetCatalogName());
                schema = StringUtil2.IfEmpty(schema, this.context.GetSchemaName());
                EvdeFen.Sql.ColumnInfo[] result = this.schemaReader.ReadColumns(catalog, schema, table);
                // A null result from the reader means it has no answer, so the request falls
                // through to the next access with the filled-in catalog and schema.
                if (result != null)
                {
                    return result;
                }
            }
            if (this._next != null)
            {
                return this._next.GetColumns(catalog, schema, table);
            }
            return new EvdeFen.Sql.ColumnInfo[0];
        }
        /// <summary>
        /// A table found by the reader is returned only if tableTypes is null or contains its type.
        /// Otherwise the request falls through to the next access.
        /// </summary>
        public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            if (!StringUtil2.IsNullOrEmpty(table))
            {
                catalog = StringUtil2.IfEmpty(catalog, this.context.GetCatalogName());
                schema = StringUtil2.IfEmpty(schema, this.context.GetSchemaName());
                EvdeFen.Sql.TableInfo tableInfo = this.schemaReader.ReadTableInfo(catalog, schema, table);
                if (tableInfo != null)
                {
                    if (tableTypes == null || StringUtil2.Contains(tableTypes, tableInfo.GetTableType()))
                    {
                        return new EvdeFen.Sql.TableInfo[]
                        {
                            tableInfo
                        };
                    }
                }
            }
            if (this._next != null)
            {
                // The table name is forwarded only when the exact table filter is supported.
                // Otherwise null is passed, and the next access is not filtered by name.
                return this._next.GetTables(catalog, schema, this.supportsExactTableFilter ? table : null, tableTypes);
            }
            return new EvdeFen.Sql.TableInfo[0];
        }
    }

    /// <summary>
    /// Bounded pool of row pages. Producers take pages from the free queue and hand them in as
    /// ready; consumers take ready pages and retire them to be reused.
    /// </summary>
    internal class PagePool : IConnectionPool
    {
        private Queue freePages;
        private Queue readyPages;
        /// <summary>
        /// Upper bound on ready pages waiting for consumers. It is 500 when the constructor gets
        /// zero or a negative value.
        /// </summary>
        private readonly int maxPages;
        private readonly ProviderConnection2 connection;
        private int rowsPerPage;
        private string[] columnNames;
        /// <summary>
        /// Separate locks guard the two queues, so reusing free pages does not block handing over
        /// ready ones.
        /// </summary>
        private readonly object freeLock = new object();
        private readonly object readyLock = new object();
        public PagePool(int maxPages, ProviderConnection2 connection)
        {
            this.maxPages = ((maxPages > 0) ? maxPages : 500);
            this.connection = connection;
        }
        /// <summary>
        /// Must be called before Acquire, Release or GetEntry, because the queues are null until
        /// then. rowsPerPage uses integer division: pageSize 1000 with 3 columns gives 333 rows per
        /// page. With no columns it is 0.
        /// </summary>
        public void Initialize(int pageSize, string[] columns)
        {
            this.freePages = new Queue();
            this.columnNames = columns;
            if (columns.Length != 0)
            {
                this.rowsPerPage = pageSize / columns.Length;
            }
            else
            {
                this.rowsPerPage = 0;
            }
            this.readyPages = new Queue(this.maxPages);
        }
        /// <summary>
        /// Reuses a free page after clearing it, or builds a new page when none is free. The number
        /// of pages created is not limited here; the limit applies only to ready pages in Release.
        /// </summary>
        public IBufferedReader Acquire()
        {
            lock (this.freeLock)
            {
                if (this.freePages.Count == 0)
                {
                    return new PageBuffer(this, this.columnNames, this.rowsPerPage);
                }
                IBufferedReader page = (IBufferedReader)this.freePages.Dequeue();
                page.Flush();
                return page;
            }
        }
        /// <summary>
        /// Blocks until fewer than maxPages pages are ready, then enqueues the page under the ready
        /// lock.
        /// </summary>
        public void Release(IBufferedReader page)
        {
            this.WaitForCapacity();
            lock (this.readyLock)
            {
                this.EnqueueReady(page);
            }
        }
        /// <summary>
        /// A timeout of 0 checks once and returns null if nothing is ready. A positive timeout
        /// gives up after that many milliseconds. A negative timeout waits until a page arrives.
        /// </summary>
        public IPositionTracker GetEntry(int timeout)
        {
            long deadline = SystemHelpers.NowUnixMillis() + (long)timeout;
            while (true)
            {
                IPositionTracker entry = this.DequeueReady();
                if (entry != null)
                {
                    return entry;
                }
                if (timeout == 0)
                {
                    return null;
                }
                if (timeout > 0 && SystemHelpers.NowUnixMillis() > deadline)
                {
                    return null;
                }
                // Monitor.Wait releases the lock and returns after at most 20 ms, so the loop
                // polls the queue at least that often.
                lock (this.readyLock)
                {
                    this.WaitOn(this.readyLock, 20);
                }
            }
        }
        /// <summary>
        /// The page is cleared before it goes back to the free queue. Acquire clears it again when
        /// reusing it.
        /// </summary>
        public void Retire(IBufferedReader page)
        {
            page.Flush();
            lock (this.freeLock)
            {
                this.freePages.Enqueue(page);
            }
        }
        /// <summary>
        /// Clears both queues, each under its own lock. The null checks let Close run even when
        /// Initialize never did.
        /// </summary>
        public void Close()
        {
            object obj = this.freeLock;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(obj, ref lockTaken);
                if (this.freePages != null)
                {
                    this.freePages.Clear();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }
            obj = this.readyLock;
            lockTaken = false;
            try
            {
                Monitor.Enter(obj, ref lockTaken);
                if (this.readyPages != null)
                {
                    this.readyPages.Clear();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }
        }
        private IPositionTracker DequeueReady()
        {
            lock (this.readyLock)
            {
                if (this.readyPages.Count == 0)
                {
                    return null;
                }
                return (IPositionTracker)this.readyPages.Dequeue();
            }
        }
        private void EnqueueReady(IBufferedReader page)
        {
            this.readyPages.Enqueue(page);
        }
        /// <summary>
        /// While the ready queue is full it waits in 20 ms steps. It logs a suspend message once,
        /// on the first wait, and a resume message once, when it continues after having waited;
        /// both are logged at level 5. If no wait was needed, nothing is logged.
        /// </summary>
        private void WaitForCapacity()
        {
            bool suspended = false;
            TextBuilder message = new TextBuilder();
            while (true)
            {
                if (this.readyPages.Count < this.maxPages)
                {
                    if (suspended)
                    {
                        message.SetLength(0);
                        message.Append("[Download resume] ").Append(this.readyPages.Count).Append("/").Append(this.maxPages).Append("(pages)");
                        this.connection.WriteMetaLog(message.ToString(), 5);
                    }
                    return;
                }
                lock (this.readyLock)
                {
                    this.WaitOn(this.readyLock, 20);
                }
                if (!suspended)
                {
                    message.SetLength(0);
                    message.Append("[Download suspend] ").Append(this.readyPages.Count).Append("/").Append(this.maxPages).Append("(pages)");
                    this.connection.WriteMetaLog(message.ToString(), 5);
                }
                suspended = true;
            }
        }
        private void WaitOn(object monitor, int milliseconds)
        {
            Monitor.Wait(monitor, milliseconds);
        }
    }
    /// <summary>
    /// Fixed-size page of string cells stored row after row in a single array of capacity ×
    /// column-count slots. A cell is at row * columns + column: with 3 columns, row 2 column 1 is
    /// at index 7.
    /// </summary>
    internal sealed class PageBuffer : IBufferedReader, IPositionTracker
    {
        private IConnectionPool pool;
        private string[] values;
        private int rowCount;
        private int capacity;
        private string[] columns;
        /// <summary>
        /// columns must be set before the array is allocated, because GetPosition reads
        /// columns.Length to size it.
        /// </summary>
        public PageBuffer(IConnectionPool pool, string[] columns, int capacity)
        {
            this.pool = pool;
            this.columns = columns;
            this.capacity = capacity;
            this.values = new string[capacity * this.GetPosition()];
        }
        /// <summary>
        /// Starts a new row, which Append then fills. When capacity rows already exist it throws.
        /// With capacity 0 it always throws.
        /// </summary>
        public void Open()
        {
            if (this.rowCount >= this.capacity)
            {
                throw ErrorFactory2.Create("QueryPageBuffer", "Too many rows added to the page.");
            }
            this.rowCount++;
        }
        /// <summary>
        /// Writes into the most recently opened row, so Open must be called first. The column must
        /// lie between 0 and the column count minus 1.
        /// </summary>
        public void Append(int column, string value)
        {
            if (column < 0 || column >= this.GetPosition())
            {
                throw ErrorFactory2.Create("QueryPageBuffer", "Invalid column index");
            }
            if (this.rowCount <= 0)
            {
                throw ErrorFactory2.Create("QueryPageBuffer", "Invalid row.");
            }
            int row = this.rowCount - 1;
            this.values[row * this.GetPosition() + column] = value;
        }
        /// <summary>
        /// Returns whether rowCount has reached capacity. With capacity 0 this is true right away.
        /// </summary>
        public bool IsOpen()
        {
            return this.rowCount == this.capacity;
        }
        /// <summary>
        /// Resets the row count and sets every cell back to null, so no value from an earlier use
        /// can be read again.
        /// </summary>
        public void Flush()
        {
            this.rowCount = 0;
            Array.Clear(this.values, 0, this.values.Length);
        }
        public string[] GetLabels()
        {
            return this.columns;
        }
        public int GetPosition()
        {
            return this.columns.Length;
        }
        public int GetLength()
        {
            return this.rowCount;
        }
        /// <summary>
        /// Only rows opened since the last Flush can be read, and indexes are checked against the
        /// row count, not the capacity.
        /// </summary>
        public string Slice(int row, int column)
        {
            if (row < 0 || row >= this.rowCount)
            {
                throw ErrorFactory2.Create("QueryPageBuffer", "Invalid row index");
            }
            if (column < 0 || column >= this.GetPosition())
            {
                throw ErrorFactory2.Create("QueryPageBuffer", "Invalid column index");
            }
            return this.values[row * this.GetPosition() + column];
        }
        /// <summary>
        /// Hands the page back to its pool. PagePool.Retire clears it and queues it for reuse.
        /// </summary>
        public void Rewind()
        {
            this.pool.Retire(this);
        }
    }
}
