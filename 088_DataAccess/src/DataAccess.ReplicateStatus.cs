/*
 * Keeps a record of replication runs in a status table, and builds and wraps the result sets that
 * queries return. ReplicateStatusTable reads and writes one status row per replicate statement.
 * Create picks where the table lives: the connection's own cache session, a separate provider, or
 * a SQLite file. LoadStatus fills an in-memory list that MoveNext and the Get methods walk, and
 * SaveStatus updates or inserts a row. ResultSetBuilder chains wrappers around a result set, and
 * PagedResultSetBase passes paging calls to the result set it wraps and builds a value converter
 * for each column.
 */
using System;
using System.IO;
using System.Data.CData;
using EvdeFen.Sql;
using System.Linq;
using System.Data;
using System.Data.Common;
namespace DataAccess{
internal sealed class ReplicateStatusTable
{
/// <summary>
/// Cached metadata of the status table. While it is null or empty, EnsureStatusTable asks the
/// database again on every call.
/// </summary>
private ColumnInfoCollection columns=null;
/// <summary>
/// When set, this session is shared: OpenConnection returns it and CloseConnection leaves it
/// connected. When it is null, each open makes a new session from providerName and
/// connectionString.
/// </summary>
private EvdeFen.Sql.IDataAccess dataAccess;
private string providerName=null;
private string connectionString=null;
private ProviderConnection connection=null;
private ItemList2<ReplicateStatusTable.ReplicateStatusRow> rows;
private int rowIndex;
/// <summary>
/// Static, so loads and saves from every instance in the process run one at a time.
/// </summary>
private static System.Object syncLock=new System.Object();
private string sourceKey=null;
private string destinationKey=null;
/// <summary>
/// Names the column used to find a row, either "_id" or "ReplicateId". Create overwrites it from
/// the settings.
/// </summary>
private string idColumn="_id";
private EvdeFen.Sql.SqlTable statusTable;
private ReplicateStatusTable(){
// The cursor starts before the first row, so the first MoveNext lands on index 0.
this.rowIndex=-1;
}
#region
/// <summary>
/// Picks the store in three cases. If no provider and no connection string are set, the cache
/// session is used when it allows writes, and otherwise a SQLite file in the data directory. If
/// both settings equal their defaults, ignoring case, the session is used unless the cache asks for
/// a separate connection. In any other case each empty setting falls back to its default.
/// </summary>
public static ReplicateStatusTable Create(ProviderConnection connection,CacheSettings settings){
ReplicateStatusTable table=new ReplicateStatusTable();
table.connection=connection;
ISessionAccess session=connection.CreateSession(false);
// CanWrite must pass here, because the status table may need to be created and then updated in the
// session's store.
if(StringUtil.IsNullOrEmpty(settings.Provider)&&StringUtil.IsNullOrEmpty(settings.ConnectionString)){
if(ReplicateStatusTable.CanWrite(session)){
table.dataAccess=session;
}else{
table.providerName="Community.CsharpSqlite.SQLiteClient.SqliteConnection";
table.connectionString=ReplicateStatusTable.BuildDefaultConnectionString(connection);
}
}else if(StringUtil.EqualsIgnoreCase(settings.Provider,settings.DefaultProvider)&&StringUtil.EqualsIgnoreCase(settings.ConnectionString,settings.DefaultConnectionString)){
if(session.GetCache().UseSeparateConnection){
table.providerName=settings.Provider;
table.connectionString=settings.ConnectionString;
}else{
table.dataAccess=session;
}
}else{
// Provider and connection string fall back to their defaults independently. A custom connection
// string with no provider therefore runs on the default provider.
if(StringUtil.IsNullOrEmpty(settings.Provider)){
table.providerName=settings.DefaultProvider;
}else{
table.providerName=settings.Provider;
}
if(StringUtil.IsNullOrEmpty(settings.ConnectionString)){
table.connectionString=settings.DefaultConnectionString;
}else{
table.connectionString=settings.ConnectionString;
};
}
string catalog=connection.GetCacheCatalog();
string schema=connection.GetCacheSchema();
// The source key is built from the globally configured key properties. The destination key is
// built from the cache's own key properties and session metadata, and it is null when the cache
// defines none.
table.sourceKey=ReplicateStatusTable.BuildConnectionKey((IConnectionHost)connection);
if(session!=null){
table.destinationKey=ReplicateStatusTable.GetConfigKey((IConnectionHost)connection);
};
table.statusTable=new EvdeFen.Sql.SqlTable(catalog,schema,"CDATA_SYNC_STATUS");
table.idColumn=settings.IdColumn;
return table;
}
/// <summary>
/// Replaces the row list with the status rows that match the statement. With no statement, it loads
/// the rows that match the source and destination keys. Failures are logged and not thrown, so
/// callers just see fewer or no rows through MoveNext.
/// </summary>
public void LoadStatus(EvdeFen.Sql.SqlReplicateStatement statement){
// Reset before the lock and the try, so a failed or early return still leaves an empty list and
// MoveNext returns false.
this.rows=new ItemList2<ReplicateStatusTable.ReplicateStatusRow>();
this.rowIndex=-1;
EvdeFen.Sql.IResultSet results=null;
lock(ReplicateStatusTable.syncLock)
{
EvdeFen.Sql.IDataAccess access=null;
try
{
access=this.OpenConnection();
// With create false, a missing table means no rows. The finally block still closes the connection.
if(!this.EnsureStatusTable(access,false)){
return;
};
string statusId=null;
string replicateId=null;
if(statement!=null){
replicateId=ReplicateStatusTable.GetStatementHash(statement);
statusId=ReplicateStatusTable.ResolveReplicateId(statement,replicateId,this.sourceKey,this.destinationKey);
// The lookup value must match the column QueryStatus filters on. That column is the statement hash
// when idColumn is "ReplicateId", and the resolved _id otherwise.
if(StringUtil.EqualsIgnoreCase(this.idColumn,"ReplicateId")){
results=this.QueryStatus(access,replicateId);
}else{
results=this.QueryStatus(access,statusId);
}
}else{
results=this.QueryStatusBySourceAndDestination(access,this.sourceKey,this.destinationKey);
};
ColumnInfoCollection metadata=new ColumnInfoCollection(results.GetMetadata());
// Columns are found by name, so a table with fewer columns still loads. Any field whose column is
// absent stays null or 0 in the row.
int replicateIdIndex=metadata.FindIndex("ReplicateId",null);
int sourceIndex=metadata.FindIndex("Source",null);
int destinationIndex=metadata.FindIndex("Destination",null);
int queryIndex=metadata.FindIndex("Query",null);
int lastModTimeIndex=metadata.FindIndex("LastModTime",null);
int lastRunTimeIndex=metadata.FindIndex("LastRunTime",null);
int infoIndex=metadata.FindIndex("Info",null);
int statusIndex=metadata.FindIndex("Status",null);
int affectedRowsIndex=metadata.FindIndex("AffectedRows",null);
int otherIndex=metadata.FindIndex("Other",null);
while(results.Next())
{
ReplicateStatusTable.ReplicateStatusRow row=new ReplicateStatusTable.ReplicateStatusRow();
if(lastModTimeIndex>-1){
// Date columns are accepted either as a DateTime, which gets wrapped, or as a DateTimeValue. A
// value of any other type leaves the field null.
object lastModTime=results.GetValue(lastModTimeIndex,6);
if(lastModTime!=null){
if(lastModTime is System.DateTime){
row.LastModTime=new DateTimeValue((System.DateTime)lastModTime);
}else if(lastModTime is DateTimeValue){
row.LastModTime=(DateTimeValue)lastModTime;
}
}
};
if(lastRunTimeIndex>-1){
object lastRunTime=results.GetValue(lastRunTimeIndex,6);
if(lastRunTime!=null){
if(lastRunTime is System.DateTime){
row.LastRunTime=new DateTimeValue((System.DateTime)lastRunTime);
}else if(lastRunTime is DateTimeValue){
row.LastRunTime=(DateTimeValue)lastRunTime;
}
}
};
if(affectedRowsIndex>-1){
object affectedRows=results.GetValue(affectedRowsIndex,11);
if(affectedRows!=null){
row.AffectedRows=(int)affectedRows;
}
};
if(infoIndex>-1){
row.Info=(string)results.GetValue(infoIndex,16);
};
if(statusIndex>-1){
row.Status=(string)results.GetValue(statusIndex,16);
};
if(replicateIdIndex>-1){
row.ReplicateId=(string)results.GetValue(replicateIdIndex,16);
};
if(queryIndex>-1){
row.Query=(string)results.GetValue(queryIndex,16);
};
if(sourceIndex>-1){
row.Source=(string)results.GetValue(sourceIndex,16);
};
if(destinationIndex>-1){
row.Destination=(string)results.GetValue(destinationIndex,16);
};
if(otherIndex>-1){
row.Other=(string)results.GetValue(otherIndex,16);
};
this.rows.Add(row);
}
}catch(System.Exception ex){
// Errors are only logged. Rows read before the failure stay in the list and can still be walked.
if(this.connection!=null&&this.connection.GetLogger()!=null){
this.connection.GetLogger().Log(2,(EvdeFen.Sql.ILogModule)LogEntry2.SqlTransaction.WithChannel(this.connection.GetUserConnectionId()),"Loading Sync status DataContext for '{0}' query has failed. Error:{1}",new object[]{ReplicateStatusTable.BuildQueryText(statement),StringUtil.GetErrorMessage(ex)});
};
}finally{
if(results!=null){
try
{
// Errors from closing are ignored, so they cannot hide the outcome of the read.
results.Close();
}catch(System.Exception ){
}
};
this.CloseConnection(access);
};
}
}
/// <summary>
/// Moves to the next loaded row. It returns false before any LoadStatus and once the last row is
/// passed.
/// </summary>
public bool MoveNext(){
if(this.rows==null){
return false;
}else{
if((this.rowIndex+1)<this.rows.GetCount()){
this.rowIndex+=1;
return true;
}else{
return false;
}
}
}
/// <summary>
/// Each getter reads the row at the current index. Call them only after MoveNext has returned true.
/// </summary>
public DateTimeValue GetLastModTime()=>this.rows.GetAt(this.rowIndex).LastModTime;
public DateTimeValue GetLastRunTime()=>this.rows.GetAt(this.rowIndex).LastRunTime;
public string GetStatus()=>this.rows.GetAt(this.rowIndex).Status;
public string GetInfo()=>this.rows.GetAt(this.rowIndex).Info;
public int GetAffectedRows()=>this.rows.GetAt(this.rowIndex).AffectedRows;
public string GetQuery()=>this.rows.GetAt(this.rowIndex).Query;
public string GetSource()=>this.rows.GetAt(this.rowIndex).Source;
public string GetDestination()=>this.rows.GetAt(this.rowIndex).Destination;
public string GetOther()=>this.rows.GetAt(this.rowIndex).Other;
public string GetReplicateId()=>this.rows.GetAt(this.rowIndex).ReplicateId;
/// <summary>
/// Updates the status row for the statement, or inserts one if none exists, in a single statement.
/// Unlike LoadStatus, failures are logged and then rethrown. The table is created first if it is
/// missing.
/// </summary>
public void SaveStatus(EvdeFen.Sql.SqlReplicateStatement statement,DateTimeValue lastModTime,DateTimeValue lastRunTime,string status,string info,int affectedRows,string other){
lock(ReplicateStatusTable.syncLock)
{
EvdeFen.Sql.IDataAccess access=null;
try
{
access=this.OpenConnection();
this.EnsureStatusTable(access,true);
EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columnList=new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
EvdeFen.Sql.QueryParameterCollection parameters=new EvdeFen.Sql.QueryParameterCollection();
EvdeFen.Sql.SqlStatement sqlStatement=null;
EvdeFen.Sql.SqlConditionNode criteria=null;
// The stored Query text comes from a clone with its options cleared. Option values such as _id or
// ReplicateId therefore stay out of the saved query, and the caller's statement is not changed.
EvdeFen.Sql.SqlReplicateStatement statementCopy=(EvdeFen.Sql.SqlReplicateStatement)statement.Clone();
statementCopy.SetOptions(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCacheOption>());
string statusId=null;
string replicateId=null;
if(statement!=null){
replicateId=ReplicateStatusTable.GetStatementHash(statement);
statusId=ReplicateStatusTable.ResolveReplicateId(statement,replicateId,this.sourceKey,this.destinationKey);
};
// The same key choice as LoadStatus, so a save finds the row a load would return.
string key=StringUtil.EqualsIgnoreCase(this.idColumn,"ReplicateId")?replicateId:statusId;
// StatusExists returns false on any error, so an unreadable lookup leads to an insert.
if(this.StatusExists(access,key)){
sqlStatement=new EvdeFen.Sql.SqlUpdateStatement((EvdeFen.Sql.Dialect)null);
sqlStatement.SetTable(this.statusTable);
if(lastModTime!=null){
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"LastModTime",6,lastModTime);
};
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"LastRunTime",6,lastRunTime);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Status",16,status);
// Cut to 4000 characters to fit the VARCHAR(4000) Info column that EnsureStatusTable creates.
if(info.Length>4000){
info=StringSlicer.Substring(info,0,4000);
};
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Info",16,info);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"AffectedRows",11,affectedRows);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Other",16,other);
// HashIfLong keeps the Query value within 4000 characters by replacing longer text with an MD5
// marker.
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Query",16,ReplicateStatusTable.HashIfLong(ReplicateStatusTable.BuildQueryText(statementCopy)));
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Source",16,this.sourceKey);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Destination",16,this.destinationKey);
// The update rewrites the id column that is not the key and filters on the key column. Parameters
// share one counter: with lastModTime set, ten columns take p_0 to p_9, so the condition becomes
// cp_10.
if(StringUtil.EqualsIgnoreCase(this.idColumn,"ReplicateId")){
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"_id",16,statusId);
criteria=ReplicateStatusTable.AddParameterCondition(criteria,parameters,"ReplicateId",16,key);
}else{
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"ReplicateId",16,replicateId);
criteria=ReplicateStatusTable.AddParameterCondition(criteria,parameters,"_id",16,key);
}
}else{
// The insert writes both ids. A later save therefore finds the row whichever column idColumn
// names.
sqlStatement=new EvdeFen.Sql.SqlInsertStatement((EvdeFen.Sql.Dialect)null);
sqlStatement.SetTable(this.statusTable);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"_id",16,statusId);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"ReplicateId",16,replicateId);
if(lastModTime!=null){
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"LastModTime",6,lastModTime);
};
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"LastRunTime",6,lastRunTime);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Status",16,status);
if(info.Length>4000){
info=StringSlicer.Substring(info,0,4000);
};
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Info",16,info);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Source",16,this.sourceKey);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Destination",16,this.destinationKey);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Query",16,ReplicateStatusTable.HashIfLong(ReplicateStatusTable.BuildQueryText(statementCopy)));
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"AffectedRows",11,affectedRows);
ReplicateStatusTable.AddParameterColumn(columnList,parameters,"Other",16,other);
};
sqlStatement.SetColumns(columnList);
sqlStatement.SetCriteria(criteria);
EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
builder.SetStatement(sqlStatement);
EvdeFen.Sql.IDataStatement dataStatement=null;
EvdeFen.Sql.IResultSet results=null;
try
{
// The statement is built from the tree, turned into text, and parsed again before it runs with the
// collected parameters.
dataStatement=access.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()),1));
results=access.ExecuteQuery(dataStatement,parameters,0);
// Commits only when the session is not in auto-commit, so the write is kept on providers that
// start a transaction.
if(!access.GetAutoCommit()){
access.CommitTransaction();
}
}finally{
if(results!=null){
results.Close();
};
if(dataStatement!=null){
dataStatement.Close();
}
}}catch(System.Exception ex){
if(this.connection!=null&&this.connection.GetLogger()!=null){
this.connection.GetLogger().Log(2,(EvdeFen.Sql.ILogModule)LogEntry2.SqlTransaction.WithChannel(this.connection.GetUserConnectionId()),"Upserting Sync status DataContext for '{0}' query has failed. Error:{1}",new object[]{ReplicateStatusTable.BuildQueryText(statement),StringUtil.GetErrorMessage(ex)});
};
throw;
}finally{
this.CloseConnection(access);
}
}
}
/// <summary>
/// Returns the shared session when there is one. Otherwise it connects a new session for this call,
/// and the caller must pass that session to CloseConnection.
/// </summary>
public EvdeFen.Sql.IDataAccess OpenConnection(){
if(this.dataAccess==null){
ColumnIndex properties=new ColumnIndex();
properties.Set("providername",this.providerName);
properties.Set("connectionstring",this.connectionString);
properties.Set("userconnectionid",this.connection.GetConnectionId());
ConnectionFactory factory=new ConnectionFactory(this.connection);
ISessionAccess session=factory.CreateConnection(this.providerName,properties);
session.Connect();
return session;
}else{
return this.dataAccess;
}
}
/// <summary>
/// Disconnects only sessions that OpenConnection created, so the shared session stays open. Errors
/// from disconnecting are logged and not thrown.
/// </summary>
public void CloseConnection(EvdeFen.Sql.IDataAccess access){
if(this.dataAccess!=access){
try
{
if(access!=null){
access.Disconnect();
}
}catch(System.Exception ex){
if(this.connection!=null&&this.connection.GetLogger()!=null){
this.connection.GetLogger().Log(2,(EvdeFen.Sql.ILogModule)LogEntry2.SqlTransaction.WithChannel(this.connection.GetUserConnectionId()),"Closing Sync status DataContext has failed. Error: {0}",new object[]{StringUtil.GetErrorMessage(ex)});
}
}
}
}
public string GetSourceName()=>this.sourceKey;
public string GetDestinationName()=>this.destinationKey;
#endregion
#region
/// <summary>
/// Reports whether the status table exists, and creates it when create is true. Once columns are
/// cached it returns true without asking the database.
/// </summary>
private bool EnsureStatusTable(EvdeFen.Sql.IDataAccess access,bool create){
if(this.columns==null||((SearchableCollection<EvdeFen.Sql.ColumnInfo>)this.columns).GetCount()==0){
bool exists;
try
{
EvdeFen.Sql.ColumnInfo[] columnInfos=access.GetColumns(this.statusTable.GetCatalog(),this.statusTable.GetSchema(),this.statusTable.GetName(),null);
this.columns=new ColumnInfoCollection(columnInfos);
// A read that returns no columns counts as a missing table. It also leaves columns empty, so the
// next call checks again.
exists=((SearchableCollection<EvdeFen.Sql.ColumnInfo>)this.columns).GetCount()>0;
}catch(System.Exception ex){
exists=false;
if(this.connection!=null&&this.connection.GetLogger()!=null){
this.connection.GetLogger().Log(2,(EvdeFen.Sql.ILogModule)LogEntry2.SqlTransaction.WithChannel(this.connection.GetUserConnectionId()),"Reading from CDATA_STATUS_TABLE failed. Error:{0}",new object[]{StringUtil.GetErrorMessage(ex)});
}
}
if(create&&!exists){
// The DDL is rendered with the Sqlite builder, whichever store is in use, and defines the eleven
// columns that LoadStatus and SaveStatus use.
EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
string sql="CREATE TABLE "+builder.BuildTable(this.statusTable)+" ([_id] VARCHAR(255), [ReplicateId] VARCHAR(255), [Source] VARCHAR(4000), [Destination] VARCHAR(4000), [Query] VARCHAR(4000), [LastModTime] TIMESTAMP,[LastRunTime] TIMESTAMP, [Status] VARCHAR(1), [Info] VARCHAR(4000), [AffectedRows] INTEGER,[Other] VARCHAR(4000))";
EvdeFen.Sql.IDataStatement dataStatement=null;
EvdeFen.Sql.IResultSet results=null;
try
{
dataStatement=access.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql),1));
results=access.ExecuteQuery(dataStatement,null,0);
// The metadata is filled in by hand to match the DDL, which saves a second metadata query after
// creating the table.
this.columns=new ColumnInfoCollection();
this.columns.Append(new EvdeFen.Sql.ColumnInfo("_id",16,255));
this.columns.Append(new EvdeFen.Sql.ColumnInfo("ReplicateId",16,255));
this.columns.Append(new EvdeFen.Sql.ColumnInfo("Source",16,4000));
this.columns.Append(new EvdeFen.Sql.ColumnInfo("Destination",16,4000));
this.columns.Append(new EvdeFen.Sql.ColumnInfo("Query",16,4000));
this.columns.Append(new EvdeFen.Sql.ColumnInfo("LastModTime",6,19));
this.columns.Append(new EvdeFen.Sql.ColumnInfo("LastRunTime",6,19));
this.columns.Append(new EvdeFen.Sql.ColumnInfo("Status",16,1));
this.columns.Append(new EvdeFen.Sql.ColumnInfo("Info",16,4000));
this.columns.Append(new EvdeFen.Sql.ColumnInfo("AffectedRows",11,10));
this.columns.Append(new EvdeFen.Sql.ColumnInfo("Other",16,4000));
exists=true;
}catch(System.Exception ex){
if(this.connection!=null&&this.connection.GetLogger()!=null){
this.connection.GetLogger().Log(2,(EvdeFen.Sql.ILogModule)LogEntry2.SqlTransaction.WithChannel(this.connection.GetUserConnectionId()),"Creating CDATA_STATUS_TABLE failed. Error:{0}",new object[]{StringUtil.GetErrorMessage(ex)});
};
// A failed create is rethrown, so SaveStatus stops before it tries to write.
throw;
}finally{
if(results!=null){
results.Close();
};
if(dataStatement!=null){
dataStatement.Close();
}
}}return exists;
};
return true;
}
/// <summary>
/// True when the lookup returns at least one row. Any error counts as not found.
/// </summary>
private bool StatusExists(EvdeFen.Sql.IDataAccess access,string id){
EvdeFen.Sql.IResultSet results=null;
try
{
results=this.QueryStatus(access,id);
return results.Next();
}catch(System.Exception ){
return false;
}finally{
if(results!=null){
results.Close();
}
}}
/// <summary>
/// Selects all columns from the status table. The filter is added only when id is not empty and
/// idColumn is "_id" or "ReplicateId". Otherwise every row is returned.
/// </summary>
private EvdeFen.Sql.IResultSet QueryStatus(EvdeFen.Sql.IDataAccess access,string id){
EvdeFen.Sql.QueryParameterCollection parameters =new EvdeFen.Sql.QueryParameterCollection();
EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columnList=new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
columnList.Add(new EvdeFen.Sql.SqlWildcardColumn());
EvdeFen.Sql.SqlSelectStatement select=new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
select.SetTable(this.statusTable);
select.SetColumns(columnList);
// For example, an empty id selects the whole table, and the caller's Next then sees the first
// stored row.
if(!StringUtil.IsNullOrEmpty(id)){
EvdeFen.Sql.SqlConditionNode criteria=null;
if(StringUtil.EqualsIgnoreCase(this.idColumn,"_id")){
criteria=ReplicateStatusTable.AddParameterCondition(null,parameters,"_id",16,id);
}else if(StringUtil.EqualsIgnoreCase(this.idColumn,"ReplicateId")){
criteria=ReplicateStatusTable.AddParameterCondition(null,parameters,"ReplicateId",16,id);
}select.SetCriteria(criteria);
}EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
builder.SetStatement(select);
EvdeFen.Sql.SQLQuery query=new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()),1);
return access.ExecuteQuery(access.CreateStatement(query),parameters,0);
}
/// <summary>
/// Filters on Source and on Destination, each only when its value is not empty. When both are
/// empty, the query returns every row.
/// </summary>
private EvdeFen.Sql.IResultSet QueryStatusBySourceAndDestination(EvdeFen.Sql.IDataAccess access,string source,string destination){
EvdeFen.Sql.QueryParameterCollection parameters=new EvdeFen.Sql.QueryParameterCollection();
EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columnList=new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
columnList.Add(new EvdeFen.Sql.SqlWildcardColumn());
EvdeFen.Sql.SqlSelectStatement select=new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
select.SetTable(this.statusTable);
select.SetColumns(columnList);
if(!StringUtil.IsNullOrEmpty(source)){
EvdeFen.Sql.SqlConditionNode sourceCriteria=ReplicateStatusTable.AddParameterCondition(null,parameters,"Source",16,source);
select.AddCondition(sourceCriteria);
}if(!StringUtil.IsNullOrEmpty(destination)){
EvdeFen.Sql.SqlConditionNode destinationCriteria=ReplicateStatusTable.AddParameterCondition(null,parameters,"Destination",16,destination);
select.AddCondition(destinationCriteria);
}
EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
builder.SetStatement(select);
EvdeFen.Sql.SQLQuery query=new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()),1);
return access.ExecuteQuery(access.CreateStatement(query),parameters,0);
}
#endregion
#region
/// <summary>
/// Renders the statement as SQLite text, or returns null for no statement. LoadStatus uses it in
/// log messages, and SaveStatus uses it for the Query column.
/// </summary>
public static string BuildQueryText(EvdeFen.Sql.SqlReplicateStatement statement){
if(statement!=null){
EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
builder.SetBuildOptions(EvdeFen.Sql.RebuildOptions.SQLite);
return builder.Build((EvdeFen.Sql.SqlStatement)statement);
};
return null;
}
/// <summary>
/// Returns the value of the first option named "_id", ignoring case, or null when there is none.
/// </summary>
public static string GetIdOptionValue(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCacheOption> options){
if(options!=null){
foreach(EvdeFen.Sql.SqlCacheOption option in options)
{
if(StringUtil.EqualsIgnoreCase(option.GetOpName(),"_id")){
return option.GetOpValue().Evaluate().GetValueAsString(null);
}
}}return null;
}
/// <summary>
/// An explicit _id option wins. Otherwise the id is the MD5 hex of the statement hash followed by
/// the source and destination keys, so one statement gets a different id for each source and
/// destination pair.
/// </summary>
public static string ResolveReplicateId(EvdeFen.Sql.SqlReplicateStatement statement,string replicateId,string source,string destination){
string id=ReplicateStatusTable.GetIdOptionValue(statement.GetOptions());
if(id==null){
id=ReplicateStatusTable.HashKey(replicateId==null?ReplicateStatusTable.GetStatementHash(statement):replicateId,source,destination);
};
return id;
}
/// <summary>
/// A null source or destination counts as empty text. For example, value "abc", a null source and
/// destination "d" hash the text "abcd".
/// </summary>
public static string HashKey(string value,string source,string destination){
return StringUtil.ToHexString(ProviderHelpers.ComputeMd5(StringUtil.GetBytes(value+(source==null?"":source)+(destination==null?"":destination))));
}
public static string GetReplicateIdOptionValue(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCacheOption> options){
if(options!=null){
foreach(EvdeFen.Sql.SqlCacheOption option in options)
{
if(StringUtil.EqualsIgnoreCase(option.GetOpName(),"ReplicateId")){
return option.GetOpValue().Evaluate().GetValueAsString(null);
}
}}return null;
}
/// <summary>
/// An explicit ReplicateId option is returned as it is. Otherwise the hash covers the SQLite text
/// of a clone with options cleared, so changing options alone keeps the same hash.
/// </summary>
public static string GetStatementHash(EvdeFen.Sql.SqlReplicateStatement statement){
string replicateId=null;
if(statement!=null){
replicateId=ReplicateStatusTable.GetReplicateIdOptionValue(statement.GetOptions());
if(replicateId==null){
EvdeFen.Sql.SqlReplicateStatement copy=(EvdeFen.Sql.SqlReplicateStatement)statement.Clone();
copy.SetOptions(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCacheOption>());
EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
builder.SetBuildOptions(EvdeFen.Sql.RebuildOptions.SQLite);
return StringUtil.ToHexString(ProviderHelpers.ComputeMd5(StringUtil.GetBytes(builder.Build((EvdeFen.Sql.SqlStatement)copy))));
}}return replicateId;
}
/// <summary>
/// Text up to 4000 characters is returned unchanged, as are null and empty text. For example, a
/// 4001-character query is stored as "MD5:" followed by the hex digest.
/// </summary>
public static string HashIfLong(string text){
if(!StringUtil.IsNullOrEmpty(text)){
if(text.Length>4000){
return "MD5:"+StringUtil.ToHexString(ProviderHelpers.ComputeMd5(StringUtil.GetBytes(text)));
}};
return text;
}
/// <summary>
/// Every configured property is written, with an empty value when the connection has none. Two
/// connections therefore share a key only if they agree on all of the listed properties.
/// </summary>
public static string BuildConnectionKey(IConnectionHost host){
string[] keyProperties=AppConfig.Current.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.KeyProperties);
ColumnIndex values=new ColumnIndex();
if(keyProperties!=null){
foreach(string property in keyProperties)
{
values.Set(property.ToLower(),StringUtil.IfNull(host.GetConnectionProperty(property),""));
}};
return ReplicateStatusTable.BuildKey(keyProperties,values);
}
/// <summary>
/// Uses the cache's key properties with the session metadata as values. A property missing from the
/// metadata is left out of the key instead of being written empty.
/// </summary>
public static string GetConfigKey(IConnectionHost host){
ISessionAccess session=host.CreateSession(false);
string[] keyProperties=session.GetCache().KeyProperties;
if(keyProperties==null){
return null;
};
ColumnIndex values=session.GetMetadata();
return ReplicateStatusTable.BuildKey(keyProperties,values);
}
/// <summary>
/// Writes the listed names, lowercased, in connection-string form, skipping names with no value. A
/// null or empty list gives a null key.
/// </summary>
private static string BuildKey(string[] properties,ColumnIndex values){
if(properties==null||properties.Length==0){
return null;
};
properties=StringUtil.Normalize(properties);
ConnectionStringWriter writer=new ConnectionStringWriter();
foreach(string property in properties)
{
string name=property.ToLower();
if(values.ContainsKey(name)){
string value=(string)values.Get(name);
writer.Append(name,value);
}};
string key=writer.Build();
// Keys longer than 4000 characters are replaced by the decimal text of their hash code, to fit the
// 4000-character Source and Destination columns.
if(key.Length>4000){
return string.Concat(key.GetHashCode());
};
return key;
}
/// <summary>
/// If the data directory exists, the status file name is appended to it. Otherwise the path is used
/// as it is. Either way it gets the "data source=file:" prefix.
/// </summary>
private static string BuildDefaultConnectionString(ProviderConnection connection){
string path=connection.GetSessionState().GetDataDirectory();
if(System.IO.Directory.Exists(path)){
path=path+ContentInspector.GetPathSeparator()+CacheReplicator.SyncStatusFileName;}
path="data source=file:"+path;
return path;
}
/// <summary>
/// A null operation list allows everything. Otherwise INSERT, UPDATE, DELETE and CREATE must each
/// appear, ignoring case. For example, "SELECT,INSERT,UPDATE,CREATE" fails because DELETE is
/// missing.
/// </summary>
private static bool CanWrite(ISessionAccess session){
ProviderCapabilities capabilities=session.GetCache();
bool canModify=capabilities.AllowedOperations==null
||(StringUtil.IndexOfIgnoreCase(capabilities.AllowedOperations,"INSERT")>-1)
&&(StringUtil.IndexOfIgnoreCase(capabilities.AllowedOperations,"UPDATE")>-1)
&&(StringUtil.IndexOfIgnoreCase(capabilities.AllowedOperations,"DELETE")>-1);
bool canCreate=capabilities.AllowedOperations==null
||(StringUtil.IndexOfIgnoreCase(capabilities.AllowedOperations,"CREATE")>-1);
return canModify&canCreate;
}
private static void AddParameterColumn(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columnList,EvdeFen.Sql.QueryParameterCollection parameters,string name,int type,object value){
string parameterName="p_"+parameters.Size();
columnList.Add(new EvdeFen.Sql.SqlGeneralColumn(name,new EvdeFen.Sql.SqlValueExpression("@"+parameterName)));
parameters.Add(new EvdeFen.Sql.QueryParameter(parameterName,type,value));
}
/// <summary>
/// Uses the same counter as AddParameterColumn, with a cp_ prefix. The first condition stands
/// alone, and each later one is joined to the existing criteria with And.
/// </summary>
private static EvdeFen.Sql.SqlConditionNode AddParameterCondition(EvdeFen.Sql.SqlConditionNode criteria,EvdeFen.Sql.QueryParameterCollection parameters,string name,int type,object value){
string parameterName="cp_"+parameters.Size();
parameters.Add(new EvdeFen.Sql.QueryParameter(parameterName,type,value));
if(criteria==null){
return new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(name),EvdeFen.Sql.ComparisonType.EQUAL,new EvdeFen.Sql.SqlValueExpression("@"+parameterName));
}else{
return new EvdeFen.Sql.SqlCondition(criteria,EvdeFen.Sql.SqlLogicalOperator.And,new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(name),EvdeFen.Sql.ComparisonType.EQUAL,new EvdeFen.Sql.SqlValueExpression("@"+parameterName)));
}}
#endregion
/// <summary>
/// Plain holder for one loaded status row. Fields whose column is missing stay null, or 0 for
/// AffectedRows.
/// </summary>
internal sealed class ReplicateStatusRow
{
public string Source;
public string Destination;
public string Query;
public string Other;
public string ReplicateId;
public DateTimeValue LastModTime;
public DateTimeValue LastRunTime;
public string Status;
public string Info;
public int AffectedRows;
public ReplicateStatusRow(){
}}
}
}
namespace DataAccess{
/// <summary>
/// Holds a current result set that each step wraps or replaces and then returns the builder, so
/// calls chain, and GetResultSet returns the last result. Each wrapper sees the result set from the
/// step before it, so the call order decides the layering.
/// </summary>
internal class ResultSetBuilder
{
private IConnectionHost host;
private EvdeFen.Sql.IResultSet resultSet;
public ResultSetBuilder(IConnectionHost host,EvdeFen.Sql.IResultSet resultSet){
this.host=host;
this.resultSet=resultSet;
}
/// <summary>
/// Paging can only wrap a BaseResultSet. Any other type, or no result set, throws an internal
/// error.
/// </summary>
public ResultSetBuilder EnablePaging(IOperationResult operation,int cacheSize){
if(this.resultSet==null){
throw ErrorFactory.Create("Internal Error. ","Result set is not ready.",System.Array.Empty<object>());
}else if(this.resultSet is BaseResultSet){
PagedResultSet paged=new PagedResultSet(this.host,operation,(BaseResultSet)this.resultSet);
paged.EnableCache(cacheSize);
this.resultSet=paged;
return this;
}else{
throw ErrorFactory.Create("Internal Error. ","The paging is not supported for this type of ResultSet.",System.Array.Empty<object>());
}}
/// <summary>
/// The column resolver is built from the current result set's metadata. Call it after any step that
/// changes the columns.
/// </summary>
public ResultSetBuilder ApplyFilter(FilterSpec filter,EvdeFen.Sql.SqlStatement statement,bool useAliases){
if(this.resultSet==null){
throw ErrorFactory.Create("Internal Error. ","Result set is not ready.",System.Array.Empty<object>());
}else{
AliasColumnResolver resolver=new AliasColumnResolver(this.resultSet.GetMetadata());
resolver.SetUseAliases(useAliases);
WrapperResultSet wrapper=new WrapperResultSet(this.host,statement,this.resultSet);
wrapper.SetFormulaBuilder(filter);
wrapper.SetColumnResolver(resolver);
wrapper.SetUseAlias(useAliases);
wrapper.Prepare();
this.resultSet=wrapper;
return this;
}}
/// <summary>
/// Like ApplyFilter, but uses the caller's resolver instead of building one from the metadata.
/// </summary>
public ResultSetBuilder ApplyFilterAndSort(FilterSpec filter,ColumnResolver resolver,EvdeFen.Sql.SqlStatement statement,bool useAliases){
if(this.resultSet==null){
throw ErrorFactory.Create("Internal Error. ","Result set is not ready.",System.Array.Empty<object>());
}else{
WrapperResultSet wrapper=new WrapperResultSet(this.host,statement,this.resultSet);
wrapper.SetFormulaBuilder(filter);
wrapper.SetColumnResolver(resolver);
wrapper.SetUseAlias(useAliases);
wrapper.Prepare();
this.resultSet=wrapper;
return this;
}}
/// <summary>
/// Drops the current result set and uses a new in-memory one, so any earlier wrapping steps are
/// lost.
/// </summary>
public ResultSetBuilder SetPageSize(int size){
InMemoryResultSet inMemory=new InMemoryResultSet(this.host,size);
inMemory.BuildColumnConverters();
this.resultSet=inMemory;
return this;
}
/// <summary>
/// Also replaces the current result set, here with the given columns and rows.
/// </summary>
public ResultSetBuilder ApplyColumnFilter(EvdeFen.Sql.ColumnInfo[] columns,ItemList<ObjectList> rows){
InMemoryResultSet inMemory=new InMemoryResultSet(this.host,columns,rows);
inMemory.BuildColumnConverters();
this.resultSet=inMemory;
return this;
}
/// <summary>
/// Wraps the single row in a list, giving a one-row in-memory result set.
/// </summary>
public ResultSetBuilder ApplySingleColumnFilter(EvdeFen.Sql.ColumnInfo[] columns,ObjectList row){
ItemList<ObjectList> rows=new ItemList<ObjectList>();
rows.Add(row);
InMemoryResultSet inMemory=new InMemoryResultSet(this.host,columns,rows);
inMemory.BuildColumnConverters();
this.resultSet=inMemory;
return this;
}
/// <summary>
/// Builds a select from the parsed statement and resolves columns by position. It returns the new
/// set and leaves the builder's current result set alone.
/// </summary>
public EvdeFen.Sql.IResultSet CreateParsedResultSet(EvdeFen.Sql.SqlParser parser,ColumnInfoCollection columnInfos,ItemList2<ConnectionProperties2> rows,EvdeFen.Sql.SqlTable table){
EvdeFen.Sql.SqlStatement statement=parser.GetStatement();
EvdeFen.Sql.SqlStatement select=AliasColumnResolver.BuildSelect(columnInfos.GetCount(),table,false,statement);
ListResultSet listResultSet=new ListResultSet(this.host,select,rows);
listResultSet.SetColumnResolver(new IndexedColumnResolver(select.GetColumns(),columnInfos.GetCount()));
listResultSet.Initialize(null);
return listResultSet;
}
/// <summary>
/// Registers the table under its lowercased name so the resolver can find columns by table name.
/// Like CreateParsedResultSet, it does not change the builder's result set.
/// </summary>
public EvdeFen.Sql.IResultSet CreateTableResultSet(ColumnInfoCollection columnInfos,ItemList2<ConnectionProperties2> rows,EvdeFen.Sql.SqlTable table){
KeyValueMap<string,ColumnInfoCollection> tables=new KeyValueMap<string,ColumnInfoCollection>();
tables.Put(table.GetName().ToLower(),columnInfos);
EvdeFen.Sql.SqlQueryStatement select=AliasColumnResolver.CreateParser(columnInfos,table.GetName(),false).GetSelect();
ColumnResolver resolver=new StatementColumnResolver(this.host,select,tables,false);
ListResultSet listResultSet=new ListResultSet(this.host,select,rows);
listResultSet.SetColumnResolver(resolver);
listResultSet.Initialize(tables);
return listResultSet;
}
public EvdeFen.Sql.IResultSet GetResultSet(){
return this.resultSet;
}}
/// <summary>
/// Base for result sets that wrap an inner one. Paging calls go to the inner set when it implements
/// IPageResult, and otherwise return 0 or false. Subclasses fill columns and call
/// BuildColumnConverters to get one converter per column.
/// </summary>
internal abstract class PagedResultSetBase : EvdeFen.Sql.ResultSetBase,EvdeFen.Sql.IPageResult,IRowCountSource
{
protected internal bool disposed;
protected internal IConnectionHost owner;
protected internal EvdeFen.Sql.ILogger logger;
protected internal EvdeFen.Sql.ColumnInfo[] columns;
protected internal ValueConverter[] converters;
protected internal int[] columnIndexes;
protected internal bool hideCustomerData;
/// <summary>
/// Errors while parsing the ignoretypeerrors property are swallowed. columnIndexes then keeps
/// whatever the parse had set, and no error reaches the caller.
/// </summary>
protected internal PagedResultSetBase(IConnectionHost host,EvdeFen.Sql.IResultSet innerResultSet):base(innerResultSet){
this.disposed=false;
this.owner=host;
this.logger=host.GetLogger();
this.hideCustomerData=this.owner.GetBoolSetting("HideCustomerDataInExceptions",false);
try
{
this.ParseIgnoredColumns(host.GetConnectionProperty("ignoretypeerrors"));
}catch(System.Exception){
}}
/// <summary>
/// Clears the per-column arrays before closing the inner set. After this, GetMetadata returns null
/// and GetColumnCount falls back to the base count.
/// </summary>
public override void Close(){
this.disposed=true;
this.columns=null;
this.converters=null;
this.columnIndexes=null;
base.Close();
}
public override EvdeFen.Sql.ColumnInfo[] GetMetadata()=>this.columns;
public override int GetColumnCount(){
if(this.columns!=null){
return this.columns.Length;
}else{
return base.GetColumnCount();
}}
/// <summary>
/// Returns the inner set's total when it can give one, and 0 otherwise.
/// </summary>
public virtual int GetRowTotal(){
if(this._innerRS is IRowCountSource)
{
return ((IRowCountSource)this._innerRS).GetRowTotal();
}else{
return 0;
}}
public override int GetRow()
{
return ((PagedResultSetBase)this._innerRS).GetRow();
}
public virtual bool SetIndexWithinPage(int index){
return this._innerRS is EvdeFen.Sql.IPageResult&&((EvdeFen.Sql.IPageResult)this._innerRS).SetIndexWithinPage(index);
}
public virtual int GetRowsInPage(){
if(this._innerRS is EvdeFen.Sql.IPageResult)
{
return ((EvdeFen.Sql.IPageResult)this._innerRS).GetRowsInPage();
}else{
return 0;
}}
public virtual void SetCacheSize(int size){
if(this._innerRS is EvdeFen.Sql.IPageResult)
{
((EvdeFen.Sql.IPageResult)this._innerRS).SetCacheSize(size);
}}
public virtual int GetCacheSize(){
if(this._innerRS is EvdeFen.Sql.IPageResult)
{
return ((EvdeFen.Sql.IPageResult)this._innerRS).GetCacheSize();
}else{
return 0;
}}
public virtual bool MoveToFirstPage()=>this._innerRS is EvdeFen.Sql.IPageResult&&((EvdeFen.Sql.IPageResult)this._innerRS).MoveToFirstPage();
public virtual bool NextPage()=>this._innerRS is EvdeFen.Sql.IPageResult&&((EvdeFen.Sql.IPageResult)this._innerRS).NextPage();
public virtual bool IsPagingSupport()=>this._innerRS is EvdeFen.Sql.IPageResult&&((EvdeFen.Sql.IPageResult)this._innerRS).IsPagingSupport();
/// <summary>
/// Turns a comma-separated list of type names into type ids. Null or empty gives null, meaning
/// nothing is ignored.
/// </summary>
public void ParseIgnoredColumns(string value){
this.columnIndexes=null;
if(!StringUtil.IsNullOrEmpty(value)){
string[] names=StringUtil.Split(value,',');
this.columnIndexes=new int[names.Length];
for(int i=0;i<names.Length;i++){
// A "*" anywhere gives an empty array, which IsColumnIgnored reads as "ignore every type". For
// example, "a,*" ignores all types.
string name=names[i];if(name.Equals("*")){
this.columnIndexes=new int[0];
return;
}this.columnIndexes[i]=TypeNames.GetTypeId(name);
}}}
/// <summary>
/// Three states: a null array ignores nothing, an empty array ignores every type, and otherwise
/// only the listed type ids are ignored.
/// </summary>
protected internal bool IsColumnIgnored(int dataType){
if(this.columnIndexes==null){
return false;
};
if(this.columnIndexes.Length==0){
return true;
};
foreach(int ignored in this.columnIndexes)
{
if(ignored==dataType){
return true;
}}return false;
}
/// <summary>
/// Needs columns to be set. Type codes 5, 6 and 17 get a DateTimeConverter, and every other code
/// gets a NumericConverter, at the same index as its column.
/// </summary>
protected internal void BuildColumnConverters(){
int count=this.columns.Length;
this.converters=new ValueConverter[count];
for(int i=0;i<count;i++){
EvdeFen.Sql.ColumnInfo column=this.columns[i];
int dataType=column.GetDataType();
if(dataType==5||dataType==6||dataType==17){
this.converters[i]=DateTimeConverter.Create(this.owner,column);
}else{
this.converters[i]=NumericConverter.Create(this.owner,column);
}}}}
}
