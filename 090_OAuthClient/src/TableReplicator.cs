using System;
using EvdeFen.Sql;

namespace OAuthClient{internal class TableReplicator:ReplicationBase{
/// <summary>
/// The cache provider that runs the statements.
/// </summary>
protected internal DataAccessBase CacheProvider;

/// <summary>
/// Defines the logger.
/// </summary>
protected internal ILogger Logger;

/// <summary>
/// The value handed to the row writers.
/// </summary>
protected internal int BatchSize;

/// <summary>
/// The replication state kept between calls.
/// </summary>
protected internal ReplicationState State;

private int defaultAction;
private int actionOverride;

private bool continueOnError;

private ItemList<int> numericTypeOrder;

private ItemList<int> floatTypeOrder;

/// <summary>
/// Creates an instance with the default action.
/// </summary>
/// <param name="cacheProvider">
/// The cache provider which runs the cache actions.
/// </param>
/// <param name="logger">
/// The logger.
/// </param>
/// <param name="batchSize">
/// The value handed to the row writers.
/// </param>
public TableReplicator(DataAccessBase cacheProvider,ILogger logger,int batchSize):this(cacheProvider,logger,batchSize,1){
}

/// <summary>
/// Creates an instance with the given action.
/// </summary>
/// <param name="cacheProvider">
/// The cache provider which runs the cache actions.
/// </param>
/// <param name="logger">
/// The logger.
/// </param>
/// <param name="batchSize">
/// The value handed to the row writers.
/// </param>
/// <param name="action">
/// The default action.
/// </param>
public TableReplicator(DataAccessBase cacheProvider,ILogger logger,int batchSize,int action){
CacheProvider=cacheProvider;
Logger=logger;
BatchSize=batchSize;
this.defaultAction=action;
this.actionOverride=0;
State=null;
continueOnError=true;
}

/// <summary>
/// Sets the flag handed to the row writers.
/// The default value is true.
/// </summary>
/// <param name="value">
/// The flag.
/// </param>
public void SetContinueOnError(bool value){
continueOnError=value;
}

/// <summary>
/// Gets the action to perform.
/// </summary>
/// <returns>
/// The override if one is set; otherwise the default action.
/// </returns>
public int GetAction(){
// An override of 0 means no override is set.
if(this.actionOverride==0){
return this.defaultAction;
}else{
return this.actionOverride;
}
}

/// <summary>
/// Sets the action that overrides the default action.
/// </summary>
/// <param name="action">
/// The action.
/// </param>
public void SetActionOverride(int action){
this.actionOverride=action;
}

/// <summary>
/// Called to perform the pre-processing.
/// </summary>
/// <param name="table">
/// The <see cref="CData.Sql.SqlTable"/> object.
/// NOTE: Please don't alter the values of this object.
/// </param>
public virtual void PrepareTable(SqlTable table){
}

/// <summary>
/// Called to perform the post-processing.
/// </summary>
/// <param name="table">
/// The <see cref="CData.Sql.SqlTable"/> object.
/// NOTE: Please don't alter the values of this object.
/// </param>
public virtual void FinishTable(SqlTable table){
}

/// <summary>
/// Executes the current action.
/// </summary>
/// <param name="resultSet">
/// The <see cref="CData.Sql.IResultSet"/> object which contains the data from source.
/// NOTE: Please don't try to close the resultSet explicitly until the transfer is completed.
/// </param>
/// <param name="table">
/// The <see cref="CData.Sql.SqlTable"/> object.
/// NOTE: Please don't alter the values of this object.
/// </param>
/// <param name="options">
/// The transfer options.
/// </param>
/// <returns>
/// The result of the transfer.
/// </returns>
public virtual ReplicationResult Replicate(IResultSet resultSet,SqlTable table,CastContext options){
// The state is created on first use and reset after each call unless aou is set.
if(State==null){
State=new ReplicationState();
}
ReplicationResult result=new ReplicationResult();
// The schema is prepared once per state unless Y(1) forces it to be prepared again on every call.
if((State.Columns==null)||options.Y(1)){
ColumnInfo[] sourceColumns=resultSet.GetMetadata();
if(options.U&&options.ape){
ColumnInfo[] filtered=new EvdeFen.Sql.ColumnInfo[sourceColumns.Length-1];
int index=0;
int count=0;
for(;index<sourceColumns.Length;index++){
if(!StringUtil2.kC(sourceColumns[index].GetColumnName(),options.q)){
filtered[count++]=sourceColumns[index];
}
}
sourceColumns=filtered;
}
bool finished=true;
try{
CacheHelper.S(CacheProvider,true,options.O,Logger);
ColumnInfo[] destinationColumns=PrepareSchema(State,table,sourceColumns,options);
State.Columns=PrepareColumns(destinationColumns,options.api,Logger);
CacheHelper.O(CacheProvider,true,options.O,Logger);
}catch(Exception ex){
CacheHelper.j(CacheProvider,true,options.O,Logger,ex);
throw;
}finally{
CacheHelper.x(CacheProvider,finished);
}
}
// The column map is rebuilt on every call, even when the cached Columns are reused, because the
// result set's metadata can differ between calls.
State.ColumnMap=CacheProvider.nC(resultSet.GetMetadata(),State.Columns,options);
// Rows are written only when N is greater than 1. Otherwise an empty result is returned.
if(options.N>1){
result=ExecuteReplicate(resultSet,table,options);
}
// When aou is set, the state and any backup are kept for the next call. Otherwise the backup is
// finished with N and the state is reset, so the next call prepares the schema again.
if(!options.aou){
if(State.Backup!=null){
State.Backup.N(table);
State.Backup=null;
}
State=null;
}
return result;
}

/// <summary>
/// The action implementation.
/// </summary>
/// <param name="resultSet">
/// The <see cref="CData.Sql.IResultSet"/> object which contains the data from source.
/// NOTE: Please don't try to close the resultSet explicitly until the transfer is completed.
/// </param>
/// <param name="table">
/// The <see cref="CData.Sql.SqlTable"/> object.
/// </param>
/// <param name="options">
/// The bulk transfer options.
/// </param>
/// <returns>
/// The result of the transfer.
/// </returns>
protected internal virtual ReplicationResult ExecuteReplicate(IResultSet resultSet,SqlTable table,CastContext options){
int action=GetAction();
// Truncation is never done for action 4. It happens only for a table that existed before this run
// and was not created in it.
if((4!=action)&&options.P(1)&&State.TableExisted&&!State.TableCreated){
TruncateTable(State,table,options);
}
try{
// The action is only changed under Y(2) and when apc is 0.
if(options.Y(2)&&(options.apc==0)){
action=this.ResolveAction(Logger,table,State,action,options);
}
RowWriter writer=this.CreateWriter(options,action);
writer.c(this);
writer.E(continueOnError);
ReplicationResult result=writer.n(resultSet,table,State.Columns,State.ColumnMap,options);
VariableDictionary<string,object> duplicates=writer.P();
if((duplicates!=null)&&(duplicates.V()>0)){
long start=BufferCopy.V();
bool hasDuplicates=false;
ItemList<ColumnInfo> mappedList=new ItemList<ColumnInfo>();
// The columns for the duplicate rows follow the order of ColumnMap, and unmapped entries (-1) are
// skipped. This keeps them aligned with the values stored for each duplicate row.
for(int i=0;i<State.ColumnMap.Length;i++){
if(State.ColumnMap[i]!=-1){
mappedList.Add(State.Columns[State.ColumnMap[i]]);
}
}
ColumnInfo[] mappedColumns=new EvdeFen.Sql.ColumnInfo[mappedList.yC()];
for(int i=0;i<mappedList.yC();i++){
mappedColumns[i]=mappedList.bf(i);
}
DuplicateRowSet rows=new DuplicateRowSet(mappedColumns);
foreach(object row in duplicates.Values){
// Only object[] values are re-applied. If none are found, no second writer is created, but the
// elapsed time is still logged.
if((row!=null)&&(row is object[])){
rows.u((object[])row);
hasDuplicates=true;
}
}
if(hasDuplicates){
if(Logger!=null){
Logger.Log(DataAccessBase.T,LogCategory.SqlBulk.WithLabel(CacheProvider.UA()),"Begin updating duplicate rows.",Array.Empty<object>());
}
RowWriter duplicateWriter;
ConnectionSettings7 settings=CacheProvider.LO();
// Duplicates are re-applied with writer action 3 when apc is 3 or the connection's n value does
// not contain "UPDATE". Otherwise they use action 5.
if((options.apc==3)||(!StringUtil2.ki(settings.n,"UPDATE"))){
duplicateWriter=this.CreateWriter(options,3);
}else{
duplicateWriter=this.CreateWriter(options,5);
}
duplicateWriter.c(this);
duplicateWriter.E(continueOnError);
duplicateWriter.n(rows,table,State.Columns,State.ColumnMap,options);
}
long end=BufferCopy.V();
if(Logger!=null){
Logger.Log(DataAccessBase.T,LogCategory.SqlBulk.WithLabel(CacheProvider.UA()),"Completed updating Duplicate Rows. Elapsed time: {0}ms",new object[]{end-start});
}
}
// A failed commit is only logged. The result of the write is still returned.
if(options.O){
try{
this.CacheProvider.CommitTransaction();
}catch(Exception ex){
if(Logger!=null){
Logger.Log(DataAccessBase.T,LogCategory.SqlBulk.WithLabel(this.CacheProvider.UA()),"Commit the cleanup actions is failed. Error:"+StringUtil2.wZ(ex),Array.Empty<object>());
}
}
}
return result;
}catch(Exception){
// If any write fails, the backed-up table is put back with JU before the exception is rethrown.
if(State.Backup!=null){
State.Backup.JU(table);
}
throw;
}
}

/// <summary>
/// Prepares the destination table schema.
/// </summary>
/// <param name="state">
/// The replication state.
/// </param>
/// <param name="table">
/// The sql table.
/// </param>
/// <param name="sourceColumns">
/// The source columns.
/// </param>
/// <param name="options">
/// The bulk transfer options.
/// </param>
/// <returns>
/// The column information for destination data reader.
/// </returns>
protected internal virtual ColumnInfo[] PrepareSchema(ReplicationState state,SqlTable table,ColumnInfo[] sourceColumns,CastContext options){
ColumnInfo[] existing;
try{
existing=this.CacheProvider.GetColumns(table.GetCatalog(),table.GetSchema(),table.GetName(),null);
}catch(Exception){
existing=null;
}
// A table found under more than one schema is rejected, because the target table would be
// ambiguous.
if((existing!=null)&&(existing.Length!=0)){
string schemaName=existing[0].GetSchemaName();
ColumnInfo[] columns=existing;
for(int i=0;i<columns.Length;i++){
ColumnInfo column=columns[i];
if(!StringUtil2.kC(schemaName,column.GetSchemaName())){
throw new Exception("Multiple schemas '"+schemaName+"', '"+column.GetSchemaName()+"' contain a table '"+table.GetName()+"'. There is no schema specified, please write it in the replication SQL or set the connection property 'DestinationSchema'.");
}
}
}
// In history mode the existing table is dropped only when neither J nor P(1) is set.
bool dropExisting=options.e&&!options.J&&!options.P(1);
try{
if(options.e){
bool historyTableExists=(existing!=null)&&(existing.Length!=0);
bool hasHistory=historyTableExists&&HasHistoryColumns(existing);
if(historyTableExists){
// An existing table that already has history columns is reused as it is.
if(hasHistory&&!dropExisting){
return existing;
}
if(!hasHistory&&!dropExisting){
throw new Exception("This table has been previously replicated with History Mode off. Set DropExisting to true to start using history mode.");
}
if(dropExisting){
DropTable(table);
SqlTable created=CreateTable(table,sourceColumns,options);
ColumnInfo[] createdColumns=this.CacheProvider.GetColumns(created.GetCatalog(),created.GetSchema(),created.GetName(),null);
return createdColumns;
}
}else{
SqlTable created=CreateTable(table,sourceColumns,options);
ColumnInfo[] createdColumns=this.CacheProvider.GetColumns(created.GetCatalog(),created.GetSchema(),created.GetName(),null);
return createdColumns;
}
}
}catch(Exception){
throw;
}
bool exists=((existing!=null)&&(existing.Length!=0));
bool keepExisting=!options.e&&!options.J&&!options.P(1);
// A history table can only be reused for a non-history run when both J and P(1) are also off.
if(exists&&(HasHistoryColumns(existing))&&!keepExisting){
throw new Exception("This table has been previously replicated with History Mode on. Set DropExisting to true to use Incremental Replication.");
}
// For action 4 the table is never created, dropped or backed up here. BuildSchema returns the
// schema to write against.
if(4==GetAction()){
state.TableExisted=exists;
return this.BuildSchema(table,sourceColumns,existing,options);
}
if(exists&&options.x(1)){
// When m is 0 the table is dropped, if the provider allows it. Otherwise it is backed up, and
// exists is set to false so that it is created again below.
if(options.m==0){
if(this.CacheProvider.k(4)){
DropTable(table);
exists=false;
}else{
LogMessage(DataAccessBase.T,LogCategory.SqlCache.WithLabel(this.CacheProvider.UA()),"Skipped table dropping operation.",Array.Empty<object>());
}
}else{
// A backup object is made only once and is kept in the state for restore or finish.
if(State.Backup==null){
state.Backup=new TableBackup(this.CacheProvider,options.O,Logger);
}
LogMessage(4,LogCategory.SqlCache.WithLabel(this.CacheProvider.UA()),"Backup the table '{0}'",new object[]{table.GetFullName()});
state.Backup.JL(table);
exists=false;
}
}
bool altered=false;
if(exists){
if(this.CacheProvider.k(2)){
if(AlterSchema(table,sourceColumns,existing,options)){
altered=true;
}
}else{
LogMessage(DataAccessBase.T,LogCategory.SqlCache.WithLabel(this.CacheProvider.UA()),"Skipped table schema alteration operation.",Array.Empty<object>());
}
}else if(this.CacheProvider.k(1)){
table=CreateTable(table,sourceColumns,options);
altered=true;
exists=true;
state.TableCreated=true;
}else{
LogMessage(DataAccessBase.T,LogCategory.SqlCache.WithLabel(this.CacheProvider.UA()),"Skipped table creation operation.",Array.Empty<object>());
}
state.TableExisted=exists;
if(altered){
existing=this.CacheProvider.GetColumns(table.GetCatalog(),table.GetSchema(),table.GetName(),null);
}
// When creation is not allowed and no columns could be read, the source columns are used as the
// schema instead.
if((existing==null)||(existing.Length==0)){
if((!this.CacheProvider.k(1))&&(sourceColumns!=null)&&(sourceColumns.Length!=0)){
return CacheHelper.S(sourceColumns,this.CacheProvider);
}
throw new Exception(StringUtil2.ut("Unable to retrieve the column information of '{0}' table from '{1}' cache provider.",new string[]{table.GetName(),this.CacheProvider.Le()}));
}
return existing;
}

/// <summary>
/// Truncates the table, backing it up first when requested.
/// </summary>
/// <param name="state">
/// The replication state.
/// </param>
/// <param name="table">
/// The sql table.
/// </param>
/// <param name="options">
/// The bulk transfer options.
/// </param>
protected internal void TruncateTable(ReplicationState state,EvdeFen.Sql.SqlTable table,CastContext options){
// When m is not 0, the rows are backed up before the truncate, so they can be restored if the
// write fails.
if(options.m!=0){
if(state.Backup==null){
state.Backup=new TruncateBackup(this.CacheProvider,options.O,Logger);
}
LogMessage(4,LogCategory.SqlCache.WithLabel(this.CacheProvider.UA()),"Backup the table '{0}'",new object[]{table.GetFullName()});
state.Backup.JL(table);
LogMessage(4,LogCategory.SqlCache.WithLabel(this.CacheProvider.UA()),"Truncate the table '{0}'.",new object[]{table.GetFullName()});
}
try{
CacheHelper.c(this.CacheProvider,table);
state.Truncated=true;
}catch(Exception){
// The failure is logged and then rethrown, so Truncated stays false.
LogMessage(4,LogCategory.SqlCache.WithLabel(this.CacheProvider.UA()),"Unable to truncate the table '{0}'.",new object[]{table.GetFullName()});
throw;
}
}

/// <summary>
/// Creates table.
/// </summary>
/// <param name="table">
/// The sql table.
/// </param>
/// <param name="columns">
/// The column information.
/// </param>
/// <param name="options">
/// The bulk transfer option.
/// </param>
/// <returns>
/// The created SqlTable.
/// </returns>
protected internal virtual SqlTable CreateTable(SqlTable table,ColumnInfo[] columns,CastContext options){
if((table==null)||(columns==null)||(columns.Length<1)){
throw new Exception("Lack of table name or the column information for creating table.");
}
SqlCollection<SqlColumnDefinition> definitions=new SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
for(int i=0;i<columns.Length;i++){
EvdeFen.Sql.ColumnInfo column=columns[i];
SqlColumnDefinition definition=ColumnDefinitionFactory.P(column);
// Every created column is nullable, so partial rows can be inserted.
definition.IsNullable=true;
if((columns[i].GetDataType()==16)||(columns[i].GetDataType()==23)){
// Text sizes are scaled by the size factor. For example, a size of 50 with a factor of 3 is
// created as 150. GetSizeChangeKind divides by the same factor, so both places must use the same
// value.
definition.ColumnSize=Convert.ToString(columns[i].GetColumnSize()*options.G);
}
if(column.GetExtraInfo("RealDbDataSourceDataType")!=null){
definition.DataType=column.GetExtraInfo("RealDbDataSourceDataType");
}
// When a is 1, no key is declared on the created table.
if(options.a==1){
definition.IsKey=false;
}
definitions.Add(definition);
}
EvdeFen.Sql.SqlCreateTableStatement statement=new EvdeFen.Sql.SqlCreateTableStatement(null);
statement.SetTable(table);
statement.SetColumnDefinition(definitions);
EvdeFen.Sql.SQLQuery query=new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite").Build(statement)),1);
LogQuery(Logger,4,query.GetQuery(),null);
IDataStatement dataStatement=null;
IResultSet resultSet=null;
try{
dataStatement=this.CacheProvider.CreateStatement(query);
resultSet=this.CacheProvider.ExecuteQuery(dataStatement,new QueryParameterCollection(),0);
}finally{
if(resultSet!=null){
try{
resultSet.Close();
}catch(Exception){
}
}
if(dataStatement!=null){
try{
dataStatement.Close();
}catch(Exception){
}
}
}
return table;
}

/// <summary>
/// Drops the table.
/// </summary>
/// <param name="table">
/// The sql table.
/// </param>
protected internal virtual void DropTable(EvdeFen.Sql.SqlTable table){
EvdeFen.Sql.SqlDropStatement statement=new EvdeFen.Sql.SqlDropStatement(null);
statement.SetTable(table);
EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
builder.SetStatement(statement);
EvdeFen.Sql.SQLQuery query=new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()),1);
LogQuery(Logger,4,query.GetQuery(),null);
IDataStatement dataStatement=null;
IResultSet resultSet=null;
try{
dataStatement=this.CacheProvider.CreateStatement(query);
resultSet=this.CacheProvider.ExecuteQuery(dataStatement,new QueryParameterCollection(),0);
}finally{
if(resultSet!=null){
try{
resultSet.Close();
}catch(Exception){
}
}
if(dataStatement!=null){
try{
dataStatement.Close();
}catch(Exception){
}
}
}
}

