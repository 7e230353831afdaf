/*
 * Defines the SQL engine's public vocabulary, starting with the DbOptions keys that connections
 * and option extensions answer through object-valued lookups. Its interfaces cover connections,
 * pooling, statements, batches, metadata, result sets and paging, functions and formulas, logging,
 * query evaluation and value conversion. Enums name SQL syntax pieces such as joins, unions,
 * intervals and window frames. A query becomes a statement through IDataAccess.CreateStatement, is
 * prepared and executed, and yields an IResultSet whose values can be read by integer type codes.
 * No member here has a body, so every behavior belongs to implementers.
 */
namespace EvdeFen.Sql;
using System;
using System.Collections.Generic;

/// <summary>
/// Keys for IDataConnection.GetDbOption and IProviderOptionsExtension.GetConfig, both of which
/// return object, so each caller must cast to the type that option holds. Members take implicit
/// values 0, 1, 2 and so on in declaration order, so inserting one shifts every later value and
/// breaks any stored or compared integer.
/// </summary>
public enum DbOptions
{
    ADOOpsFullColumnNameForJoins,
    ADOOpsTableAliasAsPrefix,
    AllowDateLiterals,
    AllowListExtraColumns,
    AllowMultipleSchemas,
    AllowUpdatesWithoutKey,
    AllowUpdateKeys,
    AllowUpdateView,
    AllowNormalizeSQL,
    AllowEvaluateCriteria,
    AllowScalarFunctions,
    AllowQueryPassThroughForSP,
    AltQueryProcessor,
    BatchOperationMode,
    BinaryDataFormat,
    BinaryDataOperation,
    CacheKeyProperties,
    CacheMetadataSchemas,
    CacheMetadataTables,
    CacheMetadataTableColumns,
    CacheMetadataProcedures,
    CacheMetadataProcedureParameters,
    CacheMetadataIndex,
    CaseSensitive,
    CatalogProperty,
    CheckNumericDateRanges,
    ClusterManager,
    CultureName,
    CustomizedProviderFunctionFilter,
    CustomizedSysCatalogs,
    CustomizedSysSchemas,
    CustomizedSysTableColumns,
    CustomizedSysViewColumns,
    CustomizedSysTables,
    CustomizedSysViews,
    CustomizedProcedures,
    CustomizedProcedureParameters,
    CustomizedTableTypeExtension,
    CustomizedCapabilities,
    CustomizedOAuthSchemes,
    CustomizedServerOAuth,
    CustomTokenStores,
    CheckCacheUseParentId,
    ClientPagingMode,
    CreateSchemaProcedures,
    CriteriaDateFilter,
    DataTypeExtensionClass,
    DataContextChain,
    DefaultCatalog,
    Dialect,
    DisableAutoCommitInBatch,
    DisableEngineOptimization,
    EnableEFAdvancedQuery,
    EnableScriptManagerValidation,
    ExpandAsteriskColumn,
    ExternalBulkInfoColumns,
    ExpandCatalogSchemas,
    FixedPageSize,
    FlexibleSchema,
    FunctionResolverExtension,
    HasDynamicProperty,
    HasEmbeddedOAuthToken,
    IdentifierCloseQuote,
    IdentifierOpenQuote,
    IdentifierPattern,
    InsertOptimizationBehavior,
    UpdateOptimizationBehavior,
    DeleteOptimizationBehavior,
    DisplayJdbcDbUrlPattern,
    JdbcDbUrlPattern,
    KeyProperties,
    MaxCachePageCount,
    MaximumRequestRetries,
    MaxKeyColumnSize,
    MergeAlways,
    NewGeneralEvaluation,
    NormalizationOptions,
    NumericFunctions,
    OAuthGrantType,
    OAuthRefreshPercent,
    OptimizationEtc,
    PageSizeValueSource,
    ParallelLevel,
    ParallelPageProviderQueueSize,
    ParameterMarkerFormat,
    ParameterNameMaxLength,
    ParseSql,
    PersistingInternalTables,
    PreferredCacheOptions,
    PreferredDateFormats,
    PreferredTimeFormats,
    PreferNETDateFormat,
    PreferNETTimeFormat,
    ProviderOptionsExtensionClass,
    PseudoColumns,
    PseudoFunctions,
    PseudoTableProvider,
    PagingMode,
    PageBufferMaxPages,
    QueryEvaluation,
    QueryFullMetadata,
    QueryPassthroughAlternativeName,
    QuerySlicer,
    RebuildSPIntoCall,
    RebuildExecIntoCall,
    ReplicateQueryIndividualRecords,
    ReplicationGetDeletedBuffer,
    ReplicationMaxDateQuery,
    ReplicationMaxFunction,
    ReplicationMinDateQuery,
    ReplicationMinFunction,
    ReplicationStartDate,
    ReplicationSkipGetDeleted,
    ReplicationSupportDeleted,
    ReplicationTimeCheckColumns,
    IgnoreIntervalsOnInitialReplicate,
    ReplicationReplaceInvalidDatesWithNull,
    ReplicationSkipTables,
    ReportsGMTTime,
    RequiresInputArgs,
    RetryWaitTime,
    ResetSchemaCacheOnDDL,
    MIRORELKnownOperations,
    ResultsIncludeSchema,
    SchemaProperty,
    ServerSideFunctions,
    SortProcedures,
    SortTables,
    SourceDatetimeStringFormat,
    SourceLocalDatetimeStringFormat,
    SourceDateStringFormat,
    SourceTimeStringFormat,
    SourceResolvesAliases,
    SourceResolvesBatchSize,
    SourceResolvesConstantColumns,
    SourceResolvesFunctions,
    SQLDialectCustomCompareOp,
    SQLCapabilityCriteria,
    SSISSourceDefineClass,
    StatementFactory,
    StringFunctions,
    SupportsAccessMultipleIdSelect,
    SupportsDateLiterals,
    SupportDeleteAll,
    SupportEnhancedSql,
    SupportLastResultQuery,
    SupportLocalDateTime,
    SupportIntervalExpressions,
    SupportInsertWithoutCreateTable,
    SupportMetaQueryFilter,
    SupportMetaSchemaFilter,
    SupportNoTableQuery,
    SupportPreparedQuerySchema,
    SupportSchemaOnlyQuery,
    SupportsMultipleCatalogs,
    SupportsMultipleSchemas,
    SupportsNegativePrecisionScale,
    SupportsOnlyCatalogOrSchema,
    SupportTransaction,
    SupportsMetadataTableExactFilter,
    SupportIndexInProvider,
    SupportServerFuncWithSeparateParams,
    SystemFunctions,
    TestConnectionOp,
    TimeDateFunctions,
    UpdateQueryKeyColumnProvider,
    DeleteQueryKeyColumnProvider,
    UseConnectionPooling,
    UseGMTForDates,
    UseInputCatAndScheInProcedures,
    UseInternalName,
    UseICoreConnectionInProvider,
    UseMappedInput,
    UseNewHttpApi,
    UseNewResultSetPolicy,
    UseOAuth,
    UseMIRORELTime,
    UseSSL,
    UseTimeZoneForTime,
    UseVectorItemsInBatch,
    UseNewBatch,
    UseStoredProcedureIdentifiers,
    ValidateStoredProcedure,
    ValidateInsertColumns,
    ValidateUpdateColumns,
    ValidateColumnType,
    VerifyQueryTableQualifier,
    XAuthProperties,
    HttpInBufferSize,
    SQLKeywords,
    ThrowsTokenStoreException,
    EnforceStoredProcedureOutputSchema
}

