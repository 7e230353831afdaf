/*
 * Holds sortable index entries, several plain flag holders, a parser for column null and empty
 * modes, and the shared base class for query executors. ColumnOptions packs one read mode, one
 * update mode and one insert mode into a single int; it fills any missing group with a default and
 * rejects a group with two modes. QueryExecutor.Execute is the main path. After Attach and
 * SetParser, it logs the query and, when no prepared statement exists, runs the prepare hooks and
 * RefreshTable; it then calls ApplyExecutionLimits, the subclass's ExecuteResult and
 * WrapResultSet, and turns failures into ProviderException. RefreshTable binds parameters and lets
 * ModifyQuery rewrite the parsed statement, re-resolving the source table when it changed, while
 * NameVerifier checks table qualifiers against the connection.
 */
using System;
using System.IO;
using System.Runtime;
using System.Linq;
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// Orders entries by Priority, then Ordinal, then Name; for example, priorities 1 and 2 put the
    /// first entry before the second whatever their ordinals.
    /// </summary>
    internal class IndexEntry2 : IComparable<IndexEntry2>
    {
        public string Name;
        public string Table;
        public string Owner;
        public string Source;
        public string Target;
        public string Filter;
        public string Expression;
        public string Description;
        public string Comment;
        public string Alias;
        public bool IsUnique;
        public int Priority;
        public int Ordinal;

        public IndexEntry2(string name, string table, string owner, string source, string target, string filter, string expression, string comment, string alias, string description, bool isUnique, int priority, int ordinal)
        {
            this.Name = name;
            this.Table = table;
            this.Owner = owner;
            this.Source = source;
            this.Target = target;
            this.Filter = filter;
            this.Expression = expression;
            this.IsUnique = isUnique;
            this.Priority = priority;
            this.Ordinal = ordinal;
            this.Comment = comment;
            this.Alias = alias;
            this.Description = description;
        }

        public int CompareTo(IndexEntry2 other)
        {
            int result = this.Priority - other.Priority;
            if (result == 0)
            {
                result = this.Ordinal - other.Ordinal;
                if (result == 0)
                {
                    return this.Name.CompareTo(other.Name);
                }
            }
            return result;
        }

        /// <summary>
        /// Static form of CompareTo with the shape of a Comparison&lt;IndexEntry2&gt;, for use in
        /// sorting.
        /// </summary>
        public static int Compare(IndexEntry2 x, IndexEntry2 y)
        {
            return x.CompareTo(y);
        }
    }

    /// <summary>
    /// Plain flag holder: AllowNull and Cacheable start true, and the other fields start false.
    /// </summary>
    internal sealed class ReadFlags
    {
        public bool Enabled;
        public bool Suppressed;
        public bool Required;
        public bool AllowNull = true;
        public bool Cacheable = true;
    }

    /// <summary>
    /// Retry, Batch and Trace start true, while Enabled and Forced start false.
    /// </summary>
    internal sealed class ExecFlags
    {
        public bool Enabled;
        public bool Forced;
        public bool Retry = true;
        public bool Batch = true;
        public bool Trace = true;
    }

    internal sealed class AttributeFlags
    {
        public bool Keyed;
        public bool Indexed;
        public bool Visible;
        public bool Editable = true;
    }

    internal sealed class UpdateFlags
    {
        public bool Pending;
        public bool Updated;
        public bool Active = true;
        public bool Writable = true;
    }

    internal sealed class ZoneFlags
    {
        public bool Local;
        public bool Shared;
        public bool Remote;
        public bool Open = true;
        public bool Valid = true;
    }

    internal sealed class ShapeFlags
    {
        public bool Rounded;
        public bool Filled;
        public bool Visible = true;
        public bool Enabled = true;
    }

    /// <summary>
    /// Packs column handling modes into Value: bits 16-23 hold the read mode, bits 8-15 the update
    /// mode and bits 0-7 the insert mode, matching the masks in the Get methods below.
    /// </summary>
    internal sealed class ColumnOptions
    {
        /// <summary>
        /// NAME2VALUE maps upper-case mode names to their bits, and VALUE2NAME is the reverse map.
        /// </summary>
        static readonly KeyValueMap<string, int> NAME2VALUE = new KeyValueMap<string, int>();
        static readonly KeyValueMap<int, string> VALUE2NAME = new KeyValueMap<int, string>();
        /// <summary>
        /// NullModes is READASNULL | UPDATETONULL | INSERTASNULL (65536 + 256 + 1), and EmptyModes
        /// is the three EMPTY modes (131072 + 512 + 2).
        /// </summary>
        public static readonly ColumnOptions NullModes = new ColumnOptions(0x00010101); //65793
        public static readonly ColumnOptions EmptyModes = new ColumnOptions(0x00020202); //131586

        static ColumnOptions()
        {
            // read modes
            NAME2VALUE.Put("READASNULL", 65536);
            NAME2VALUE.Put("READASEMPTY", 131072);
            // The based part of write modes
            NAME2VALUE.Put("UPDATETONULL", 256);
            NAME2VALUE.Put("UPDATETOEMPTY", 512);
            NAME2VALUE.Put("IGNOREINUPDATE", 1024);
            NAME2VALUE.Put("INSERTASNULL", 1);
            NAME2VALUE.Put("INSERTASEMPTY", 2);
            NAME2VALUE.Put("IGNOREININSERT", 4);
            // read modes
            VALUE2NAME.Put(65536, "READASNULL");
            VALUE2NAME.Put(131072, "READASEMPTY");
            // The based part of write modes
            VALUE2NAME.Put(256, "UPDATETONULL");
            VALUE2NAME.Put(512, "UPDATETOEMPTY");
            VALUE2NAME.Put(1024, "IGNOREINUPDATE");
            VALUE2NAME.Put(1, "INSERTASNULL");
            VALUE2NAME.Put(2, "INSERTASEMPTY");
            VALUE2NAME.Put(4, "IGNOREININSERT");
        }

        /// <summary>
        /// Combined bit mask of the selected modes; parsing starts it at 0.
        /// </summary>
        internal int Value;

        /// <summary>
        /// A null or empty string returns the shared EmptyModes instance; otherwise the listed
        /// modes are parsed, and any group left unset gets its EMPTY default.
        /// </summary>
        public static ColumnOptions ForEmpty(string s)
        {
            if (s == null || s.Length <= 0) return ColumnOptions.EmptyModes;
            return Parse(s, new[] { NAME2VALUE.Get("READASEMPTY"), NAME2VALUE.Get("UPDATETOEMPTY"), NAME2VALUE.Get("INSERTASEMPTY") });
        }

        /// <summary>
        /// A null or empty string returns the shared NullModes instance; otherwise the listed modes
        /// are parsed, and any group left unset gets its NULL default.
        /// </summary>
        public static ColumnOptions ForNull(string s)
        {
            if (s == null || s.Length <= 0) return ColumnOptions.NullModes;
            return Parse(s, new[] { NAME2VALUE.Get("READASNULL"), NAME2VALUE.Get("UPDATETONULL"), NAME2VALUE.Get("INSERTASNULL") });
        }

        /// <summary>
        /// defaults holds the read, update and insert defaults in that order. Example:
        /// ForNull("ReadAsEmpty,IgnoreInInsert") gives 131072 | 4; the read and insert groups each
        /// have one bit and are kept, and UPDATETONULL (256) is added to the empty update group,
        /// for 131332.
        /// </summary>
        static ColumnOptions Parse(string s, int[] defaults)
        {
            ColumnOptions nmode = new ColumnOptions(0);
            nmode.ParseModes(s);
            int rc = nmode.GetReadMode();
            if (rc == 0)
            {
                nmode.Value |= defaults[0];
            }
            else
            {
                // Two bits in one group are rejected, as when ReadAsNull and ReadAsEmpty together
                // give read mode 3.
                int c = ColumnOptions.BitCount(rc);
                if (c > 1)
                {
                    throw ErrorFactory.Create("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.", Array.Empty<object>());
                }
            }

            // The update group follows the same rule: a default is added when no update mode was
            // given, and two modes throw.
            int sm = nmode.GetDefaultFromUpdate();
            if (sm == 0)
            {
                nmode.Value |= defaults[1];
            }
            else
            {
                int c = ColumnOptions.BitCount(sm);
                if (c > 1)
                {
                    throw ErrorFactory.Create("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, " +
                      "UpdateToEmpty, and IgnoreInUpdate.", Array.Empty<object>());
                }
            }

            // The insert group follows the same rule with the third default.
            int im = nmode.GetDefaultFromInsert();
            if (im == 0)
            {
                nmode.Value |= defaults[2];
            }
            else
            {
                int c = ColumnOptions.BitCount(im);
                if (c > 1)
                {
                    throw ErrorFactory.Create("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, " +
                        "InsertAsEmpty, and IgnoreInInsert.", Array.Empty<object>());
                }
            }

            return nmode;
        }

        /// <summary>
        /// Counts set bits by clearing the lowest one on each pass; for example, 6 (110) becomes 4
        /// and then 0, giving 2.
        /// </summary>
        static int BitCount(int x)
        {
            int count;
            for (count = 0; x != 0; x = x & (x - 1))
            {
                count++;
            }
            return count;
        }

        #region Constructors and abstracts

        /// <summary>
        /// Private, so instances come only from the static fields and from Parse.
        /// </summary>
        ColumnOptions(int mode)
        {
            this.Value = mode;
        }

        public void ParseModes(string s)
        {
            // Modes are comma-separated; each token's bit is OR-ed into Value, so repeating a mode
            // has no further effect.
            string[] a = StringUtil.Split(s, true, ',');
            for (var i = 0; i < a.Length; i++)
                this.InitTok(a[i]);
        }

        void InitTok(string s)
        {
            string trimmed = s.ToUpper();
            // The token is upper-cased before lookup, and any name outside the eight known modes
            // aborts parsing with a ConnectionException showing the token as given.
            if (!NAME2VALUE.ContainsKey(trimmed))
            {
                throw ErrorFactory.Create("ConnectionException", "Unknown mode encountered: [{0}]", new object[] { s });
            }
            this.Value |= NAME2VALUE.Get(trimmed);
        }
        #endregion

        #region Read Mode

        int GetReadMode()
        {
            // Shifts the read group down, so the result is 1 for READASNULL, 2 for READASEMPTY and
            // 3 when both were given.
            return (int)(this.Value & 0x00FF0000) >> 16;
        }

        #endregion

        #region Write Mode on Update

        int GetDefaultFromUpdate()
        {
            // The update group shifted down gives 1, 2 or 4 for UPDATETONULL, UPDATETOEMPTY or
            // IGNOREINUPDATE.
            return (int)(this.Value & 0x00FF00) >> 8;
        }

        #endregion

        #region Write Mode on Insert

        int GetDefaultFromInsert()
        {
            // The insert group already sits in the low byte, as 1, 2 or 4.
            return (int)(this.Value & 0x0000FF);
        }

        #endregion

        #region Debugging

        public string ReadModeName()
        {
            return VALUE2NAME.Get(this.Value & 0x00FF00);
        }

        public string UpdateModeName()
        {
            return VALUE2NAME.Get(this.Value & 0x00FF);
        }

        #endregion
    }

    internal abstract partial class QueryExecutor
    {
        /// <summary>
        /// After Attach, Connection and Host refer to the same connection; Host is the interface
        /// used for logging, options and settings.
        /// </summary>
        protected internal ProviderConnection Connection;
        protected internal IConnectionHost Host;
        /// <summary>
        /// Set by PrepareStatement; while it is non-null, Execute skips the prepare hooks and
        /// RefreshTable.
        /// </summary>
        protected internal IDataStatement Statement;
        protected internal PreparedResult PreparedResult;
        protected internal ILogger Logger;
        /// <summary>
        /// Timeout is passed to query logging, tested by FlagTests.HasFlag2 in BindParameters and
        /// checked by the MaxRows rule in ModifyQuery, whereas QueryTimeout is what statements
        /// receive through SetTimeout.
        /// </summary>
        protected internal int Timeout;
        protected internal SqlParser Parser;
        /// <summary>
        /// MaxRows is also passed to ResolveSourceTable as its queryMngType, so a value of 1 takes
        /// the branch that resolves the statement's table.
        /// </summary>
        protected internal int MaxRows;
        protected internal int QueryTimeout;
        protected internal bool Executing;
        protected internal SqlTable Table;
        /// <summary>
        /// Filled lazily by GetTableCache.
        /// </summary>
        protected internal KeyValueMap<string, ColumnInfoCollection> TableCache;
        protected internal bool Initialized;
        /// <summary>
        /// True only while PrepareStatement runs, and BindParameters binds nothing during that
        /// time.
        /// </summary>
        protected internal bool Preparing;
        protected internal ConnectionSettings4 SourceFormats;
        protected internal IDataMetadata Metadata;
        /// <summary>
        /// Template analyzer built once by GetMetaQuery and cloned for each caller.
        /// </summary>
        private StatementAnalyzer metaQueryAnalyzer;
        private string cacheKey;
        /// <summary>
        /// Kept so that statements created later by CreateStatementWithContext receive the same
        /// variables.
        /// </summary>
        private KeyValueMap<string, string> contextVariables;
        /// <summary>
        /// Volatile, so a write made by Cancel on another thread is visible to reads through
        /// IsCancelled.
        /// </summary>
        internal volatile bool Cancelled;
        /// <summary>
        /// Set by the base ApplyExecutionLimits from Clock.UtcMillis; subclasses that override that
        /// method with an empty body leave it unchanged.
        /// </summary>
        public long StartTicks;

        /// <summary>
        /// Execute and SetParameters replace this reference with the caller's collection.
        /// </summary>
        protected internal QueryParameterCollection Parameters = new QueryParameterCollection();
        protected internal int DefaultTimeout = 6;
        protected internal bool StatementCaching = true;
        protected internal bool ResultCaching = true;

        protected internal abstract IResultSet ExecuteResult();

        protected internal QueryExecutor()
        {
            this.Timeout = 0;
            this.Initialized = true;
            this.QueryTimeout = 0;
        }

        /// <summary>
        /// Attach must come first, because Host and SourceFormats are used here without null
        /// checks.
        /// </summary>
        public virtual IResultSet Execute(QueryParameterCollection parameters)
        {
            this.Logger = this.Host.GetLogger();
            this.Parameters = parameters;
            // Reset at the start of every run, so an earlier Cancel does not carry over.
            this.Cancelled = false;
            long start = Clock.UtcMillis();

            // At verbosity 2 or more, the query text and then the parameters are logged as
            // comma-separated "name = value" pairs, and an unnamed parameter shows its index.
            if (this.SourceFormats.Verbosity() >= 2)
            {
                string text = this.Logger != null ? ProviderHelpers.GetQueryText(this.Parser) : this.Parser.GetOriginal();
                ProviderHelpers.LogExecutingQuery(this.Host, text, this.Timeout);
                if (this.Parameters != null && this.Parameters.Size() > 0)
                {
                    TextBuffer buffer = new TextBuffer();
                    for (int i = 0; i < this.Parameters.Size(); i++)
                    {
                        QueryParameter p = this.Parameters.Get(i);
                        if (i != 0)
                        {
                            buffer.Append(", ");
                        }
                        buffer.Append(p.GetName() == null ? i.ToString() : p.GetName());
                        buffer.Append(" = ");
                        object value = p.GetOriginalValue();
                        if (value == null)
                        {
                            buffer.Append("null");
                        }
                        else if (value is DateTimeValue)
                        {
                            DateTimeValue d = (DateTimeValue)value;
                            // A DateTimeValue of type 1 is written as yyyy-MM-dd, and other types
                            // use the full date-time format.
                            buffer.Append(d.Format(d.GetValueType() == 1 ? "yyyy-MM-dd" : StringUtil.DateTimeFormat));
                        }
                        else
                        {
                            buffer.Append(value);
                        }
                    }
                    this.Host.LogEvent(2, LogEntry2.ExecParsed, MessageCatalog.Format("Parameter: {0}", new object[] { buffer.ToString() }), Array.Empty<object>());
                }
            }

            try
            {
                this.BeforeExecute();

                // Without a prepared statement, the hooks, binding and rewriting happen here; when
                // PrepareStatement created one, they already ran there.
                if (this.Statement == null)
                {
                    this.BeforePrepare();
                    this.BeforeBind();
                    this.RefreshTable();
                }

                // Runs after binding and rewriting but before ExecuteResult, so usage is recorded
                // with the statement type as rewritten.
                this.ApplyExecutionLimits();

                IResultSet drs = this.ExecuteResult();
                // A subclass returns null for a statement it cannot run, and that becomes an error
                // naming the statement type.
                if (drs == null)
                {
                    throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: {0} is not supported.", new object[] { this.Parser.GetStatementType() });
                }

                // If wrapping fails, the unwrapped result set is closed, any close error is
                // ignored, and the original exception is rethrown.
                try
                {
                    drs = this.WrapResultSet(drs);
                }
                catch (Exception)
                {
                    try
                    {
                        drs.Close();
                    }
                    catch (Exception)
                    {
                    }
                    throw;
                }

                // Paged results are not logged as executed here, and IsPagedResult looks inside a
                // TelemetryResultSet wrapper.
                if (!IsPagedResult(drs) && this.SourceFormats.Verbosity() >= 1)
                {
                    ProviderHelpers.LogExecutedQuery(this.Host, this.Parser, this.Timeout, -1L, start);
                }

                return drs;
            }
            catch (Exception ex)
            {
                // Parser may be null on this path, so the log shows <NULL> in place of the SQL.
                string sql = this.Parser == null ? "<NULL>" : this.Parser.GetOriginal();

                this.Host.LogEvent(1, LogEntry2.SqlMessage, "Query Failed: [{0}]. Error: {1}", new object[] { sql, ExceptionMessages.GetMessage(ex) });
                // Each call-stack line returned by StringUtil.GetCallStacks(6) is logged at level
                // 5 after the failure message.
                foreach (string s in StringUtil.GetCallStacks(6))
                {
                    this.Host.LogEvent(5, LogEntry2.SqlMessage, s, Array.Empty<object>());
                }

                this.Host.LogException(ex, 2);
                // A ProviderException passes through unchanged; anything else is wrapped with its
                // message and kept as the inner exception.
                if (ex is ProviderException)
                    throw;
                throw new ProviderException("EvdeFenStatement", ExceptionMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Prepares only when the AllowPreparedStatement property parses as true; otherwise it
        /// returns the current Statement, which may be null, and Execute later does the preparation
        /// steps itself.
        /// </summary>
        public virtual IDataStatement PrepareStatement()
        {
            // Set for the whole call, so the BindParameters inside RefreshTable binds nothing
            // while preparing; the finally clears the flag even on failure.
            this.Preparing = true;
            try
            {
                IDataAccess access = this.GetDataAccess();
                if (StringUtil.ParseBool(this.Host.GetConnectionProperty("AllowPreparedStatement"), false))
                {
                    this.BeforePrepare();
                    this.BeforeBind();
                    this.RefreshTable();
                    // The statement is created after RefreshTable, so it is built from the
                    // rewritten parser, and the current parameters are attached before
                    // PrepareQuery.
                    SQLQuery query = new SQLQuery(this.Parser, this.MaxRows, (string)null, (string)null);
                    this.Statement = access.CreateStatement(query);
                    this.Statement.SetQueryParameters(this.GetParameters2());
                    this.PreparedResult = access.PrepareQuery(this.Statement);
                }
                return this.Statement;
            }
            finally
            {
                this.Preparing = false;
            }
        }

        public PreparedResult GetPreparedResult()
        {
            return this.PreparedResult;
        }

        public ProviderConnection GetConnection()
        {
            return this.Connection;
        }

        /// <summary>
        /// Must precede Execute: it sets both Connection and Host and takes SourceFormats from the
        /// connection's transaction state.
        /// </summary>
        public void Attach(ProviderConnection connection)
        {
            this.Connection = connection;
            this.Host = connection;
            this.SourceFormats = connection.GetTransactionState();
        }

        public SqlParser GetParser()
        {
            return this.Parser;
        }

        public virtual void SetParser(SqlParser query)
        {
            this.Parser = query;
        }

        public int GetMaxRows()
        {
            return this.MaxRows;
        }

        public void SetMaxRows(int maxrows)
        {
            this.MaxRows = maxrows;
        }

        /// <summary>
        /// Stores the timeout for statements created later and pushes it to an existing one; this
        /// is separate from SetTimeout, which sets Timeout.
        /// </summary>
        public void SetTimeoutValue(int timeoutInSec)
        {
            this.QueryTimeout = timeoutInSec;
            if (this.Statement != null)
            {
                this.Statement.SetTimeout(timeoutInSec);
            }
        }

        public int GetTimeout()
        {
            return this.Timeout;
        }

        public void SetTimeout(int timeout)
        {
            this.Timeout = timeout;
        }

        public QueryParameterCollection GetParameters2()
        {
            return this.Parameters;
        }

        /// <summary>
        /// Date and DateTime parameters that hold a DateTime are turned into strings, with a UTC
        /// value first converted to local time; DateTime.ToString is used, so the layout follows
        /// the current culture.
        /// </summary>
        public void SetParameters(QueryParameterCollection param)
        {
            if (param != null)
            {
                foreach (QueryParameter p in param)
                {
                    if (p.GetDataType() == (int)System.Data.DbType.Date || p.GetDataType() == (int)System.Data.DbType.DateTime)
                    {
                        if (p.GetOriginalValue() is DateTime)
                        {
                            try
                            {
                                DateTime d = (DateTime)p.GetOriginalValue();
                                string dval = "";
                                if (d.Kind == DateTimeKind.Utc)
                                {
                                    dval = d.ToLocalTime().ToString();
                                }
                                else
                                {
                                    dval = d.ToString();
                                }
                                p.SetValue(dval);
                            }
                            catch (Exception ex)
                            {
                                throw new ProviderException("Error", ErrorFactory.Format("Error parsing date value in parameter [{0]}]", new object[] { p.GetName() }), ex);
                            }
                        }
                    }
                }
            }

            // Assigned even when null, which replaces the previous collection.
            this.Parameters = param;
        }

        public void SetStatementCaching(bool enabled)
        {
            this.StatementCaching = enabled;
        }

        public void SetResultCaching(bool enabled)
        {
            this.ResultCaching = enabled;
        }

        /// <summary>
        /// The flag is set before the data access is asked to cancel the current Statement, which
        /// is null when nothing was prepared.
        /// </summary>
        public virtual void Cancel()
        {
            this.Cancelled = true;
            this.GetDataAccess().CancelQuery(this.Statement);
        }

        public virtual void Close()
        {
            // Statement is cleared after closing, so a second Close does nothing and the next
            // Execute takes the unprepared path.
            if (this.Statement != null)
            {
                this.Statement.Close();
                this.Statement = null;
            }
        }

        public virtual void ResolveTable()
        {
            this.Table = this.ResolveTableForParser();
        }

        public virtual int GetDefaultTimeout()
        {
            return this.DefaultTimeout;
        }

        public virtual bool UsesNormalization()
        {
            return true;
        }

        public SQLQuery GetQuery2()
        {
            if (this.Statement == null)
            {
                return null;
            }
            return this.Statement.GetQuery();
        }

        public void SetCacheKey(string key)
        {
            this.cacheKey = key;
        }

        public string GetCacheKey()
        {
            return this.cacheKey;
        }

        public bool IsCancelled()
        {
            return this.Cancelled;
        }

        /// <summary>
        /// Every data-access call in the executors goes through the host's secondary access.
        /// </summary>
        public IDataAccess GetDataAccess()
        {
            return this.Host.GetSecondaryAccess();
        }

        /// <summary>
        /// The variables apply at once to an existing statement and are also stored for statements
        /// created later.
        /// </summary>
        public void SetContextVariables(KeyValueMap<string, string> variables)
        {
            this.contextVariables = variables;
            if (this.Statement != null && variables != null)
            {
                DictionaryEnumerator keys = variables.KeyIterator();
                while (keys.HasNext())
                {
                    string name = (string)keys.Next();
                    string value = variables.Get(name);
                    this.Statement.SetContextVariable(name, value);
                }
            }
        }

        internal IDataMetadata GetMetadata()
        {
            // Created on first use and then reused.
            if (this.Metadata == null)
            {
                this.Metadata = new CachedMetadataProvider2(this.Connection);
            }
            return this.Metadata;
        }

        /// <summary>
        /// Returns an empty-named table when there is no statement or when no case applies. In
        /// passthrough mode, and for callable statements, the statement's table is returned as
        /// parsed. With queryMngType 1, or for an EXEC statement, the table is returned resolved,
        /// or null if the statement has none.
        /// </summary>
        public static SqlTable ResolveSourceTable(IConnectionHost host, SqlParser q, int queryMngType)
        {
            if (q.GetStatement() == null)
            {
                return new SqlTable(""); // empty table object
            }
            if (host.GetTransactionState().QueryPassthrough())
            {
                return q.GetStatement().GetTable();
            }
            if (queryMngType == 1 || q.GetExec() != null)
            {
                SqlTable table = q.GetStatement().GetTable();
                if (table != null)
                {
                    table = table.Resolve();
                }
                return table;
            }
            if (q.GetCallable() != null)
            {
                return q.GetStatement().GetTable();
            }
            return new SqlTable(""); // empty table object
        }

        /// <summary>
        /// The dialect comes from application config: none gives the Sqlite builder, a Dialect
        /// object is used directly, and any other value is cast to a dialect name; any failure is
        /// rethrown as ProviderException.
        /// </summary>
        protected internal static SqlBuilder CreateBuilder()
        {
            try
            {
                object dialect = AppConfig.Instance.GetConfigAsObject(DbOptions.Dialect);
                if (dialect == null)
                {
                    return SqlBuilder.CreateBuilder("Sqlite");
                }
                if (dialect is Dialect)
                {
                    return SqlBuilder.CreateBuilder((Dialect)dialect);
                }
                return SqlBuilder.CreateBuilder((string)dialect);
            }
            catch (Exception ex)
            {
                throw new ProviderException("", ExceptionMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Records the start time, then one usage unit of kind 1 for SELECT or kind 2 for INSERT,
        /// UPDATE or DELETE; other statement types, or disabled telemetry, record nothing.
        /// </summary>
        protected internal virtual void ApplyExecutionLimits()
        {
            this.StartTicks = Clock.UtcMillis();
            if (!this.SourceFormats.TelemetryDisabled())
            {
                VersionChecker checker = ProviderSettings.GetLicenseStatus();
                if (checker != null && this.Parser != null)
                {
                    StatementType type = this.Parser.GetStatementType();
                    if (StatementType.SELECT == type)
                    {
                        checker.RecordUsage(this.Host, 1, 1);
                        return;
                    }
                    if (StatementType.INSERT == type || StatementType.UPDATE == type || StatementType.DELETE == type)
                    {
                        checker.RecordUsage(this.Host, 2, 1);
                    }
                }
            }
        }

        /// <summary>
        /// With telemetry on and a checker present, a positive rows-affected count is recorded as
        /// kind 4 and the result set is wrapped. The type checks run in order, so a set that is
        /// both multiple and stored-procedure gets StoredProcMultipleResultSet, and a plain one
        /// gets TelemetryResultSet.
        /// </summary>
        protected internal virtual IResultSet WrapResultSet(IResultSet rs)
        {
            if (!this.SourceFormats.TelemetryDisabled())
            {
                VersionChecker checker = ProviderSettings.GetLicenseStatus();
                if (checker != null)
                {
                    int rows = 0;
                    if (rs != null)
                    {
                        // A result set that cannot report rows affected counts as 0.
                        try
                        {
                            rows = rs.GetRowsAffected();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (rows > 0)
                    {
                        checker.RecordUsage(this.Host, 4, rows);
                    }
                    if (rs is IMultipleResultSet && rs is ISPResultSet)
                    {
                        return new StoredProcMultipleResultSet(this.Host, rs, checker);
                    }
                    if (rs is IMultipleResultSet)
                    {
                        return new MultipleResultSetWrapper(this.Host, rs, checker);
                    }
                    if (rs is ISPResultSet)
                    {
                        return new StoredProcResultSet(this.Host, rs, checker);
                    }
                    if (rs != null)
                    {
                        return new TelemetryResultSet(this.Host, rs, checker);
                    }
                }
            }
            return rs;
        }

        protected internal virtual void RefreshTable()
        {
            // Parameters are bound before ModifyQuery runs, and Table is re-resolved only when
            // ModifyQuery reports a change.
            this.BindParameters();
            if (this.ModifyQuery())
            {
                this.Table = this.ResolveTableForParser();
            }
        }

        /// <summary>
        /// Empty hooks for subclasses: Execute calls BeforeExecute on every run, while
        /// BeforePrepare and then BeforeBind run only when preparing or when running unprepared.
        /// </summary>
        protected internal virtual void BeforeBind()
        {
        }

        protected internal virtual void BeforePrepare()
        {
        }

        protected internal virtual void BeforeExecute()
        {
        }

        public virtual bool ModifyQuery()
        {
            bool modified = false;
            // Rewrites apply only outside passthrough mode and when a statement exists, and each
            // step ORs its own result into modified.
            if (!this.SourceFormats.QueryPassthrough() && this.Parser.GetStatement() != null)
            {
                // A customized rewriter from the host options goes through CloneRewriter before
                // SetSession; without one, a new default rewriter is used.
                LegacyFunctionRewriter rewriter = LegacyFunctionRewriter.CloneRewriter((LegacyFunctionRewriter)this.Host.GetOption(DbOptions.CustomizedProviderFunctionFilter));
                if (rewriter == null)
                {
                    rewriter = new LegacyFunctionRewriter();
                }
                rewriter.SetSession(this.Host);
                modified |= rewriter.Modify(this.Parser);

                if (this.Host.GetBoolOption(DbOptions.CriteriaDateFilter, false))
                {
                    BoundaryAdjuster adjuster = new BoundaryAdjuster(this.Host);
                    modified |= adjuster.Modify(this.Parser);
                }

                // Normalization rebuilds the SQL text with CreateBuilder and swaps in a parser
                // over a clone of the statement; ReplaceParser rebinds parameters, and the step
                // always counts as a change.
                if (this.Host.GetBoolOption(DbOptions.AllowNormalizeSQL, false))
                {
                    string sql = CreateBuilder().Build(this.Parser.GetStatement());
                    this.ReplaceParser(new SqlParser(sql, (SqlStatement)this.Parser.GetStatement().Clone(), this.Parser.GetStatementType()));
                    modified = true;
                }

                // Checked again because the parser may have been replaced above.
                if (this.Parser.GetStatement() != null)
                {
                    modified |= this.PreEvaluate();
                }
            }

            // A missing or unparseable MaxRows gives -1, which turns off the automatic limit.
            int maxRows = StringUtil.ParseInt(this.Host.GetConnectionProperty("MaxRows"), -1);
            // No limit is added when Timeout is nonzero, for stored procedures, in passthrough
            // mode, for non-SELECT statements, when a positive LIMIT already exists, or when the
            // query uses cache or temp tables or a known aggregation.
            if (this.Timeout != 0 || this.Parser.IsStoredProcedure() || this.SourceFormats.QueryPassthrough()
                || this.Parser.GetStatementType() != StatementType.SELECT || maxRows < 0)
            {
                return modified;
            }
            if (this.Parser.GetSelect().GetLimit() > 0)
            {
                return modified;
            }

            CacheabilityChecker checker = new CacheabilityChecker();
            checker.Modify(this.Parser);
            if (!checker.IsCacheable())
            {
                return modified;
            }

            // Example: MaxRows=100 on SELECT * FROM t with no LIMIT sets LIMIT 100 and returns
            // true even if nothing else changed.
            this.Parser.GetSelect().SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, maxRows.ToString()));
            return true;
        }

        public virtual void Normalize(SqlParser q)
        {
            // UsesNormalization selects the host's configured options; a subclass that returns
            // false gets the default normalizations instead.
            NormalizationOption options = NormalizationOption.BuildNormalizationOption(this.UsesNormalization()
                ? (string[])this.Host.GetOption(DbOptions.NormalizationOptions)
                : NormalizationOption.DEFAULT_NORMALIZATIONS);
            SqlParser.Normalize(q, (IDataConnection)this.Host, options);
        }

        protected internal void NormalizeWith(SqlParser q, NormalizationOption options)
        {
            SqlParser.Normalize(q, (IDataConnection)this.Host, options);
        }

        public void BindParameters()
        {
            // Skipped while PrepareStatement is running, and also when FlagTests.HasFlag2 holds
            // for Timeout.
            if (!this.Preparing && !FlagTests.HasFlag2(this.Timeout))
            {
                this.BindValues(this.Parser, this.Parameters, this.Host.GetTimeFormats());
            }
        }

        protected internal SqlTable ResolveTableForParser()
        {
            return QueryExecutor.ResolveSourceTable(this.Host, this.Parser, this.MaxRows);
        }

        protected internal virtual KeyValueMap<string, ColumnInfoCollection> GetTableCache()
        {
            // Built once, and only after Table is set; until then null is returned.
            if (this.TableCache == null && this.Table != null)
            {
                this.TableCache = this.Host.PrepareStatement(this.Parser.GetStatement());
            }
            return this.TableCache;
        }

        protected internal void ReplaceParser(SqlParser query)
        {
            // Rebinds at once, so the new parser's parameter expressions carry the current values.
            this.Parser = query;
            this.BindParameters();
        }

        protected internal bool PreEvaluate()
        {
            // Folds constant formulas in the parser, and any failure is rethrown as a
            // ProviderException tagged preEvaluate.
            FormulaConstantFolder folder = new FormulaConstantFolder(this.GetConnection());
            try
            {
                return folder.Modify(this.Parser);
            }
            catch (Exception ex)
            {
                throw new ProviderException("preEvaluate", StringUtil.GetMessage(ex), ex);
            }
        }

        protected internal void VerifyQualifiers()
        {
            string[] qualifiers = this.Host.GetListOption(DbOptions.VerifyQueryTableQualifier, new string[] { "catalog", "schema" });
            // Skipped for a real database, for an empty qualifier list, and when both multiple
            // catalogs and multiple schemas are supported.
            if (!this.SourceFormats.IsRealDb() && qualifiers.Length != 0)
            {
                bool multipleCatalogs = this.Host.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
                bool multipleSchemas = this.Host.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
                if (this.Parser != null && this.Parser.GetStatement() != null && !(multipleCatalogs & multipleSchemas))
                {
                    NameVerifier verifier = new NameVerifier(this.Host);
                    // Each check is turned off if its kind is supported as multiple or is not
                    // listed; with only multiple schemas supported and the default list, only the
                    // catalog is checked.
                    if (multipleCatalogs || !StringUtil.Contains(qualifiers, "catalog"))
                    {
                        verifier.SetCheckCatalog(false);
                    }
                    if (multipleSchemas || !StringUtil.Contains(qualifiers, "schema"))
                    {
                        verifier.SetCheckSchema(false);
                    }
                    // The verifier is passed as the table binder for a walk over the statement.
                    new StatementAnalyzer((IDataConnection)this.Host, (SqlStatement)null).VisitStatement(this.Parser.GetStatement(), verifier);
                }
            }
        }

        protected internal void BindValues(SqlParser q, QueryParameterCollection p, SourceDataTimeFormats formats)
        {
            if (q != null && q.GetStatement() != null)
            {
                SqlCollection<SqlValueExpression> list = q.GetStatement().GetParameterList();
                if (list != null)
                {
                    foreach (SqlValueExpression expr in list)
                    {
                        // Each parameter expression is matched by name, ignoring one leading @; a
                        // missing one fails unless the AllowUserVariables setting is true, in
                        // which case it stays unbound.
                        if (expr.IsParameter())
                        {
                            QueryParameter val = this.findParameter(p, expr.GetParameterName());
                            if (val == null)
                            {
                                if (!this.Host.GetBoolSetting("AllowUserVariables", false))
                                {
                                    throw new ProviderException("EvdeFenStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.", new object[] { expr.GetParameterName() }));
                                }
                            }
                            else
                            {
                                // The bound value is built from the parameter's data type, its
                                // original value and the host's time formats.
                                expr.UpdateValue(new SqlValue(val.GetDataType(), val.GetOriginalValue(), formats));
                            }
                        }
                    }
                }
            }
        }

        protected internal virtual IDataStatement CreateStatementWithContext(IDataAccess access, SQLQuery query)
        {
            // Every created statement gets QueryTimeout and the stored context variables, and a
            // null from CreateStatement is returned as it is.
            IDataStatement iq = access.CreateStatement(query);
            if (iq != null)
            {
                iq.SetTimeout(this.QueryTimeout);
                if (this.contextVariables != null)
                {
                    DictionaryEnumerator keys = this.contextVariables.KeyIterator();
                    while (keys.HasNext())
                    {
                        string name = (string)keys.Next();
                        string value = this.contextVariables.Get(name);
                        iq.SetContextVariable(name, value);
                    }
                }
            }
            return iq;
        }

        protected internal void ResetSchemaCache()
        {
            IResultSet rs = null;
            try
            {
                // Runs a separate ResetExecutor on the same connection with RESET SCHEMA CACHE
                // through the full Execute path, and the finally closes any result it returned.
                ResetExecutor reset = new ResetExecutor();
                reset.Attach(this.Connection);
                reset.SetParser(SqlParser.Parse("RESET SCHEMA CACHE"));
                // MaxRows 1 makes ResolveSourceTable take its resolving branch for this statement.
                reset.SetMaxRows(1);
                rs = reset.Execute(new QueryParameterCollection());
            }
            finally
            {
                if (rs != null)
                {
                    rs.Close();
                }
            }
        }

        protected internal StatementAnalyzer GetMetaQuery(IConnectionHost host, SqlStatement statement)
        {
            // The host argument is used only when the template is first built, and later calls
            // reuse that template. Each caller receives a clone with its own statement set, so the
            // template itself never holds a statement.
            if (this.metaQueryAnalyzer == null)
            {
                this.metaQueryAnalyzer = new StatementAnalyzer((IDataConnection)host, (SqlStatement)null);
                if (this.Connection.GetBoolOption(DbOptions.SupportMetaQueryFilter, false))
                {
                    this.metaQueryAnalyzer.SetFlags(StatementAnalyzer.AnalysisFlags.NormalizeNames);
                }
            }
            StatementAnalyzer analyzer = this.metaQueryAnalyzer.CloneForSubQuery();
            analyzer.SetStatement(statement);
            return analyzer;
        }

        protected internal virtual ColumnInfo[] GetColumnMetadata(IDataMetadata m)
        {
            // Needs Table to be resolved first.
            return m.GetColumnMetadata(this.Table.GetCatalog(), this.Table.GetSchema(), this.Table.GetName());
        }

        static bool IsPagedResult(IResultSet drs)
        {
            IResultSet inner;
            // Only a TelemetryResultSet is unwrapped; any other wrapper is checked as it is.
            if (drs is TelemetryResultSet)
            {
                inner = ((TelemetryResultSet)drs).GetInnerRS();
            }
            else
            {
                inner = drs;
            }
            if (inner is IPageResult && ((IPageResult)inner).IsPagingSupport())
            {
                return true;
            }
            return false;
        }

        QueryParameter findParameter(QueryParameterCollection p, string s)
        {
            for (int i = 0; i < p.Size(); i++)
            {
                QueryParameter cp = p.Get(i);
                if (cp != null)
                {
                    // Example: @id matches a parameter named id and the reverse, because one
                    // leading @ is skipped on each side before StringUtil.AreEqual compares. The
                    // first match wins, and null entries are skipped.
                    int start1 = s.StartsWith("@") ? 1 : 0;
                    string s2 = cp.GetName();
                    int start2 = s2.StartsWith("@") ? 1 : 0;
                    if (StringUtil.AreEqual(s, start1, s2, start2))
                    {
                        return cp;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Table binder used by VerifyQualifiers, which fetches the connection's names lazily and
        /// caches them.
        /// </summary>
        internal sealed class NameVerifier : ITableBinder
        {
            private IConnectionHost host;
            private bool checkCatalog;
            private bool checkSchema;
            private string catalogName;
            private string schemaName;
            private string userViewsSchemaName;

            public NameVerifier(IConnectionHost host)
            {
                this.host = host;
                this.checkCatalog = true;
                this.checkSchema = true;
            }

            public void SetCheckCatalog(bool check)
            {
                this.checkCatalog = check;
            }

            public void SetCheckSchema(bool check)
            {
                this.checkSchema = check;
            }

            public void BindTable(ColumnMetaInfoProvider provider, SqlTable table)
            {
                // Only source tables are checked, and a table with no catalog or schema is never
                // rejected; a schema passes if it matches either the connection schema or the
                // user-views schema.
                if (table.IsSourceTable())
                {
                    if (this.checkCatalog && table.GetCatalog() != null && !NamesMatch(GetCatalogName(), table.GetCatalog()))
                    {
                        throw ErrorFactory.Create("Verification", ErrorFactory.Format("The catalog name '{0}' is invalid.", new object[] { table.GetCatalog() }), Array.Empty<object>());
                    }
                    if (this.checkSchema && table.GetSchema() != null && !NamesMatch(GetSchemaName(), table.GetSchema()) && !NamesMatch(GetUserViewsSchemaName(), table.GetSchema()))
                    {
                        throw ErrorFactory.Create("Verification", ErrorFactory.Format("The schema name '{0}' is invalid.", new object[] { table.GetSchema() }), Array.Empty<object>());
                    }
                }
            }

            private bool NamesMatch(string expected, string actual)
            {
                // Case-insensitive; two nulls match, but a single null never does.
                if (expected == null || actual == null)
                {
                    return expected == null && actual == null;
                }
                return StringUtil.EqualsIgnoreCase(expected, actual);
            }

            private string GetCatalogName()
            {
                // A null from the host is not cached, so it is fetched again on each call.
                if (this.catalogName == null)
                {
                    this.catalogName = this.host.GetCatalogName();
                }
                return this.catalogName;
            }

            private string GetSchemaName()
            {
                if (this.schemaName == null)
                {
                    this.schemaName = this.host.GetSchemaName();
                }
                return this.schemaName;
            }

            private string GetUserViewsSchemaName()
            {
                if (this.userViewsSchemaName == null)
                {
                    this.userViewsSchemaName = this.host.GetConnectionProperty("UserViewsSchemaName");
                    // Falls back to UserViews when the connection property is unset or empty.
                    if (StringUtil.IsNullOrEmpty(this.userViewsSchemaName))
                    {
                        this.userViewsSchemaName = "UserViews";
                    }
                }
                return this.userViewsSchemaName;
            }
        }
    }
}