/// <summary>
/// Alters current table, with the source columns in the source cache data reader.
/// </summary>
/// <param name="table">
/// The sql table.
/// </param>
/// <param name="sourceColumns">
/// The source columns.
/// </param>
/// <param name="destinationColumns">
/// The column information.
/// </param>
/// <param name="options">
/// The bulk transfer option.
/// </param>
/// <returns>
/// true if the schema was changed; otherwise false.
/// </returns>
protected internal virtual bool AlterSchema(SqlTable table,ColumnInfo[] sourceColumns,ColumnInfo[] destinationColumns,CastContext options){
if((sourceColumns==null)||(destinationColumns==null)){
return false;
}
ColumnDiff diff=DiffColumns(sourceColumns,destinationColumns,options);
bool changed=false;
// When apu is set, all added columns go into one statement, and the log shows only the first
// column's alias.
if(this.CacheProvider.LO().apu&&(diff.AddedColumns.Length!=0)){
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaCache.WithLabel(this.CacheProvider.UA()),"Column [{0}] can't be found in the cache.",new object[]{diff.AddedColumns[0].GetColumnAlias()});
}
// Any added column is an error unless x(2) is set.
if(!options.x(2)){
throw ErrorFactory.Y("","Unable to cache data. The table schema has been modified.",Array.Empty<object>());
}
try{
this.AddColumns(table,diff.AddedColumns,options.G);
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"The column [{0}] has been added to the schema.",new object[]{diff.AddedColumns[0].GetColumnAlias()});
}
changed=true;
}catch(Exception ex){
if(Logger!=null){
Logger.Log(DataAccessBase.ame,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"Unable to add the column [{0}] to the schema. {1}",new object[]{diff.AddedColumns[0].GetColumnAlias(),StringUtil2.wZ(ex)});
}
throw;
}
}else{
foreach(EvdeFen.Sql.ColumnInfo added in diff.AddedColumns){
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaCache.WithLabel(CacheProvider.UA()),"Column [{0}] can't be found in the cache.",new object[]{added.GetColumnAlias()});
}
if(!options.x(2)){
throw ErrorFactory.Y("","Unable to cache data. The table schema has been modified.",Array.Empty<object>());
}
try{
this.AddColumns(table,new EvdeFen.Sql.ColumnInfo[]{added},options.G);
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"The column [{0}] has been added to the schema.",new object[]{added.GetColumnAlias()});
}
changed=true;
}catch(Exception ex){
if(Logger!=null){
Logger.Log(DataAccessBase.ame,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"Unable to add the column [{0}] to the schema. {1}",new object[]{added.GetColumnAlias(),StringUtil2.wZ(ex)});
}
throw;
}
}
}
foreach(ColumnMatch match in diff.ChangedColumns){
// The rename is done first, and the type or size checks still run on the same match afterwards.
if(match.H(4)){
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaCache.WithLabel(this.CacheProvider.UA()),"Column name [{0}] does not match the name [{1}] found in the cache.",new object[]{match.ajg.GetColumnAlias(),match.y.GetColumnName()});
}
// Each kind of change has its own option bit: 8 for rename, 32 for type, 16 for size and 4 for
// drop. A cleared bit only logs a skip.
if(!options.x(8)){
if(Logger!=null){
Logger.Log(DataAccessBase.T,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"Skip the rename operation for column [{0}].",new object[]{match.y.GetColumnName()});
}
continue;
}
try{
RenameColumn(table,match.y,match.ajg);
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaSchema.WithLabel(this.CacheProvider.UA()),"The column [{0}] has been modify from the schema.",new object[]{match.ajg.GetColumnAlias()});
}
changed=true;
}catch(Exception ex){
if(Logger!=null){
Logger.Log(DataAccessBase.ame,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"Unable to modify the column [{0}] from the schema. {1}",new object[]{match.ajg.GetColumnAlias(),StringUtil2.wZ(ex)});
}
throw;
}
}
// A type change takes priority over a size change, because it rewrites the column definition with
// the new size anyway.
if(match.H(2)){
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaCache.WithLabel(this.CacheProvider.UA()),"Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).",new object[]{match.ajg.GetColumnAlias(),match.ajg.GetDataType(),match.y.GetDataType()});
}
if(!options.x(32)){
if(Logger!=null){
Logger.Log(DataAccessBase.T,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"Skip the data type alteration for column [{0}].",new object[]{match.y.GetColumnName()});
}
}else{
try{
AlterColumnType(table,match.y,match.ajg,options.G);
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaSchema.WithLabel(this.CacheProvider.UA()),"The column [{0}] data type has been modified from the schema.",new object[]{match.ajg.GetColumnAlias()});
}
changed=true;
}catch(Exception ex){
if(Logger!=null){
Logger.Log(DataAccessBase.ame,LogCategory.MetaSchema.WithLabel(this.CacheProvider.UA()),"Unable to modify the column [{0}] data type from the schema. {1}",new object[]{match.ajg.GetColumnAlias(),StringUtil2.wZ(ex)});
}
throw;
}
}
}else if(match.H(1)){
if(Logger!=null){
Logger.Log(DataAccessBase.T,LogCategory.MetaCache.WithLabel(this.CacheProvider.UA()),"Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).",new object[]{match.ajg.GetColumnAlias(),match.ajg.GetColumnSize(),match.y.GetColumnSize()});
}
if(!options.x(16)){
if(Logger!=null){
Logger.Log(DataAccessBase.T,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"Skip the column size alteration for column [{0}].",new object[]{match.y.GetColumnName()});
}
}else{
try{
AlterColumnType(table,match.y,match.ajg,options.G);
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaSchema.WithLabel(this.CacheProvider.UA()),"The column [{0}] size has been modify from the schema.",new object[]{match.ajg.GetColumnAlias()});
}
changed=true;
}catch(Exception ex){
if(Logger!=null){
Logger.Log(DataAccessBase.ame,LogCategory.MetaSchema.WithLabel(this.CacheProvider.UA()),"Unable to modify the column [{0}] size from the schema. {1}",new object[]{match.ajg.GetColumnAlias(),StringUtil2.wZ(ex)});
}
throw;
}
}
}
}
foreach(EvdeFen.Sql.ColumnInfo removed in diff.RemovedColumns){
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"Column [{0}] in the cache can't be found from the schema.",new object[]{removed.GetColumnName()});
}
if(!options.x(4)){
if(Logger!=null){
Logger.Log(DataAccessBase.T,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"Skip the drop column operation for column [{0}].",new object[]{removed.GetColumnName()});
}
}else{
try{
DropColumn(table,removed);
if(Logger!=null){
Logger.Log(DataAccessBase.amf,LogCategory.MetaSchema.WithLabel(this.CacheProvider.UA()),"The column [{0}] has been drop from the schema.",new object[]{removed.GetColumnAlias()});
}
changed=true;
}catch(Exception ex){
if(Logger!=null){
Logger.Log(DataAccessBase.ame,LogCategory.MetaSchema.WithLabel(CacheProvider.UA()),"Unable to drop the column [{0}] from the schema. {1}",new object[]{removed.GetColumnAlias(),StringUtil2.wZ(ex)});
}
throw;
}
}
}
return changed;
}