/// <summary>
/// Statements are queued with AddBatch, optionally with their own parameter collection, and run
/// together by ExecuteBatch, which returns an int array. Per-entry outcomes are read back by an
/// integer index through GetBatchAffectedRows and GetBatchError.
/// </summary>
public interface IBatchOperationMgr
{
    void AddBatch(IDataStatement dataStatement, SqlParser query);
    void AddBatch(IDataStatement dataStatement, SqlParser query, QueryParameterCollection parameters);
    void ClearBatch();
    int[] ExecuteBatch();
    int GetBatchAffectedRows(int index);
    Exception GetBatchError(int index);
    int GetBatchCount();
    void SetContextVariable(string variableName, string variableValue);
}
/// <summary>
/// Connections are requested by edition plus connection string, with an optional ColumnIndex of
/// properties. ReleaseConn hands one back, ClearPool takes a single connection string, and ClearAll
/// takes none.
/// </summary>
public interface IConnectionPool
{
    IDataConnection Acquire(string edition, string connectionString);
    IDataConnection Acquire(string edition, string connectionString, DataAccess.ColumnIndex properties);
    void ReleaseConn(IDataConnection conn);
    void ClearPool(string connectionString);
    void ClearAll();
}
public interface IConvertibleObject
{
    object ConvertTo(int dataType, int scale);
}
/// <summary>
/// Combines catalog browsing, statement execution and transaction control on one object; GetNext
/// returns another IDataAccess, letting instances be linked one after another.
/// </summary>
public interface IDataAccess
{
    IDataAccess GetNext();
    int GetIsolationLevel();
    bool GetAutoCommit();
    CatalogInfo[] GetCatalogs();
    SchemaInfo[] GetSchemas(string catalog);
    TableInfo[] GetTables(string catalog, string schema, string table, string[] types);
    ColumnInfo[] GetColumns(string catalog, string schema, string table, string column);
    PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);
    ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType);
    IndexInfo[] GetIndexes(string catalog, string schema, string table);
    SpInfo[] GetProcedures(string catalog, string schema, string procedure);
    SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
    
    /// <summary>
    /// CreateStatement produces the IDataStatement that PrepareQuery and ExecuteQuery both take, so
    /// a query is turned into a statement before it can be prepared or run.
    /// </summary>
    IDataStatement CreateStatement(SQLQuery query);
    PreparedResult PrepareQuery(IDataStatement statement);
    IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection commandParameters, int behavior);
    
    void TestConnection();
    void Connect();
    void Disconnect();
    void Reset();
    void SetAutoCommit(bool commitOption);
    
    /// <summary>
    /// The isolation level travels as a bare int here and in GetIsolationLevel, with no enum to
    /// bound its range.
    /// </summary>
    void BeginTransaction();
    void CommitTransaction();
    void RollbackTransaction();
    void SetIsolationLevel(int level);
    void CancelQuery(IDataStatement statement);
}
/// <summary>
/// Connection properties are plain name and value strings, and ListConnectionPropertyNames lists
/// the names.
/// </summary>
public interface IDataConnection
{
    string GetCatalogName();
    string GetSchemaName();
    DataAccess.ItemList2<string> ListConnectionPropertyNames();
    string GetConnectionProperty(string name);
    void SetConnectionProperty(string name, string value);
    
