/*
 * Declares the internal contracts of the data-access layer. These include row-update and session
 * delegates, a leveled log sink, and session begin, commit and execute steps alongside
 * change-application steps. It also declares column, table and expression comparers, a statement
 * rewriter that takes metadata, and a sink for markup parse events. None of the members has a
 * body, so every behavior comes from implementers.
 */
namespace DataAccess;
using EvdeFen.Sql;
using System.Data.CData.GoogleAnalytics;
using System.Data.Common;


internal delegate void RowUpdatedHandler(object sender, RowUpdatedEventArgs e);
internal delegate void RowUpdatingHandler(object sender, RowUpdatingEventArgs e);
/// <summary>
/// Receives both the provider error and the session, so a filter can decide on error details and
/// session state together.
/// </summary>
internal delegate bool RowMatchPredicate(ProviderException error, SessionContext context);
internal delegate void SessionAction(SessionContext context);

internal partial interface ILogSink
{
    void Info(string message);
    void Debug(string message);
    /// <summary>
    /// Unlike the fixed-level methods around it, Log takes the level as an integer chosen by the
    /// caller.
    /// </summary>
    void Log(int level, string message);
    void Error(string message);
    void Trace(string message);
}
internal interface ISessionOperations
{
    void Begin(SessionContext context, IQueryHandler handler);
    void Commit(SessionContext context, IQueryHandler handler);
    void Execute(SessionContext context, IQueryHandler handler, ProviderException error);
}
/// <summary>
/// Extends IResultApplier, so an implementer must also satisfy that interface's members.
/// </summary>
internal interface IChangeSession : IResultApplier
{
    void Open(SessionContext context);
    void Apply(SessionContext context, ProviderException error);
    void Close(SessionContext context);
}
internal interface ISessionState
{
    void SetName(string name);
    void SetAutoCommit(SessionContext context, bool autoCommit);
    SessionState GetState(SessionContext context);
}
internal interface ITimeoutSetter
{
    void SetTimeout(int timeout);
}
internal interface IColumnComparer
{
    bool ColumnsEqual(SqlColumn left, SqlColumn right);
}
internal interface ITableComparer
{
    bool TablesEqual(SqlTable left, SqlTable right);
}
/// <summary>
/// Mutable struct with public fields: copies are independent, so a change made to a copy taken from
/// a collection or a return value does not reach the original.
/// </summary>
internal struct ParameterBinding
{
    public string Name;
    public string Alias;
    public string Owner;
    public int DataType;
    public System.Type ClrType;
    public string Description;
}
/// <summary>
/// Receives one callback per markup event: element start and end, attribute, text, whitespace,
/// comment, CDATA, entity reference, processing instruction, declaration and document type.
/// </summary>
internal interface ICatalogBuilder
{
    void AppendText(string text);
    void OnEndText(string text);
    void OnEndElement(string prefix, string name, string namespaceUri, bool isEmpty);
    void OnComment(string text);
    void OnProcessingInstruction(int kind, string text);
    void OnDeclaration(string name, string[] values);
    void OnWhitespace(string text);
    void OnCData(string text);
    void OnEntityRef(string name);
    void OnAttribute(string name, string value);
    void OnStartElement(string prefix, string name, string namespaceUri, bool isEmpty);
    void OnDocType(string name, string value);
}
internal interface IKeyMatcher
{
    bool Matches(ContentInspector inspector, string key);
}
internal interface IColumnExpander
{
    SqlExpression Expand(SqlColumn column);
    bool IsExpandable(SqlColumn column);
}
internal interface IExpressionCombiner
{
    bool SameAs(SqlExpression left, SqlExpression right);
    SqlExpression Combine(SqlExpression left, SqlExpression right);
}
internal interface IStatementRewriter
{
    void Rewrite(SqlStatement statement, IDataMetadata metadata);
}