/// <summary>
/// Adds the columns.
/// </summary>
/// <param name="table">
/// The sql table.
/// </param>
/// <param name="columns">
/// The column information.
/// </param>
/// <param name="sizeFactor">
/// The factor applied to the size of text columns.
/// </param>
protected internal virtual void AddColumns(EvdeFen.Sql.SqlTable table,ColumnInfo[] columns,int sizeFactor){
if((table==null)||(columns==null)||(columns.Length==0)){
throw new Exception("Lack of table name or the column information for adding column.");
}
EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> definitions=new SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
foreach(EvdeFen.Sql.ColumnInfo column in columns){
SqlColumnDefinition definition=ColumnDefinitionFactory.P(column);
definition.IsNullable=true;
if((column.GetDataType()==16)||(column.GetDataType()==23)){
// A size of -1 from the source becomes int.MaxValue and is not multiplied by the factor.
if(column.GetColumnSize()==-1){
definition.ColumnSize=Convert.ToString(int.MaxValue);
}else{
definition.ColumnSize=Convert.ToString(column.GetColumnSize()*sizeFactor);
}
}
definitions.Add(definition);
}
EvdeFen.Sql.AddColumnAction action=new EvdeFen.Sql.AddColumnAction(definitions,false,false);
EvdeFen.Sql.SqlAlterTableStatement statement=new EvdeFen.Sql.SqlAlterTableStatement(false,action);
statement.SetTable(table);
EvdeFen.Sql.SQLQuery query=new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite").Build(statement)),1);
LogQuery(Logger,4,query.GetQuery(),null);
IDataStatement dataStatement=null;
IResultSet resultSet=null;
try{
dataStatement=this.CacheProvider.CreateStatement(query);
resultSet=this.CacheProvider.ExecuteQuery(dataStatement,new QueryParameterCollection(),0);
}finally{
if(resultSet!=null){
try{
resultSet.Close();
}catch(Exception){
}
}
if(dataStatement!=null){
try{
dataStatement.Close();
}catch(Exception){
}
}
}
}