    CatalogInfo[] GetCatalogs();
    SchemaInfo[] GetSchemas(string catalog);
    TableInfo[] GetTables(string catalog, string schema, string table);
    TableInfo[] GetViews(string catalog, string schema, string view);
    ColumnInfo[] GetColumns(string catalog, string schema, string table);
    
    SpInfo[] GetProcedures(string catalog, string schema, string procedure);
    SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
    
    /// <summary>
    /// Returns object for every DbOptions key, so the caller unboxes or casts, and a wrong cast
    /// fails at run time rather than at compile time.
    /// </summary>
    object GetDbOption(DbOptions option);
    void RegisterFunction(IFunction function);
    /// <summary>
    /// Takes a SqlStatement, so a resolver is requested per statement rather than once per
    /// connection.
    /// </summary>
    IFunctionResolver GetFunctionResolver(SqlStatement statement);
    ILogger GetLogger();
}
/// <summary>
/// Metadata lookups by catalog, schema and name, plus default catalog and schema values that
/// callers can use when a name omits them.
/// </summary>
public interface IDataMetadata
{
    ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table);
    TableInfo[] GetTableMetadata(string catalog, string schema, string table);
    TableInfo[] GetViewMetadata(string catalog, string schema, string table);
    SpParameterInfo[] GetProcedureParameterMetadata(string catalog, string schema, string procedure);
    
    string GetDefaultCatalog();
    string GetDefaultSchema();
}
/// <summary>
/// Settings come in get and set pairs, and context variables are string name and value pairs whose
/// names GetContextVariableNames lists.
/// </summary>
public interface IDataStatement
{
    IDataConnection GetConnection();
    string GetUserStatementId();
    int GetTimeout();
    void SetTimeout(int timeout);
    bool GetQueryPassThrough();
    void SetQueryPassThrough(bool passThrough);
    SQLQuery GetQuery();
    void SetQuery(SQLQuery query);
    QueryParameterCollection GetQueryParameters();
    void SetQueryParameters(QueryParameterCollection parameters);
    void Close();
    void SetDisableThreading(bool disableThreading);
    bool GetDisableThreading();
    string[] GetContextVariableNames();
    string GetContextVariableValue(string variableName);
    void SetContextVariable(string variableName, string variableValue);
}
/// <summary>
/// Data types are integer codes; CanConvertTo lets a caller test a conversion before calling
/// ConvertTo, and SetPlatform takes a plain string.
/// </summary>
public interface IDataTypeExtension
{
    void SetPlatform(string value);
    DataTypeInfo[] GetSupportedDataTypes();
    string GetDataTypeName(ColumnInfo info);
    bool CanConvertTo(ColumnInfo info, int type);
    object ConvertTo(object orgValue, ColumnInfo info, int dataType);
}
public interface IExtraInfo
{
    string GetExtraInfo(string infoName);
    string[] ListExtraInfoNames();
}
/// <summary>
/// Built from a SqlExpression by IFormulaBuilder.Build, a formula is evaluated with an evaluation
/// context plus an IResultSet, and its result type and function are also looked up through that
/// context.
/// </summary>
public interface IFormula
{
    object Evaluate(FormulaEvaluationContext ctx, IResultSet rs);
    ResultDataType GetResultDataType(FormulaEvaluationContext ctx);
    IFunction GetFunction(FormulaEvaluationContext ctx);
    bool ResultIsConstant();
}
public interface IFormulaBuilder
{
    IFormula Build(SqlExpression expr);
}
/// <summary>
/// Arity is bounded by GetMinArgs and GetMaxArgs. Prepare maps argument descriptors to a single
/// IFunctionArg, while Evaluate takes the argument values as an object array.
/// </summary>
public interface IFunction
{
    object Evaluate(FunctionEvaluationContext ctx, object[] parameters);
    
    IFunctionArg Prepare(IFunctionArg[] args);

    string GetName();
    
    int GetReturnDataType();
    int GetMaxArgs();
    int GetMinArgs();
    
    bool IsServerSideFunction();
    bool IsAggregateFunction();
    bool IsPreEvaluatable();
}
/// <summary>
/// Exposes both a column binding, as ColumnInfo, and a constant binding, as SqlValue.
/// </summary>
public interface IFunctionArg
{
    ColumnInfo GetDynamicBinding();
    SqlValue GetStaticBinding();
}
/// <summary>
/// IsServerSideFunction here also takes the table, unlike IFunction.IsServerSideFunction, so the
/// answer can depend on which table the formula runs against. Lookup's search option is an int and
/// its behavior argument a string.
/// </summary>
public interface IFunctionResolver
{
    IFunction ResolveFunction(SqlFormulaColumn formula);
    IFunction Lookup(string name, int searchOption, string resolvesFunctionBehavior);
    void Register(IFunction function);
    bool IsServerSideFunction(SqlTable table, SqlFormulaColumn formula);
}
/// <summary>
/// Build receives a StringBuilder to append to instead of returning a string.
/// </summary>
public interface ILogModule
{
    string Name();
    
    void Build(System.Text.StringBuilder s);
}
/// <summary>
/// IsEnabled takes the same level and module as Log, so a caller can check it before formatting an
/// expensive message.
/// </summary>
public interface ILogger
{
    bool IsEnabled(int level, ILogModule module);
    void Log(int level, ILogModule module, string message, params object[] args);
    void Log(int level, ILogModule module, byte[] message, int offset, int length);
    void Log(int level, ILogModule module, Exception ex);
    /// <summary>
    /// This and the following overloads carry Obsolete without an error flag, so existing calls
    /// still compile, with a warning; the module-typed overloads above are the alternative.
    /// </summary>
    [Obsolete]
    void Log(int logLevel, string code, string message);
    