/// <summary>
/// Changes the column data type.
/// </summary>
/// <param name="table">
/// The sql table.
/// </param>
/// <param name="sourceColumn">
/// The source column.
/// </param>
/// <param name="destinationColumn">
/// The column information.
/// </param>
/// <param name="sizeFactor">
/// The factor applied to the size of text columns.
/// </param>
protected internal virtual void AlterColumnType(SqlTable table,ColumnInfo sourceColumn,ColumnInfo destinationColumn,int sizeFactor){
if((table==null)||(sourceColumn==null)||(destinationColumn==null)){
throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
}
EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> definitions=new SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
EvdeFen.Sql.SqlColumnDefinition definition=ColumnDefinitionFactory.P(destinationColumn);
// The existing column name is kept, and only its type and size are redefined.
definition.ColumnName=sourceColumn.GetColumnName();
if((destinationColumn.GetDataType()==16)||(destinationColumn.GetDataType()==23)){
definition.ColumnSize=Convert.ToString(destinationColumn.GetColumnSize()*sizeFactor);
}else if(destinationColumn.GetDataType()==7){
// Decimal precision and scale are only ever widened. Each is taken from the source only when the
// source value is larger.
if(sourceColumn.GetPrecision()>destinationColumn.GetPrecision()){
definition.ColumnSize=Convert.ToString(sourceColumn.GetPrecision());
}
if(sourceColumn.GetScale()>destinationColumn.GetScale()){
definition.Scale=Convert.ToString(sourceColumn.GetScale());
}
}
definitions.Add(definition);
EvdeFen.Sql.AlterColumnAction action=new EvdeFen.Sql.AlterColumnAction(definitions);
EvdeFen.Sql.SqlAlterTableStatement statement=new EvdeFen.Sql.SqlAlterTableStatement(null);
statement.SetTable(table);
statement.SetAlterTableAction(action);
EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
builder.SetStatement(statement);
EvdeFen.Sql.SQLQuery query=new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()),1);
LogQuery(Logger,4,query.GetQuery(),null);
IDataStatement dataStatement=null;
IResultSet resultSet=null;
try{
dataStatement=this.CacheProvider.CreateStatement(query);
resultSet=this.CacheProvider.ExecuteQuery(dataStatement,new QueryParameterCollection(),0);
}finally{
if(resultSet!=null){
try{
resultSet.Close();
}catch(Exception){
}
}
if(dataStatement!=null){
try{
dataStatement.Close();
}catch(Exception){
}
}
}
}