    [Obsolete]
    void Log(int logLevel, string code, string message, string module, string subModule);
    
    [Obsolete]
    void Log(int logLevel, string code, byte[] message);
    
    [Obsolete]
    void Log(int logLevel, string code, byte[] message, string module, string subModule);
    
    [Obsolete]
    void Log(int logLevel, string code, byte[] message, int offset, int length);
    
    [Obsolete]
    void Log(int logLevel, string code, byte[] message, int offset, int length, string module, string subModule);
    
    [Obsolete]
    void Log(int logLevel, string code, string format, string[] args);
    
    [Obsolete]
    void Log(int logLevel, string code, string format, string[] args, string module, string subModule);
        
    [Obsolete]
    void LogException(int verbosity, string code, Exception ex);
}
public interface IMultipleResultSet
{
    bool NextResult();
    bool IsSPResult();
}
public interface INextPageWatcher
{
    void OnNextPage(object sender);
    void OnPageEnd(PageInfo nextPage);
}
/// <summary>
/// Paging works on two levels: whole pages through MoveToFirstPage and NextPage, and a row index
/// within the current page through SetIndexWithinPage, which returns bool.
/// </summary>
public interface IPageResult
{
    bool SetIndexWithinPage(int idx);
    int GetRowsInPage();
    void SetCacheSize(int size);
    int GetCacheSize();
    bool MoveToFirstPage();
    bool NextPage();
    bool IsPagingSupport();
}
public interface IProviderOptionsExtension
{
    void Initialize();
    IDataConnection GetDataConnection();
    object GetConfig(DbOptions dboption);
}
/// <summary>
/// CanExecute and CanExecuteCUD both report through IQueryEvaluationResult, which exposes an
/// executable query alongside unsupported elements and operations. The connection is supplied from
/// outside through SetConnection.
/// </summary>
public interface IQueryEvaluation
{
    IQueryEvaluationResult CanExecute(SQLQuery query);

    IQueryEvaluationResult CanExecuteCUD(SQLQuery query);
    
    IDataConnection GetConnection();
    void SetConnection(IDataConnection connection); 
}
public interface IQueryEvaluationResult
{
    ResultInfo GetResultInfo();
    SQLQuery GetExecutableQuery();
    DataAccess.ItemList2<object> GetUnsupportedElements();
    /// <summary>
    /// Unsupported operations are grouped by OperationRank, so each rank maps to its own list of
    /// objects.
    /// </summary>
    DataAccess.KeyValueMap<OperationRank, DataAccess.ItemList2<object>> GetUnsupportedOperations();
    DataAccess.KeyValueMap<object, object> GetExecutionTips();
}
public interface IRelationalDataAccess
{
    IResultSet GetRelationalCatalogs(string catalogName);
    IResultSet GetRelationalUsers(string userName);
    void ChangeCatalog(string catalogName);
}
/// <summary>
/// A cursor that moves with Previous, Next and Absolute. GetValue reads a column either as stored
/// or converted to an integer data type code.
/// </summary>
public interface IResultSet
{
    bool Previous();
    bool Next();
    bool Absolute(int row);
    void Close();
    ColumnInfo[] GetMetadata();
    object GetValue(int colIndex);
    object GetValue(int colIndex, int dataType);
    int GetColumnCount();
    int GetRowsAffected();
    /// <summary>
    /// Registers an INextPageWatcher, whose callbacks receive a sender and the next PageInfo.
    /// </summary>
    void AddNextPageWatcher(INextPageWatcher watcher);
}
public interface ISPResultSet
{
    SpParameterInfo[] GetOutputParameters();
    object GetOutputValue(string parameterName, int dataType);
    object GetReturnValue(int dataType);
}
public interface ISqlCloneable
{
    object Clone();
}
/// <summary>
/// Accept and the Visit overloads pair up as a visitor. C# picks overloads by static type, so a
/// node must be passed typed as SqlTable, SqlStatement, SqlColumn, SqlConditionNode or
/// SqlCommonTableExpression for the matching Visit to bind.
/// </summary>
public interface ISqlElement
{
    void Accept(ISqlQueryVisitor visitor);
}
/// <summary>
/// With T bound only to an interface, T? is a nullable annotation: for a reference type null may be
/// passed, while for a struct T it stays plain T, not Nullable&lt;T&gt;.
/// </summary>
public interface ISqlElementComparable<T> where T : ISqlElement
{
    int CompareTo(T? o);
}
public interface ISqlExprEvaluator
{
    SqlValue Evaluate(SqlExpression expr);
}
public interface ISqlQueryVisitor
{
    void Visit(SqlTable table);
    void Visit(SqlStatement stmt);
    void Visit(SqlColumn column);
    void Visit(SqlConditionNode criteria);
    void Visit(SqlCommonTableExpression commonTableExpr);
}
public interface ISubStatementSupport
{
    IDataStatement GetOriginalStatement();
}
public interface ISupportClose
{
    void Close();
}
public interface ISupportConnection
{
    void SetConnection(IDataConnection conn);
    IDataConnection GetConnection();
}
/// <summary>
/// Each method receives the table plus its TablePartType, so one matcher can treat simple tables,
/// joins, nested queries and the other parts differently.
/// </summary>
public interface ITableMatch
{
    SqlTable Create(SqlTable t, TablePartType type);
    bool Accept(SqlTable t, TablePartType type);
    bool Unwind(SqlTable t, TablePartType type);
}
public interface ITableTypeExtension
{
    string[] GetTableTypes();
    string[] GetViewTypes();
}
public interface ITransformEvents
{
    void FireTransformSchema(TransformEventArgs args);
}
/// <summary>
/// The comparison kind is passed as an argument rather than having one method per operator.
/// </summary>
public interface IValueComparer
{
    bool Compare(object left, object right, ComparisonType comparison);
}
/// <summary>
/// Every typed getter takes a fallback of its own return type, named for the null case;
/// GetValueAsObject instead takes a type code and scale plus an object fallback.
/// </summary>
public interface IValueConverter
{
    string GetValueAsString(object objVal, string nullValue);
    long GetValueAsLong(object objVal, long nullVal);
    int GetValueAsInt(object objVal, int nullVal);
    short GetValueAsShort(object objVal, short nullVal);
    byte GetValueAsByte(object objVal, byte nullVal);
    bool GetValueAsBoolean(object objVal, bool nullVal);
    double GetValueAsDouble(object objVal, double nullVal);
    float GetValueAsFloat(object objVal, float nullVal);
    decimal GetValueAsDecimal(object objVal, decimal nullVal);
    DataAccess.DateTimeValue GetValueAsMIRORELDateTime(object objVal, DataAccess.DateTimeValue nullVal);
    object GetValueAsObject(object objVal, int dataType, int scale, object nullValue);
}
/// <summary>
/// GetWarnings returns a List&lt;SQLWarning&gt;, and ClearWarnings is the separate call that resets
/// them.
/// </summary>
public interface IWarningsSupport
{
    List<SQLWarning> GetWarnings();
    void ClearWarnings();
}

/// <summary>
/// NONE is the last member, value 9, so default(JoinType) and any unset field read as LEFT, not
/// NONE.
/// </summary>
public enum JoinType
{
    LEFT, RIGHT, FULL, INNER, CROSS, NATURAL, COMMA, LEFT_SEMI, LEFT_ANTI, NONE
}

/// <summary>
/// Plain sequential values 0 to 44 without a Flags attribute, so they cannot be combined bitwise:
/// ImplicitNaturalJoin (1) | ImplicitCrossJoin (2) yields 3, which is ImplicitInnerJoin.
/// </summary>
public enum NormalizationOptions
{
    ImplicitCommaJoin, ImplicitNaturalJoin, ImplicitCrossJoin, ImplicitInnerJoin, TableExprWithQuery, CriteriaWithSubQuery, CriteriaWithNot, ReplaceCaseWithNotIn, Criteria, ResolveTableAlias, FixUniqueAlias, UniqueAlias, CriteriaInJoin, OperationExpression, AppendNestedQueryTableName, RightJoin, MinimizeCriteria, ConstantColumn, FormulaAlias, NestedJoin, Distinct, Count_Distinct, PredictTrue, EquiInnerJoin, SemiAntiJoinIN, SemiAntiJoinEXISTS, FunctionSubstitute, CoreFunctionSubstitute, RemoveDistinctIfColumnUnique, StrExprOrderBy, WrapSubExpr, ConcatFlatten, ExpandAsterisk, AnonymousAlias, ReplaceAliasInGroupBy, ReplaceAliasInOrderBy, ReplaceByAliasInGroupBy, ReplaceByAliasInOrderBy, DummyTable, ResolveObjectNames, AnnotateTableName, EmptyGroupBy, FullOuterJoin, ReplaceAliasInProjection, ReplaceOrLogicalOperatorWithInClause
}