/// <summary>
/// Changes the column name.
/// </summary>
/// <param name="table">
/// The sql table.
/// </param>
/// <param name="sourceColumn">
/// The source column.
/// </param>
/// <param name="destinationColumn">
/// The destination column.
/// </param>
protected internal virtual void RenameColumn(SqlTable table,ColumnInfo sourceColumn,ColumnInfo destinationColumn){
if((table==null)||(sourceColumn==null)||(destinationColumn==null)){
throw new Exception("Lack of the table name or the column information for changing column name.");
}
EvdeFen.Sql.SqlGeneralColumn oldColumn=new SqlGeneralColumn(sourceColumn.GetColumnName());
EvdeFen.Sql.SqlColumn newColumn=new EvdeFen.Sql.SqlGeneralColumn(destinationColumn.GetColumnAlias());
EvdeFen.Sql.ReNameColumnAction action=new EvdeFen.Sql.ReNameColumnAction(oldColumn,newColumn);
EvdeFen.Sql.SqlAlterTableStatement statement=new EvdeFen.Sql.SqlAlterTableStatement(null);
statement.SetTable(table);
statement.SetAlterTableAction(action);
EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
builder.SetStatement(statement);
EvdeFen.Sql.SQLQuery query=new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()),1);
IDataStatement dataStatement=null;
IResultSet resultSet=null;
try{
dataStatement=this.CacheProvider.CreateStatement(query);
resultSet=this.CacheProvider.ExecuteQuery(dataStatement,new QueryParameterCollection(),0);
}finally{
if(resultSet!=null){
try{
resultSet.Close();
}catch(Exception){
}
}
if(dataStatement!=null){
try{
dataStatement.Close();
}catch(Exception){
}
}
}
}

/// <summary>
/// Drops the column.
/// </summary>
/// <param name="table">
/// The sql table.
/// </param>
/// <param name="column">
/// The column to drop.
/// </param>
protected internal virtual void DropColumn(EvdeFen.Sql.SqlTable table,EvdeFen.Sql.ColumnInfo column){
string columnName=column.GetColumnName();
if((table==null)||StringUtil2.Tk(columnName)){
throw new Exception("Lack of the table name or the column name for dropping column.");
}
EvdeFen.Sql.SqlColumnDefinition definition=new SqlColumnDefinition();
EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> definitions=new SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
definitions.Add(definition);
definition.ColumnName=columnName;
EvdeFen.Sql.DropColumnAction action=new EvdeFen.Sql.DropColumnAction(definitions,false);
EvdeFen.Sql.SqlAlterTableStatement statement=new EvdeFen.Sql.SqlAlterTableStatement(false,action);
statement.SetTable(table);
EvdeFen.Sql.SQLQuery query=new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite").Build(statement)),1);
LogQuery(Logger,4,query.GetQuery(),null);
IDataStatement dataStatement=null;
IResultSet resultSet=null;
try{
dataStatement=this.CacheProvider.CreateStatement(query);
resultSet=this.CacheProvider.ExecuteQuery(dataStatement,new QueryParameterCollection(),0);
}finally{
if(resultSet!=null){
try{
resultSet.Close();
}catch(Exception){
}
}
if(dataStatement!=null){
try{
dataStatement.Close();
}catch(Exception){
}
}
}
}