/// <summary>
/// Grouping = 4 matches the implicit count, so values run NoTableSelectListItem 0, None 1, Where 2,
/// Join 3, Grouping 4 and on through Full 12. A default OperationRank is therefore
/// NoTableSelectListItem, not None, and the enum keys
/// IQueryEvaluationResult.GetUnsupportedOperations.
/// </summary>
public enum OperationRank
{
    NoTableSelectListItem, None, Where, Join, Grouping = 4, Having, OrderBy, Limit, Offset, SubSelect, Union, SelectListItem, Full
}

public enum PIVOTType
{
    PIVOT, UNPIVOT
}

/// <summary>
/// Complete is 0, so a default ResultInfo reads as Complete rather than None.
/// </summary>
public enum ResultInfo
{
    Complete, None, Partial
}

public enum SortOrder
{
    Asc, Desc
}

public enum SqlAlterOptions
{
    ADD_COLUMN, ALTER_COLUMN, DROP_COLUMN, RENAME_COLUMN, RENAME_TABLE, ADD_FOREIGN_KEY, DROP_CONSTRAINT, ADD_CONSTRAINT
}

/// <summary>
/// Units run from largest to smallest, YEAR 0 down to MICROSECOND 9.
/// </summary>
public enum SqlIntervalFieldTypes
{
    YEAR, QUARTER, MONTH, WEEK, DAY, HOUR, MINUTE, SECOND, MILLISECOND, MICROSECOND
}

/// <summary>
/// Unknown is 0, the value of any unset operator.
/// </summary>
public enum SqlLogicalOperator
{
    Unknown, And, Or
}

public enum SqlMergeOpType
{
    MERGE_UPDATE, MERGE_INSERT, MERGE_DELETE
}

public enum SqlOperationType
{
    CONCAT, PLUS, MINUS, MULTIPLY, DIVIDE, MODULUS, BitwiseAND
}

/// <summary>
/// UNKNOWN is 0 and NULL is a separate member, so an uninitialized value is UNKNOWN rather than a
/// SQL null.
/// </summary>
public enum SqlValueType
{
    UNKNOWN, NULL, STRING, BOOLEAN, NUMBER, DATETIME, BINARY
}

public enum TableConstraintType
{
    UNIQUE, PRIMARY_KEY, FOREIGN_KEY, CHECK
}

public enum TablePartType
{
    NestedJoin, NestedQuery, SimpleTable, JoinPart, CrossApply, Pivot, TVF
}

public enum TokenKind
{
    Identifier, Keyword, Parameter, Str, UnquotedStr, Number, Bool, Operator, Comment, Open, Close, Dot, Null, ESCInitiator, ESCTerminator, Reference
}

public enum UnionType
{
    UNION, UNION_ALL, EXCEPT, INTERSECT
}

/// <summary>
/// UNBOUNDED_PRECEDING, UNBOUNDED_FOLLOWING and CURRENT_ROW stand alone, while PRECEDING and
/// FOLLOWING are the bounds that take an offset in a SQL window frame.
/// </summary>
public enum WinFrameOptionType
{
    UNBOUNDED_PRECEDING, UNBOUNDED_FOLLOWING, CURRENT_ROW, PRECEDING, FOLLOWING
}

public enum WinFrameType
{
    /// <summary>
    /// ROWS counts physical rows and RANGE groups peers by their ordering value, as in SQL window
    /// frames.
    /// </summary>
    ROWS, RANGE
}