/// <summary>
/// Compares the data type of source column with the destination column.
/// </summary>
/// <param name="sourceColumn">
/// The source column.
/// </param>
/// <param name="destinationColumn">
/// The destination column.
/// </param>
/// <returns>
/// 2 for mismatched data type. 0 otherwise.
/// </returns>
protected internal virtual int CompareDataType(EvdeFen.Sql.ColumnInfo sourceColumn,EvdeFen.Sql.ColumnInfo destinationColumn){
int sourceType=sourceColumn.GetDataType();
int destinationType=destinationColumn.GetDataType();
if(numericTypeOrder==null){
numericTypeOrder=new ItemList<int>();
numericTypeOrder.Add(2);
numericTypeOrder.Add(10);
numericTypeOrder.Add(11);
numericTypeOrder.Add(12);
numericTypeOrder.Add(7);
}
if(floatTypeOrder==null){
floatTypeOrder=new ItemList<int>();
floatTypeOrder.Add(15);
floatTypeOrder.Add(8);
}
if(sourceType!=destinationType){
if(numericTypeOrder.Contains(sourceType)&&numericTypeOrder.Contains(destinationType)){
if(IsOrderedAfter(sourceType,destinationType,numericTypeOrder)){
return 2;
}
}else if(floatTypeOrder.Contains(sourceType)&&floatTypeOrder.Contains(destinationType)){
if(IsOrderedAfter(sourceType,destinationType,floatTypeOrder)){
return 2;
}
}else{
// For differing types outside the two order lists, only text sources (16, 23) count as a mismatch.
switch(sourceType){
case 16:
case 23:
return 2;
default:
{
break;
}
}
}
}
return 0;
}

/// <summary>
/// Compares the size of source column with the destination column.
/// </summary>
/// <param name="sourceColumn">
/// The source column.
/// </param>
/// <param name="destinationColumn">
/// The destination column.
/// </param>
/// <param name="sizeFactor">
/// The factor applied to the size of text columns.
/// </param>
/// <param name="typeMapping">
/// The type mapping of the destination column, if any.
/// </param>
/// <returns>
/// 1 for mismatched size. 0 otherwise.
/// </returns>
protected internal virtual int GetSizeChangeKind(EvdeFen.Sql.ColumnInfo sourceColumn,EvdeFen.Sql.ColumnInfo destinationColumn,int sizeFactor,TypeMapping typeMapping){
int sourceType=sourceColumn.GetDataType();
int destinationType=destinationColumn.GetDataType();
if(sourceType==destinationType){
switch(sourceType){
case 16:
case 23:
// The destination size was multiplied by the size factor when the column was created, so it is
// divided back before comparing. For example, with a factor of 3 and a destination size of 300,
// the limit is 100, so a source size of 120 is a mismatch. This is integer division. A source size
// of -1 is never flagged.
if((sourceColumn.GetColumnSize()!=-1)&&(sourceColumn.GetColumnSize()>(destinationColumn.GetColumnSize()/sizeFactor))){
if((typeMapping!=null)&&typeMapping.apm){
return 0;
}else{
return 1;
}
}
break;
case 7:
// Decimals must fit in both precision and scale. A mapping with G set accepts the change without
// altering the column.
if((sourceColumn.GetPrecision()<=destinationColumn.GetPrecision())&&(sourceColumn.GetScale()<=destinationColumn.GetScale())){
break;
}else{
if((typeMapping!=null)&&typeMapping.G){
return 0;
}else{
return 1;
}
}
case 6:
case 17:
if(sourceColumn.GetScale()<=destinationColumn.GetScale()){
break;
}else{
if((typeMapping!=null)&&typeMapping.G){
return 0;
}else{
return 1;
}
}
case 8:
case 15:
if(sourceColumn.GetPrecision()<=destinationColumn.GetPrecision()){
break;
}else{
if((typeMapping!=null)&&typeMapping.G){
return 0;
}else{
return 1;
}
}
}
}
return 0;
}

/// <summary>
/// Compares the source column and the destination column.
/// </summary>
/// <param name="sourceColumn">
/// The source column.
/// </param>
/// <param name="destinationColumn">
/// The destination column.
/// </param>
/// <param name="options">
/// The bulk transfer option.
/// </param>
/// <returns>
/// The object recording all the mismatches.
/// </returns>
protected internal virtual ColumnMatch CompareColumn(EvdeFen.Sql.ColumnInfo sourceColumn,EvdeFen.Sql.ColumnInfo destinationColumn,CastContext options){
int mismatch=0;
string sourceName=sourceColumn.GetColumnName();
string sourceAlias=sourceColumn.GetColumnAlias();
string destinationName=destinationColumn.GetColumnName();
// The column counts as renamed only when the source name still equals the destination name but the
// alias does not. A column matched by alias alone is not flagged.
if(!CacheHelper.S(sourceAlias,destinationName,options.d)&&CacheHelper.S(sourceName,destinationName,options.d)){
mismatch|=4;
}
TypeMapping typeMapping=null;
string typeName=null;
typeName=DataAccessBase.hT(destinationColumn.GetDataType());
try{
bool isUnsigned=StringUtil2.kd(destinationColumn.GetExtraInfo("IsUnsigned"),false);
typeMapping=this.CacheProvider.y(typeName,destinationColumn.GetColumnSize(),destinationColumn.GetPrecision(),destinationColumn.GetScale(),isUnsigned);
}catch(Exception){
}
if((typeMapping==null)||(typeMapping.I!=2)){
mismatch|=this.CompareDataType(sourceColumn,destinationColumn);
mismatch|=GetSizeChangeKind(sourceColumn,destinationColumn,options.G,typeMapping);
}
return new ColumnMatch(sourceColumn,destinationColumn,mismatch);
}

/// <summary>
/// Logs the specified message if a logger is available.
/// </summary>
/// <param name="category">
/// The log category.
/// </param>
/// <param name="module">
/// The log module.
/// </param>
/// <param name="format">
/// The log message format.
/// </param>
/// <param name="args">
/// The log message arguments.
/// </param>
protected internal void LogMessage(int category,ILogModule module,string format,params object[] args){
if(Logger!=null){
Logger.Log(category,module,format,args);
}
}

/// <summary>
/// Stringify the arguments of prepared statement.
/// </summary>
/// <param name="parameters">
/// The parameters.
/// </param>
/// <returns>
/// A string.
/// </returns>
protected internal static string FormatParameters(QueryParameterCollection parameters){
TextBuilder2 builder=new TextBuilder2();
if(parameters!=null){
int position=1;
foreach(QueryParameter parameter in parameters){
if(builder.t()>0){
builder.nwd(",");
}
// A parameter without a name is labelled by its position: p1, p2 and so on. A null value is
// written as 'NULL', for example "p1='5',name='NULL'".
string name=(parameter.GetName()==null)?"p"+position:parameter.GetName();
string value=parameter.GetValueAsString();
if(value==null){
value="NULL";
}
builder.nwd(name).nwd("=").nwd("\'").nwd(value).nwd("\'");
position++;
}
}
return builder.ToString();
}

/// <summary>
/// Logs the query that is about to run.
/// </summary>
/// <param name="logger">
/// The logger.
/// </param>
/// <param name="level">
/// The log level.
/// </param>
/// <param name="query">
/// The sql query.
/// </param>
/// <param name="parameters">
/// The arguments of the prepared statement.
/// </param>
protected internal void LogQuery(ILogger logger,int level,SqlParser query,QueryParameterCollection parameters){
if((logger!=null)&&(query!=null)){
TextBuilder2 builder=new TextBuilder2();
builder.nwd(MessageFormatter.r("Executing cache query: [{0}]",new object[]{query.GetOriginal()}));
string args=FormatParameters(parameters);
if(!StringUtil2.Tk(args)){
builder.nwd(" ").nwd(MessageFormatter.r("Args: [{0}].",new object[]{args}));
}
logger.Log(level,LogCategory.MetaCache.WithLabel(CacheProvider.UA()),builder.ToString(),Array.Empty<object>());
}
}
private int ResolveAction(ILogger logger,SqlTable table,ReplicationState state,int action,CastContext options){
// In history mode the result is always action 3 when F is set and action 1 otherwise.
if(options.e){
if(options.F){
return 3;
}
action=1;
return action;
}
if((action==1)||(action==2)){
// A table created or truncated in this run holds no earlier rows, so updates are replaced with
// inserts unless aoy is set.
if(state.TableCreated||state.Truncated){
if(!options.aoy){
return 3;
}
}
bool hasKey=false;
foreach(ColumnInfo column in state.Columns){
if(column.GetIsKey()){
hasKey=true;
break;
}
}
// Without a key column, rows cannot be matched, so the action falls back to insert-only. The
// exception is when the provider flag apq is set, apg is 1 and key columns are supplied in api.
if(!hasKey){
if(!(CacheProvider.d.apq&&(options.apg==1)&&(options.api!=null)&&(options.api.Length!=0))){
if(logger!=null){
logger.Log(DataAccessBase.amf,LogCategory.SqlTransaction.WithLabel(CacheProvider.UA()),"Optimize the action to Insert Only since there's no primary key found in the table '{0}'",new object[]{table.GetFullName('[',']')});
}
return 3;
}
}
// When U is set, insert and update are turned into merge (action 6).
if(options.U){
return 6;
}
}
return action;
}
private ColumnDiff DiffColumns(ColumnInfo[] sourceColumns,ColumnInfo[] destinationColumns,CastContext options){
ItemList<ColumnInfo> added=new ItemList<ColumnInfo>();
ItemList<ColumnMatch> changed=new ItemList<ColumnMatch>();
ColumnInfoCollection remaining=new ColumnInfoCollection(destinationColumns);
foreach(ColumnInfo source in sourceColumns){
// The alias is tried before the name, so a column whose alias matches is treated as the same
// column even when its name differs.
int index=CacheHelper.M(destinationColumns,source.GetColumnAlias(),options.d);
if(index==-1){
index=CacheHelper.M(destinationColumns,source.GetColumnName(),options.d);
}
if(index>-1){
ColumnInfo destination=destinationColumns[index];
ColumnMatch match=CompareColumn(source,destination,options);
// Each matched destination column is taken out of the remaining set, so whatever is left
// afterwards is the set of removed columns.
remaining.q(destination);
// Only matches with at least one mismatch flag are kept as changed columns.
if(match.d>0){
changed.Add(match);
}
}else{
added.Add(source);
}
}
ColumnDiff diff=new ColumnDiff();
diff.AddedColumns=added.S();
diff.ChangedColumns=changed.S();
diff.RemovedColumns=remaining.GetColumnArray();
return diff;
}
/// <summary>
/// Under Y(2) the action picks the writer: 1 insert, 2 update, 3 insert-only, 4 delete, 5 duplicate
/// update, 6 merge. Under Y(4), history mode uses the insert writer.
/// </summary>
private RowWriter CreateWriter(CastContext options,int action){
if(options.Y(2)){
switch(action){
case 1:
return new RowInsertWriter(CacheProvider,Logger,BatchSize);
case 6:
return new RowMergeWriter(CacheProvider,Logger,BatchSize);
case 2:
return new RowUpdateWriter(CacheProvider,Logger,BatchSize);
case 3:
return new RowInsertOnlyWriter(CacheProvider,Logger,BatchSize);
case 4:
return new RowDeleteWriter(CacheProvider,Logger,BatchSize);
case 5:
return new RowDuplicateUpdater(CacheProvider,Logger,BatchSize);
default:
throw new Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
}
}else if(options.Y(4)){
if(options.e){
return new RowInsertWriter(CacheProvider,Logger,BatchSize);
}else{
return new RowTransferWriter(CacheProvider,Logger,BatchSize);
}
}else{
throw new Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
}
}
private ColumnInfo[] BuildSchema(SqlTable table,ColumnInfo[] sourceColumns,ColumnInfo[] existing,CastContext options){
if((existing==null)||(existing.Length==0)){
// With no existing columns, or when Y(1) and x(1) are both set, the schema comes from the source
// columns.
return CacheHelper.S(sourceColumns,this.CacheProvider);
}
if(options.Y(1)&&options.x(1)){
return CacheHelper.S(sourceColumns,this.CacheProvider);
}
ColumnDiff diff=DiffColumns(sourceColumns,existing,options);
ColumnInfoCollection schema=new ColumnInfoCollection(existing);
foreach(ColumnInfo added in diff.AddedColumns){
if(!options.x(2)){
throw ErrorFactory.Y("","Unable to cache data. The table schema has been modified.",Array.Empty<object>());
}
schema.u(added);
}
foreach(ColumnMatch match in diff.ChangedColumns){
if(match.H(4)){
if(!options.x(8)){
continue;
}
EvdeFen.Sql.ColumnInfo renamed=match.y;
int renamedIndex=schema.k(renamed);
if(renamedIndex>-1){
schema.t(renamedIndex,ColumnInfo.CreateFrom(renamed,renamed.GetOrdinal(),renamed.GetCatalogName(),renamed.GetSchemaName(),renamed.GetTableName(),renamed.GetTableAlias(),renamed.GetColumnName(),renamed.GetColumnAlias(),renamed.GetDataType(),renamed.GetBinaryDataType(),renamed.GetColumnSize(),renamed.GetPrecision(),renamed.GetScale(),renamed.GetIsDbGenerated(),renamed.GetIsOwnedByDB(),renamed.GetIsHidden(),renamed.GetIsNullable(),renamed.GetIsReadonly(),renamed.GetIsKey(),renamed.GetIsAutoIncrement(),renamed.GetDescription(),renamed.GetReference()));
}
}
// The size used for a retyped or resized entry is scaled by the factor only for text types 16 and
// 23.
int size;
if((match.ajg.GetDataType()==16)||(match.ajg.GetDataType()==23)){
size=match.ajg.GetColumnSize()*options.G;
}else{
size=match.ajg.GetColumnSize();
}
if(match.H(2)){
if(options.x(32)){
EvdeFen.Sql.ColumnInfo retyped=match.y;
int retypedIndex=schema.k(retyped);
if(retypedIndex>-1){
schema.t(retypedIndex,ColumnInfo.CreateFrom(retyped,retyped.GetOrdinal(),retyped.GetCatalogName(),retyped.GetSchemaName(),retyped.GetTableName(),retyped.GetTableAlias(),retyped.GetColumnName(),retyped.GetColumnAlias(),match.ajg.GetDataType(),match.ajg.GetBinaryDataType(),size,match.ajg.GetPrecision(),match.ajg.GetScale(),retyped.GetIsDbGenerated(),retyped.GetIsOwnedByDB(),retyped.GetIsHidden(),retyped.GetIsNullable(),retyped.GetIsReadonly(),retyped.GetIsKey(),retyped.GetIsAutoIncrement(),retyped.GetDescription(),retyped.GetReference()));
}
}
}else if(match.H(1)){
if(options.x(16)){
EvdeFen.Sql.ColumnInfo resized=match.y;
int resizedIndex=schema.k(resized);
if(resizedIndex>-1){
schema.t(resizedIndex,ColumnInfo.CreateFrom(resized,resized.GetOrdinal(),resized.GetCatalogName(),resized.GetSchemaName(),resized.GetTableName(),resized.GetTableAlias(),resized.GetColumnName(),resized.GetColumnAlias(),resized.GetDataType(),resized.GetBinaryDataType(),size,resized.GetPrecision(),resized.GetScale(),resized.GetIsDbGenerated(),resized.GetIsOwnedByDB(),resized.GetIsHidden(),resized.GetIsNullable(),resized.GetIsReadonly(),resized.GetIsKey(),resized.GetIsAutoIncrement(),resized.GetDescription(),resized.GetReference()));
}
}
}
}
foreach(EvdeFen.Sql.ColumnInfo removed in diff.RemovedColumns){
if(options.x(4)){
schema.q(removed);
}
}
// When the provider allows it, the real table is altered here, but the schema returned is the one
// computed above from existing.
if(this.CacheProvider.k(2)){
AlterSchema(table,sourceColumns,existing,options);
}
return schema.GetColumnArray();
}
private bool IsOrderedAfter(int sourceType,int destinationType,ItemList<int> order){
int destinationIndex=order.IndexOf(destinationType);
int sourceIndex=order.IndexOf(sourceType);
// The order lists run from narrow to wide, so a source type later in the list than the destination
// type is wider and needs a change. For example, in the numeric order (2, 10, 11, 12, 7) a source
// of 7 is at index 4 and a destination of 2 is at index 0, so 4 > 0 and the result is true.
// Callers check Contains first, so IndexOf never returns -1 here.
if(sourceIndex>destinationIndex){
return true;
}
return false;
}
private bool HasHistoryColumns(ColumnInfo[] columns){
for(int i=0;i<columns.Length;i++){
string name=columns[i].GetColumnName();
if(StringUtil2.kC(name,"_cdatasync_start")||StringUtil2.kC(name,"_cdatasync_end")||StringUtil2.kC(name,"_cdatasync_active")){
return true;
}
}
return false;
}
private ColumnInfo[] PrepareColumns(ColumnInfo[] columns,string[] keyColumns,ILogger logger){
if(columns==null){
// A null input is returned as null.
return columns;
}
ItemList<ColumnInfo> result=new ItemList<ColumnInfo>();
for(int i=0;i<columns.Length;i++){
EvdeFen.Sql.ColumnInfo column=columns[i];
// Key columns, and those named in keyColumns, are kept unchanged even if they are read-only. Other
// read-only columns are dropped.
if(column.GetIsKey()||StringUtil2.ki(keyColumns,column.GetColumnName())){
result.Add(column);
}else if(column.GetIsReadonly()){
if(logger!=null){
logger.Log(DataAccessBase.amf,LogCategory.Unspecified,"Discard the readOnly column: "+column.GetColumnName(),Array.Empty<object>());
}
}else if(!column.GetIsNullable()){
// Non-key columns that are not nullable are copied as nullable, so rows that lack a value can
// still be written.
result.Add(ColumnInfo.CreateFrom(column,column.GetOrdinal(),column.GetCatalogName(),column.GetSchemaName(),column.GetTableName(),column.GetTableAlias(),column.GetColumnName(),column.GetColumnAlias(),column.GetDataType(),column.GetBinaryDataType(),column.GetColumnSize(),column.GetPrecision(),column.GetScale(),column.GetIsDbGenerated(),column.GetIsOwnedByDB(),column.GetIsHidden(),true,column.GetIsReadonly(),column.GetIsKey(),column.GetIsAutoIncrement(),column.GetDescription(),column.GetReference()));
}else{
result.Add(column);
}
}
return result.l(typeof(EvdeFen.Sql.ColumnInfo));
}
/// <summary>
/// The diff holds the source columns missing from the destination, the destination columns no
/// source matched, and the matched pairs that have mismatch flags.
/// </summary>
internal sealed class ColumnDiff{
public ColumnInfo[] AddedColumns;
public ColumnInfo[] RemovedColumns;
public ColumnMatch[] ChangedColumns;
}
/// <summary>
/// The state holds the prepared columns, the column map and any backup between calls. It is lazily
/// created in Replicate.
/// </summary>
internal sealed class ReplicationState{
public TableBackupBase Backup;
public ColumnInfo[] Columns;
public int[] ColumnMap;
public bool TableExisted;
public bool TableCreated;
public bool Truncated;
public ReplicationState(){
Backup=null;
Columns=null;
ColumnMap=null;
TableExisted=false;
TableCreated=false;
Truncated=false;
}
}
}
}
