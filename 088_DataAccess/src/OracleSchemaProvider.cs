/*
 * Adapts the RealDbDataAccess base to Oracle. Metadata is read from ADO.NET GetSchema collections
 * and from ALL_* data dictionary queries, and every name is cut to maxTableNameLength and
 * optionally passed through StringUtil.ax. Bulk writes are built as MERGE, UPDATE and INSERT text.
 * A write to a real table is bracketed by ReleaseTableAccess, which records the table's indexes
 * and key constraints in disabledIndexes and disables them, and by PrepareTableAccess, which
 * rebuilds and re-enables them. Temp tables made by CreateTempTableFrom are listed in tempTables
 * and skip that bracketing, and OpenConnection sets the name limit that all trimming reads.
 */
using System.Data.Common;
using System.Reflection;
using System.Text.RegularExpressions;
using EvdeFen.Sql;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System;
using StatementType=EvdeFen.Sql.StatementType;
namespace
DataAccess
{
class OracleSchemaProvider:RealDbDataAccess{
/// <summary>
/// Name of the first primary-key column GetIdentityColumn found for the table GetColumns is
/// reading. CreateColumnInfo compares each column name against it, so it only holds a meaningful
/// value during a GetColumns call.
/// </summary>
private string identityColumn;
private  string driverName;
/// <summary>
/// Names of the tables created by CreateTempTableFrom, null until the first one is made.
/// Release/PrepareTableAccess skip the listed tables, and TruncateTempTable only acts on them.
/// </summary>
private ItemList2<string> tempTables;
/// <summary>
/// Set once any CreateTempTableFrom call succeeds and not reset anywhere in this class. The
/// temp-table skip in Release/PrepareTableAccess needs both this flag and a name match in
/// tempTables.
/// </summary>
private bool tempTableCreated;
/// <summary>
/// Restore list shared by ReleaseTableAccess and PrepareTableAccess. Each entry holds the table
/// name (first), index name (second), constraint name (third) and constraint type (fourth). Type
/// "P" entries are primary keys to re-enable, and all others are indexes to rebuild. Entries for
/// several tables can sit here together and are matched by table name.
/// </summary>
private ItemList<TextSlots>disabledIndexes=new ItemList<TextSlots>();
/// <summary>
/// The driverName is kept for CreateDialect, which picks the driver assembly from it.
/// </summary>
public OracleSchemaProvider(IDataConnection connection,string driverName):base(connection){
this.driverName=driverName;
}
public override ProviderCapabilities GetCache(){
capabilities=base.GetCache();
capabilities.f=new string[]{
"host","service_name"
};
capabilities.I=true;
capabilities.asq=true;
return capabilities;
}
public override string GetServerName()
{
    return "OracleDataAccess";
}
public
override CatalogInfo[]GetCatalogs(){
// Reports one fixed catalog, EvdeFen. GetSchemas accepts the same name, and GetCatalogName2
// returns it.
this.EnsureConnected();
n("Invoking getCatalogs()",api);
n("Single Catalog:EvdeFen",api);
return new CatalogInfo[]{
new CatalogInfo("EvdeFen",null)
};
}
public override SchemaInfo[]GetSchemas(string catalog){
this.EnsureConnected();
// The catalog goes through StringUtil.ax only when the rebuild options report upper-case
// identifiers. The same conditional step is applied to the name arguments of the other metadata
// methods.
catalog=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(catalog):catalog;
n(StringUtil.YR("Invoking getSchemas({0})",new string[]{
catalog
}),api);
// Only the single catalog "EvdeFen" exists. Any other non-null name yields no schemas.
if(catalog!=null&&!StringUtil.Iq(catalog,"EvdeFen")){
return new SchemaInfo[0];
}
// Each row of the provider's Users collection becomes one schema named from its Name column. A
// non-string Name gives a null schema name because of the as cast.
DataTable users=this.dbConnection.GetSchema("Users");
SchemaInfo[]schemas=new SchemaInfo[users.Rows.Count];
for(int index=0;index<users.Rows.Count;index++){
DataRow row=users.Rows[index];
schemas[index]=new SchemaInfo("EvdeFen",row["Name"] as string,null);
}
return
schemas;
}
public
override IndexInfo[]GetIndexes(string catalog,string schema,string table){
// Normalizes the names the same way as the other metadata calls, with the table also cut to
// maxTableNameLength, then defers to the base lookup.
catalog=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(catalog):catalog;
schema=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(schema):schema;
table=TruncateName(table,maxTableNameLength);
table=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(table):table;
return base.GetIndexes(catalog,schema,table);
}
public
override ColumnInfo[]GetColumns(string catalog,string schema,string table,string column){
this.EnsureConnected();
catalog=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(catalog):catalog;
schema=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(schema):schema;
table=TruncateName(table,maxTableNameLength);
table=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(table):table;
// identityColumn is refreshed for the processed table name before the column rows are read, so
// CreateColumnInfo sees the value for this table and not for an earlier one.
identityColumn=GetIdentityColumn(table);
// If the name is still longer than maxTableNameLength, it is passed to StringUtil's slicer from
// position 0 to that length. A limit of 0 or less skips this step.
if(maxTableNameLength>0&&table!=null&&table.Length>maxTableNameLength){
table=StringSlicer.T(table,0,maxTableNameLength);
}
n(StringUtil.YR("Invoking getColumns({0}, {1}, {2})",new string[]{
catalog,schema,table
}),columnLogLevel);
// Primary key names are gathered first and handed to ReadColumns together with the Columns
// collection rows, which are filtered by schema and table.
ItemList2<string>primaryKeys=GetPrimaryKeyNames(catalog,schema,table);
TableReader reader=new TableReader(this.dbConnection.GetSchema("Columns",new string[]{
schema,table
}));
ColumnInfo[]columns=ReadColumns(reader,primaryKeys,catalog,schema,table);
// An empty result means the Columns collection has nothing under this name. The name is then tried
// as a synonym, and its target's columns are returned under the synonym's schema and name.
if(columns==null||columns.Length==0){
return GetSynonymColumns(catalog,schema,table);
}
return columns;
}
public
override PrimaryKeyInfo[]GetPrimaryKeys(string catalog,string schema,string table){
catalog=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(catalog):catalog;
schema=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(schema):schema;
table=TruncateName(table,maxTableNameLength);
table=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(table):table;
// Takes type 'P' constraints for the table from the dictionary, joined to their columns. The owner
// is matched with LIKE, so a null schema is bound as '%' and matches every owner, and the '/'
// escape lets a literal % or _ be written as /% or /_. Rows are ordered by column name, not by key
// position.
string
sql="SELECT NULL AS table_cat,\n       c.owner AS table_schem,\n       c.table_name,\n       c.column_name,\n       c.position AS key_seq,\n       c.constraint_name AS pk_name\nFROM all_cons_columns c, all_constraints k\nWHERE k.constraint_type = 'P'\n  AND k.table_name = :1\n  AND k.owner like :2 escape '/'\n  AND k.constraint_name = c.constraint_name \n  AND k.table_name = c.table_name \n  AND k.owner = c.owner \nORDER BY column_name\n";
QueryParameterCollection parameters=new EvdeFen.Sql.QueryParameterCollection();
parameters.Add(new QueryParameter("1",table));
parameters.Add(new QueryParameter("2",schema==null?"%":schema));
TableReader reader=ExecuteSimpleQuery(sql,parameters);
return ReadPrimaryKeys(reader,catalog,schema);
}
public
override ForeignKeyInfo[]GetForeignKeys(string catalog,string schema,string table,int direction){
catalog=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(catalog):catalog;
schema=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(schema):schema;
table=TruncateName(table,maxTableNameLength);
table=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(table):table;
string
pkSchema=null;
string pkTable=null;
string fkSchema=null;
string fkTable=null;
// Direction 2 binds the given table as the referenced (primary key) side. Any other value binds it
// as the referencing (foreign key) side, so only two of the four optional filters ever appear.
if(direction==2){
pkSchema=schema;
pkTable=table;
}else{
fkSchema=schema;
fkTable=table;
}
// The WHERE starts with 1 = 1 so that each optional filter can be appended with a leading AND.
// Foreign key columns pair with primary key columns by position. decode turns delete_rule CASCADE
// into 0, SET NULL into 2 and anything else into 1, and deferrability DEFERRABLE into 5, NOT
// DEFERRABLE into 7 and DEFERRED into 6. Rows are ordered by the side that was not filtered.
string sql="SELECT NULL AS pktable_cat,       p.owner as pktable_schem,       p.table_name as pktable_name,       pc.column_name as pkcolumn_name,       NULL as fktable_cat,       f.owner as fktable_schem,       f.table_name as fktable_name,       fc.column_name as fkcolumn_name,       fc.position as key_seq,       NULL as update_rule,       decode (f.delete_rule, 'CASCADE', 0, 'SET NULL', 2, 1) as delete_rule,       f.constraint_name as fk_name,       p.constraint_name as pk_name,       decode(f.deferrable,       'DEFERRABLE',5      ,'NOT DEFERRABLE',7      , 'DEFERRED', 6      ) deferrability       FROM all_cons_columns pc, all_constraints p,      all_cons_columns fc, all_constraints f WHERE 1 = 1"+(pkTable!=null?"  AND p.table_name = :1":"")+(fkTable!=null?"  AND f.table_name = :2":"")+(pkSchema!=null?"  AND p.owner = :3":"")+(fkSchema!=null?"  AND f.owner = :4":"")+"  AND f.constraint_type = 'R'  AND p.owner = f.r_owner  AND p.constraint_name = f.r_constraint_name  AND p.constraint_type = 'P'  AND pc.owner = p.owner  AND pc.constraint_name = p.constraint_name  AND pc.table_name = p.table_name  AND fc.owner = f.owner  AND fc.constraint_name = f.constraint_name  AND fc.table_name = f.table_name  AND fc.position = pc.position"+(fkTable==null?" ORDER BY fktable_schem, fktable_name, key_seq":" ORDER BY pktable_schem, pktable_name, key_seq");
QueryParameterCollection parameters=new EvdeFen.Sql.QueryParameterCollection();
// A parameter is added only for a filter that was placed in the SQL, so every bound name has a
// matching :1 to :4 placeholder in the text.
if(pkTable!=null){
parameters.Add(new QueryParameter("1",pkTable));
}
if(fkTable!=null){
parameters.Add(new QueryParameter("2",fkTable));
}
if(pkSchema!=null){
parameters.Add(new QueryParameter("3",pkSchema));
}
if(fkSchema!=null){
parameters.Add(new QueryParameter("4",fkSchema));
}
TableReader reader=ExecuteSimpleQuery(sql,parameters);
return ReadForeignKeys(reader,catalog,schema);
}
public
override SpInfo[]GetProcedures(string catalog,string schema,string procedure){
this.EnsureConnected();
catalog=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(catalog):catalog;
schema=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(schema):schema;
n(StringUtil.YR("Invoking getProcedures({0}, {1})",new string[]{
catalog,schema
}),api);
// Reads the Procedures collection filtered by schema and procedure name. The procedure filter is
// passed as given, without the StringUtil.ax step.
DataTable procedures=this.dbConnection.GetSchema("Procedures",new string[]{
schema,procedure
});
SpInfo[]result=new SpInfo[procedures.Rows.Count];
for(int index=0;index<procedures.Rows.Count;index++){
DataRow row=procedures.Rows[index];
// OWNER and OBJECT_NAME are cast directly, so a DBNull in either throws. The catalog is fixed to
// EvdeFen.
result[index]=new SpInfo("EvdeFen",(string)row["OWNER"],(string)row["OBJECT_NAME"],(string)null,(string)null,(IList<string>)null);
n(StringUtil.YR("SpInfo Catalog:{0}, Schema:{1}, Name:{2}",new string[]{
result[index].GetCatalogName(),result[index].GetSchemaName(),result[index].GetProcedureName()
}),api);
}
n("Success getProcedures. Count:"+result.Length,api);
return result;
}
public
override SpParameterInfo[]GetProcedureParameters(string catalog,string schema,string procedure){
this.EnsureConnected();
catalog=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(catalog):catalog;
schema=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(schema):schema;
procedure=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(procedure):procedure;
n(StringUtil.YR("Invoking getProcedureParameters({0}, {1}, {2})",new string[]{
catalog,schema,procedure
}),api);
DataTable parameters=this.dbConnection.GetSchema("ProcedureParameters",new string[]{
schema,procedure
});
SpParameterInfo[]result=new SpParameterInfo[parameters.Rows.Count];
for(int index=0;index<parameters.Rows.Count;index++){
DataRow row=parameters.Rows[index];
string catalogName="EvdeFen";
string owner=(string)row["OWNER"];
string objectName=(string)row["OBJECT_NAME"];
string argumentName=row["ARGUMENT_NAME"] as string;
// A null DATA_TYPE is mapped from the empty string, a null DATA_LENGTH defaults to 2000, and a
// null RADIX defaults to 0. IN_OUT and POSITION are converted without null checks.
int dataType=MapTypeNameToCode((row["DATA_TYPE"] as string)??"");
int length=row["DATA_LENGTH"]==(object)DBNull.Value?2000:System.Convert.ToInt32(row["DATA_LENGTH"]);
int parameterDirection=ParseParameterDirection((string)row["IN_OUT"]);
int radix=row["RADIX"]==(object)DBNull.Value?0:System.Convert.ToInt32(row["RADIX"]);
// The bracketed template receives catalog, owner, object name and argument name in that order. For
// owner HR, procedure ADD_JOB and argument P_ID, those values are EvdeFen, HR, ADD_JOB and P_ID.
result[index]=new SpParameterInfo(System.Convert.ToInt32(row["POSITION"]),StringUtil.YR("[{0}].[{1}].[{2}].[@{3}]",new string[]{
catalogName,owner,objectName,argumentName
}),catalogName,owner,objectName,argumentName,parameterDirection,dataType,length,ColumnSizing.q(dataType,length),radix,false,false,GetTypeNameForCode(dataType),null,null);
n(StringUtil.YR("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}",new string[]{
result[index].GetProcedureName(),result[index].GetParameterName(),result[index].GetDataTypeName(),result[index].GetDataType()+""
}),api);
}
n("Success getProcedureParameters. Count:"+result.Length,api);
return result;
}
public
override IResultSet ExecuteQuery(IDataStatement statement,QueryParameterCollection parameters,int option){
// Before a DROP TABLE runs, its target is truncated if it is one of this provider's temp tables.
// Every statement then goes to the base unchanged.
if(statement.GetQuery().GetQuery().GetStatementType()==StatementType.DROP){
SqlDropStatement drop=statement.GetQuery().GetQuery().GetDrop();
if(drop!=null&&StringUtil.Ip("TABLE",drop.DropTargetType())){
SqlTable table=drop.GetTable();
TruncateTempTable(table);
}
}
return base.ExecuteQuery(statement,parameters,option);
}
internal
override ItemList2<string>GetPrimaryKeyNames(string catalog,string schema,string table){
n(StringUtil.YR("Invoking GetPrimaryKeysInternal({0}, {1}, {2})",new string[]{
catalog,schema,table
}),api);
ItemList2<string> keys=new ItemList2<string>();
if(StringUtil.IsNullOrEmpty(table)){
return keys;
}
this.EnsureConnected();
TableReader primaryKeys=new TableReader(this.dbConnection.GetSchema("PrimaryKeys",new string[]{
schema,table
}));
// Each filter is written as (COL = :X1 or :X2 is null), so a null schema, table or constraint
// disables that filter. Each value is bound twice, under two names, because each placeholder name
// appears only once in the text.
QueryParameterCollection parameters=new QueryParameterCollection();
parameters.Add(new QueryParameter("OWNER1",schema));
parameters.Add(new QueryParameter("OWNER2",schema));
parameters.Add(new QueryParameter("TABLE_NAME1",table));
parameters.Add(new QueryParameter("TABLE_NAME2",table));
parameters.Add(new QueryParameter("CONSTRAINT_NAME1",null));
parameters.Add(new QueryParameter("CONSTRAINT_NAME2",null));
while(primaryKeys.Advance()){
string constraintName=primaryKeys.GetString("CONSTRAINT_NAME");
if(!StringUtil.IsNullOrEmpty(constraintName)){
// Indexes 4 and 5 are the two constraint parameters, so this positional access depends on the
// order of the Add calls above.
parameters[4].SetValue(constraintName);
parameters[5].SetValue(constraintName);
return this.ReadPrimaryKeyNames(this.ExecuteSimpleQuery("select * from ALL_CONS_COLUMNS where (OWNER=:OWNER1 or :OWNER2 is null) and (TABLE_NAME=:TABLE_NAME1 or :TABLE_NAME2 is null) and (CONSTRAINT_NAME=:CONSTRAINT_NAME1 or :CONSTRAINT_NAME2 is null)",parameters),catalog,schema,table);
}
}
return
new ItemList2<string>();
}
public override ColumnDataResult MapRow(IResultSet resultSet,SqlTable table,ConnectionSettings settings){
// The object from settings.Y() is the one changed and passed to the base. When b(1) and C(32) both
// hold on it, bit 32 of N is cleared (-33 has every bit set except 32), and the log records that
// column data type alteration is disabled.
ConnectionSettings copy=settings.Y();
if(copy.b(1)&&copy.C(32)){
copy.N&=-33;
i(columnLogLevel,(ILogModule)LogEntry2.SqlCache.WithChannel(GetUserName()),"The column data type alteration is disabled.",Array.Empty<object>());
}
return
base.MapRow(resultSet,table,copy);
}
public
override void MergeTables(SqlTable source,SqlTable target,ConnectionSettings settings){
// Throws a ProviderError naming ProviderName() unless IsServerCompatible holds.
if(!IsServerCompatible()){
throw new ProviderError(LocalizedMessages.Format("The merge operation is not supported in {0} data base.",new object[]{
ProviderName()
}));
}
// The target's columns give both the column list and the keys: a column counts as a key when
// TableHelper.IsMatchColumn accepts it for these settings, and keyIndexes holds its position. For
// columns ID, NAME, QTY where only ID matches, keyIndexes is [0].
ColumnInfo[]columns=GetColumns(target.GetCatalog(),target.GetSchema(),target.GetName(),null);
ItemList2<string> columnNames=new ItemList2<string>();
ItemList2<int> keyList=new ItemList2<int>();
for(int index=0,
count=columns.Length;index<count;index++){
ColumnInfo column=columns[index];
columnNames.Add(column.GetColumnName());
if(TableHelper.IsMatchColumn(column,settings)){
keyList.Add(index);
}
}
int[] keyIndexes=new int[keyList.tG()];
for(int position=0;position<keyIndexes.Length;position++){
keyIndexes[position]=keyList.yG(position);
}
string targetName=GetQuotedTableName(ShortenTableNameStatic(target,maxTableNameLength));
string sourceName=GetQuotedTableName(ShortenTableNameStatic(source,maxTableNameLength));
string sql=BuildMergeStatement(targetName,sourceName,columnNames,keyIndexes);
// The target's indexes and primary key are disabled before the MERGE and restored in finally, even
// if the MERGE throws. The source is truncated only when the MERGE returns normally.
ReleaseTableAccess(target);
try{
o(new SQLQuery(new SqlParser(sql,null,StatementType.UNKNOWN),1),null,0);
}finally{
PrepareTableAccess(target);
}
TruncateTempTable(source);
}
/// <summary>
/// Builds the same MERGE shape as BuildMergeStatement, but from caller-given columns. A column is a
/// key when TableHelper.FindColumnIndex finds its name among keyColumns.
/// </summary>
public
override void MergeTablesByColumns(SqlTable source,SqlTable target,ColumnInfo[]columns,ColumnInfo[]keyColumns){
string sourceName=GetQuotedTableName(ShortenTableNameStatic(source,maxTableNameLength));
string targetName=GetQuotedTableName(ShortenTableNameStatic(target,maxTableNameLength));
TextBuffer onClause=new TextBuffer();
TextBuffer setClause=new TextBuffer();
TextBuffer insertColumns=new TextBuffer();
TextBuffer insertValues=new TextBuffer();
foreach(ColumnInfo column in columns){
string columnName=column.GetColumnName();
if(insertColumns.GetLength()>0){
insertColumns.Append(",");
}
insertColumns.Append(QuoteIdentifier(columnName));
if(!(TableHelper.FindColumnIndex(keyColumns,columnName,true)==-1)){
if(onClause.GetLength()>0){
onClause.Append(" AND ");
}
onClause.Append("A.").Append(QuoteIdentifier(columnName)).Append("=B.").Append(QuoteIdentifier(columnName));
}else{
if(setClause.GetLength()>0){
setClause.Append(",");
}
setClause.Append("A.").Append(QuoteIdentifier(columnName)).Append("=B.").Append(QuoteIdentifier(columnName));
}
if(insertValues.GetLength()>0){
insertValues.Append(",");
}
insertValues.Append("B.").Append(QuoteIdentifier(columnName));
}
string sql="MERGE /*+ APPEND */ INTO "+targetName+" A USING "+sourceName+" B ON ("+onClause.ToString()+")"+(setClause.GetLength()>0?" WHEN MATCHED THEN UPDATE SET "+setClause.ToString():"")+" WHEN NOT MATCHED THEN INSERT ("+insertColumns.ToString()+") VALUES ("+insertValues.ToString()+")";
ReleaseTableAccess(target);
try{
o(new SQLQuery(new SqlParser(sql,null,StatementType.UNKNOWN),1),null,0);
}finally{
PrepareTableAccess(target);
}
TruncateTempTable(source);
}
public
override void MergeTableRows(SqlTable source,SqlTable target,ConnectionSettings settings){
// Both tables are rebuilt with NormalizeIdentifier applied to catalog, schema and name before any
// SQL is built. When L and ase both hold, BuildSyncInsert runs an update pass and then an insert
// pass. Otherwise, if b(4) holds, only the BuildSyncUpdate update pass runs. In the remaining case
// that update pass is followed by INSERT ... SELECT *.
SqlTable normalizedTarget=new SqlTable(NormalizeIdentifier(target.GetCatalog()),NormalizeIdentifier(target.GetSchema()),NormalizeIdentifier(target.GetName()));
SqlTable normalizedSource=new SqlTable(NormalizeIdentifier(source.GetCatalog()),NormalizeIdentifier(source.GetSchema()),NormalizeIdentifier(source.GetName()));
string[]keys=settings.asi;
string targetName=GetQuotedTableName(ShortenTableNameStatic(normalizedTarget,maxTableNameLength));
string sourceName=GetQuotedTableName(ShortenTableNameStatic(normalizedSource,maxTableNameLength));
string sql="";
// Order matters: the update pass sets _cdatasync_active to 0 on active target rows whose keys
// appear in the source. Inserting first would let that update close the rows just inserted as
// well.
if(settings.L&&settings.ase){
sql=this.BuildSyncInsert(normalizedTarget,normalizedSource,keys,false);
o(new SQLQuery(new SqlParser(sql,null,StatementType.UNKNOWN),1),null,0);
sql=this.BuildSyncInsert(normalizedTarget,normalizedSource,keys,true);
o(new SQLQuery(new SqlParser(sql,null,StatementType.UNKNOWN),1),null,0);
return;
}
if(settings.b(4)){
sql=BuildSyncUpdate(targetName,sourceName,keys,false);
o(new SQLQuery(new SqlParser(sql,null,StatementType.UNKNOWN),1),null,0);
return;
}
sql=BuildSyncUpdate(targetName,sourceName,keys,false);
o(new SQLQuery(new SqlParser(sql,null,StatementType.UNKNOWN),1),null,0);
sql=BuildSyncUpdate(targetName,sourceName,keys,true);
o(new SQLQuery(new SqlParser(sql,null,StatementType.UNKNOWN),1),null,0);
}
protected
internal string BuildSyncUpdate(string target,string source,string[]keys,bool insert){
if(insert){
return"INSERT INTO "+target+" SELECT * FROM "+source;
}
TextBuffer sql=new TextBuffer();
sql.Append("UPDATE ").Append(target).Append(" SET ").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 0, ").Append(QuoteIdentifier("_cdatasync_end")).Append(" = ( SELECT ").Append(QuoteIdentifier("_cdatasync_start")).Append(" FROM ").Append(source).Append(" WHERE ");
// Key names are appended as given, without QuoteIdentifier, and joined with AND. For keys ID and
// REGION the subquery condition reads source.ID = target.ID AND source.REGION = target.REGION.
for(int index=0;index<keys.Length;index++){
if(index!=0){
sql.Append(" AND ");
}
sql.Append(source).Append(".").Append(keys[index]).Append(" = ").Append(target).Append(".").Append(keys[index]);
}
sql.Append(") WHERE ").Append(target).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1 AND ");
// The outer WHERE limits the update to active target rows whose key values all appear in the
// source, and each key is checked by its own correlated subquery.
for(int keyIndex=0;keyIndex<keys.Length;keyIndex++){
if(keyIndex!=0){
sql.Append(" AND ");
}
sql.Append(target).Append(".").Append(keys[keyIndex]).Append(" = ( SELECT ").Append(keys[keyIndex]).Append(" FROM ").Append(source).Append(" WHERE ").Append(source).Append(".").Append(keys[keyIndex]).Append(" = ").Append(target).Append(".").Append(keys[keyIndex]).Append(")");
}
return
sql.ToString();
}
protected
internal string BuildSyncInsert(SqlTable target,SqlTable source,string[]keys,bool insert){
// The column list comes from the target's metadata, so the insert copies only the target's columns
// out of the source, by name.
ColumnInfo[]columns=GetColumns(target.GetCatalog(),target.GetSchema(),target.GetName(),null);
string targetName=GetQuotedTableName(ShortenTableNameStatic(target,maxTableNameLength));
string sourceName=GetQuotedTableName(ShortenTableNameStatic(source,maxTableNameLength));
TextBuffer sql=new TextBuffer();
// Insert pass: for each key, the GROUP BY subquery "B" finds the largest _cdatasync_start in the
// source. Only source rows carrying that value with _cdatasync_active = 1 are copied. For source
// rows with ID 7 and starts 10 and 20, only the start-20 row is inserted, and only if it is
// active.
if(insert){
sql.Append("INSERT INTO ").Append(targetName).Append(" (");
for(int columnIndex=0;columnIndex<columns.Length;columnIndex++){
sql.Append(QuoteIdentifier(columns[columnIndex].GetColumnName()));
if(columnIndex!=columns.Length-1){
sql.Append(", ");
}else{
sql.Append(")");
}
}
sql.Append(" SELECT ");
for(int selectIndex=0;selectIndex<columns.Length;selectIndex++){
sql.Append("\"A\".");
sql.Append(QuoteIdentifier(columns[selectIndex].GetColumnName()));
if(selectIndex!=columns.Length-1){
sql.Append(", ");
}
}
sql.Append(" FROM ").Append(sourceName).Append(" \"A\" ");
sql.Append("INNER JOIN (SELECT ");
for(int keyIndex=0;keyIndex<keys.Length;keyIndex++){
if(keyIndex!=0){
sql.Append(", ");
}
sql.Append(QuoteIdentifier(keys[keyIndex]));
}
sql.Append(", max(").Append(QuoteIdentifier("_cdatasync_start")).Append(") AS \"T\" FROM ").Append(sourceName).Append(" GROUP BY ");
for(int groupIndex=0;groupIndex<keys.Length;groupIndex++){
if(groupIndex!=0){
sql.Append(", ");
}
sql.Append(QuoteIdentifier(keys[groupIndex]));
}
sql.Append(") \"B\" ");
sql.Append("ON ");
for(int joinIndex=0;joinIndex<keys.Length;joinIndex++){
if(joinIndex!=0){
sql.Append(" AND ");
}
sql.Append("\"A\".").Append(QuoteIdentifier(keys[joinIndex])).Append(" = \"B\".").Append(QuoteIdentifier(keys[joinIndex]));
}
sql.Append(" WHERE \"A\".").Append(QuoteIdentifier("_cdatasync_start")).Append(" = \"B\".\"T\" AND \"A\".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1");
return sql.ToString();
}
// Update pass: active target rows whose keys all appear in the source get _cdatasync_active = 0
// and _cdatasync_end set to the source's max _cdatasync_start for that key. Here the names are
// quoted, and the key test uses SELECT DISTINCT.
sql.Append("UPDATE ").Append(targetName).Append(" SET ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 0, ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_end")).Append(" = ( SELECT max(").Append(QuoteIdentifier("_cdatasync_start")).Append(") FROM ").Append(sourceName).Append(" WHERE ");
for(int matchIndex=0;matchIndex<keys.Length;matchIndex++){
if(matchIndex!=0){
sql.Append(" AND ");
}
sql.Append(sourceName).Append(".").Append(QuoteIdentifier(keys[matchIndex])).Append(" = ").Append(targetName).Append(".").Append(QuoteIdentifier(keys[matchIndex]));
}
sql.Append(") WHERE ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1 AND ");
for(int filterIndex=0;filterIndex<keys.Length;filterIndex++){
if(filterIndex!=0){
sql.Append(" AND ");
}
sql.Append(targetName).Append(".").Append(QuoteIdentifier(keys[filterIndex])).Append(" = ( SELECT DISTINCT ").Append(QuoteIdentifier(keys[filterIndex])).Append(" FROM ").Append(sourceName).Append(" WHERE ").Append(sourceName).Append(".").Append(QuoteIdentifier(keys[filterIndex])).Append(" = ").Append(targetName).Append(".").Append(QuoteIdentifier(keys[filterIndex])).Append(")");
}
return
sql.ToString();
}
public
override void DropTempTable(SqlTable table,bool force){
// The force flag is not read. The drop goes through DropTableIfExists, which truncates first and
// ignores SQLCODE -942.
DropTableIfExists(table);
}
public
override string GetTemporaryKeyword(bool temporary){
// Returns an empty keyword whatever the flag is. CreateTempTableFrom supplies GLOBAL TEMPORARY on
// its own.
return"";
}
public
override string BuildDeleteStatement(SqlTable table,string flagColumn,string deletedTable,ItemList2<string>keys){
string tableName=GetQuotedTableName(table);
TextBuffer sql=new TextBuffer().Append("UPDATE (SELECT ").Append(tableName).Append(".").Append(flagColumn).Append(" FROM ").Append(tableName).Append(", ").Append(deletedTable).Append(" DR WHERE ");
for(int index=0;index<keys.tG();index++){
string key=keys.yG(index);
if(index>0){
sql.Append(" AND ");
}
sql.Append(tableName).Append(".").Append(key).Append(" = DR.").Append(key);
}
sql.Append(") SET ").Append(flagColumn).Append(" = 1");
return sql.ToString();
}
public
override SqlTable GetMergeSourceTable(SqlTable table,string source,ItemList2<string>keys){
// The temp table is named t_temp_delete_ plus GenerateTempName output, in the same catalog and
// schema. Any earlier copy is dropped, the table is filled from source through CreateTempTable,
// and a unique index over the keys is added. Duplicate key rows in source make CREATE UNIQUE INDEX
// fail.
string tempName="t_temp_delete_"+this.GenerateTempName(table.GetCatalog(),table.GetSchema(),table.GetName());
SqlTable tempTable=new SqlTable(table.GetCatalog(),table.GetSchema(),tempName);
DropTempTable(tempTable,true);
CreateTempTable(tempTable,source,null,true);
TextBuffer sql=new TextBuffer("CREATE UNIQUE INDEX temp_index ON ").Append(GetQuotedTableName(tempTable)).Append("(");
for(int index=0;index<keys.tG();index++){
string key=keys.yG(index);
if(index>0){
sql.Append(",");
}
sql.Append(key);
}
sql.Append(")");
o(new SQLQuery(new SqlParser(sql.ToString(),null,StatementType.UNKNOWN),1),null,0);
return
tempTable;
}
public
override void PrepareTableAccess(SqlTable table){
// Reverses ReleaseTableAccess for one table and skips this provider's temp tables. Indexes are
// rebuilt before primary keys are re-enabled. Each pass walks the list from the end, so removing
// entry i leaves every lower index unchanged.
SqlTable shortTable=ShortenTableNameStatic(table,maxTableNameLength);
if(this.tempTables!=null&&this.tempTables.Contains(shortTable.GetName())&&tempTableCreated){
l(api,"Ignore PostWrite when the '{0}' table is the temp table. ",new object[]{
shortTable.GetName()
});
return;
}
try{
for(int index=disabledIndexes.Y()-1;index>=0;index--){
TextSlots entry=disabledIndexes.S(index);
if(StringUtil.Iq(entry.first,shortTable.GetName())&&!StringUtil.Iq("P",entry.fourth)){
l(api,"Enable the '{0}' index.",new object[]{
entry.second
});
o(new SQLQuery(new SqlParser("ALTER INDEX "+entry.second+" REBUILD",null,StatementType.UNKNOWN),1),null,0);
disabledIndexes.a(index);
}
}
for(int keyIndex=disabledIndexes.Y()-1;keyIndex>=0;keyIndex--){
TextSlots keyEntry=disabledIndexes.S(keyIndex);
if(StringUtil.Iq(keyEntry.first,shortTable.GetName())&&StringUtil.Iq("P",keyEntry.fourth)){
l(api,"Enable the '{0}' primary key. ",new object[]{
keyEntry.third
});
o(new SQLQuery(new SqlParser("ALTER TABLE "+GetQuotedTableName(shortTable)+" ENABLE CONSTRAINT "+keyEntry.third,null,StatementType.UNKNOWN),1),null,0);
disabledIndexes.a(keyIndex);
}
}
}catch(Exception ex){
l(errorLogLevel,"Invoking postWrite is failed, ERROR: {0}",new object[]{
StringUtil.sw(ex)
});
}
}
public
override void ReleaseTableAccess(SqlTable table){
// Looks up every index on the table with its constraint and records each in disabledIndexes.
// Primary keys are then disabled with DISABLE CONSTRAINT and the other indexes are made UNUSABLE.
SqlTable shortTable=ShortenTableNameStatic(table,maxTableNameLength);
if(this.tempTables!=null&&this.tempTables.Contains(shortTable.GetName())&&tempTableCreated){
l(api,"Ignore PreWrite when the '{0}' table is the temp table. ",new object[]{
shortTable.GetName()
});
return;
}
TextBuffer sql=new TextBuffer();
QueryParameterCollection parameters=new QueryParameterCollection();
// The WHERE text is built from whichever of schema and name are non-empty, joined with AND when
// both are, and the SELECT is inserted in front of it afterwards.
if(!StringUtil.IsNullOrEmpty(shortTable.GetSchema())){
sql.Append(" i.TABLE_OWNER=:TABLE_OWNER");
parameters.Add(new QueryParameter("TABLE_OWNER",shortTable.GetSchema()));
}
if(!StringUtil.IsNullOrEmpty(shortTable.GetName())&&sql.GetLength()>0){
sql.Append(" AND ");
sql.Append(" i.TABLE_NAME=:TABLE_NAME");
parameters.Add(new QueryParameter("TABLE_NAME",shortTable.GetName()));
}else
if(!StringUtil.IsNullOrEmpty(shortTable.GetName())&&sql.GetLength()==0){
sql.Append(" i.TABLE_NAME=:TABLE_NAME");
parameters.Add(new QueryParameter("TABLE_NAME",shortTable.GetName()));
}
// ALL_INDEXES is left-joined to USER_CONSTRAINTS on index name and owner, so an index without a
// constraint still yields a row. Its CONSTRAINT_TYPE and CONSTRAINT_NAME are read with an
// empty-string fallback, which puts it in the index branch below.
sql.Insert(0,"SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE, c.CONSTRAINT_NAME FROM ALL_INDEXES i LEFT JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.INDEX_NAME AND i.TABLE_OWNER=c.OWNER WHERE ");
TableReader reader=null;
try{
try{
reader=this.ExecuteSimpleQuery(sql.ToString(),parameters);
while(reader.Advance()){
TextSlots entry=new TextSlots();
entry.first=shortTable.GetName();
entry.second=reader.GetString("INDEX_NAME","");
entry.third=reader.GetString("CONSTRAINT_NAME","");
entry.fourth=reader.GetString("CONSTRAINT_TYPE","");
disabledIndexes.Add(entry);
}
}finally{
if(reader!=null){
reader.Close();
}
}
// The loop scans all of disabledIndexes, so entries from an earlier ReleaseTableAccess on the same
// table that were never restored are disabled again too.
for(int index=0;index<disabledIndexes.Y();index++){
TextSlots item=disabledIndexes.S(index);
if(StringUtil.Iq(item.first,shortTable.GetName())){
if(StringUtil.Iq("P",item.fourth)){
l(api,"Disable the '{0}' primary key. ",new object[]{
item.third
});
o(new SQLQuery(new SqlParser("ALTER TABLE "+GetQuotedTableName(shortTable)+" DISABLE CONSTRAINT "+item.third,null,StatementType.UNKNOWN),1),null,0);
}else{
l(api,"Disable the '{0}' index.",new object[]{
item.second
});
o(new SQLQuery(new SqlParser("ALTER INDEX "+item.second+" UNUSABLE",null,StatementType.UNKNOWN),1),null,0);
}
}
}
}catch(Exception ex){
l(errorLogLevel,"Invoking preWrite is failed. ERROR: {0}",new object[]{
StringUtil.sw(ex)
});
}
}
public
override SqlTable CreateTempTableFrom(SqlTable source,SqlTable target,bool dropExisting,ConnectionSettings settings){
string sourceName=IdentifierQuoter.J(source.GetName(),rebuildOptions);
sourceName=TruncateName(sourceName,maxTableNameLength);
sourceName=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(sourceName):sourceName;
string schema=IdentifierQuoter.J(source.GetSchema(),rebuildOptions);
schema=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(schema):schema;
string tempName=IdentifierQuoter.J(target.GetName(),rebuildOptions);
tempName=TruncateName(tempName,maxTableNameLength);
tempName=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(tempName):tempName;
SqlTable tempTable=new SqlTable(null,schema,tempName,tempName);
if(dropExisting){
DropTableIfExists(tempTable);
}
try{
// Columns are read from the source using its own catalog and schema and the processed name. An
// empty result is raised as an error, and every failure here is rewrapped with the temp table's
// full name and the inner message.
ColumnInfo[]columns=GetColumns(source.GetCatalog(),source.GetSchema(),sourceName,null);
if(columns==null||columns.Length<1){
throw new
System.Exception("Lack of the column information.");
}
// The table is created as GLOBAL TEMPORARY with PRESERVE through
// TableHelper.CreateTableFromColumns, and tempTableCreated is set only after that call returns.
TableHelper.CreateTableFromColumns(this,tempTable,columns,"GLOBAL TEMPORARY","PRESERVE",settings);
tempTableCreated=true;
}catch(Exception ex){
throw LocalizedMessages.CreateException(ProviderName(),"Failed to create the temp table '{0}'. Error message: [{1}].",new object[]{
tempTable==null?"":tempTable.GetFullName(),StringUtil.sw(ex)
});
}
// The name is recorded only on success, and the list is created on first use.
if(this.tempTables==null){
this.tempTables=new ItemList2<string>();
}
this.tempTables.Add(tempTable.GetName());
return
tempTable;
}
public
override string BuildSqlText(SqlStatement statement){
// Parses the statement and applies the IndexOfRewriter from CreateSqlModifier. The text is
// rendered with an OracleDialect that carries the rebuild options, and BuildPagedSql adds ROWNUM
// paging.
SqlParser parser=new SqlParser(statement);
NameAndTypeNormalizer modifier=CreateSqlModifier();
if(modifier!=null){
modifier.Modify(parser);
}
OracleDialect dialect=new OracleDialect();
dialect.SetRebuildOptions(rebuildOptions);
return
BuildPagedSql(parser,rebuildOptions,dialect);
}
protected
internal override TableInfo[]GetTableInfos(string catalog,string schema,bool tables){
// Reads the Tables or the Views collection by schema, then appends the synonyms GetSynonyms
// returns for that schema; the synonym list is fetched for both requests. When the collection
// yields nothing, the synonyms alone are returned.
catalog=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(catalog):catalog;
schema=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(schema):schema;
TableInfo[]result=null;
this.EnsureConnected();
n(StringUtil.YR("Invoking getTables({0}, {1})",new string[]{
catalog,schema
}),api);
TableReader reader=new TableReader(this.dbConnection.GetSchema(tables?"Tables":"Views",new string[]{
schema
}));
result=this.ReadTables(reader,catalog,schema,tables);
TableInfo[]synonyms=this.GetSynonyms(catalog,schema,null);
if(result!=null&&result.Length!=0){
if(synonyms!=null&&synonyms.Length!=0){
ItemList2<TableInfo> all=new ItemList2<TableInfo>();
foreach(TableInfo tableInfo in result){
all.Add(tableInfo);
}
foreach(TableInfo synonym in synonyms){
all.Add(synonym);
}
return
all.T(typeof(TableInfo));
}
return
result;
}
return
synonyms;
}
protected
internal override void OpenConnection(bool connected){
base.OpenConnection(connected);
if(connected){
// When GetServerVersion().P is 12 or more the default limit is 128, otherwise 30. The value
// derived from the tablenamemaxsize property is capped, so anything above the default, or -1,
// becomes the default: 50 becomes 30 under the 30 default, and stays 50 under the 128 default.
int defaultLength=GetServerVersion().P>=12?128:30;
maxTableNameLength=StringUtil.Kh(base.GetConnectionProperty("tablenamemaxsize"),defaultLength);
if(maxTableNameLength>defaultLength||maxTableNameLength==-1){
maxTableNameLength=defaultLength;
}
// Each newly opened session sets NLS_LENGTH_SEMANTICS to CHAR, so the lengths in later column
// definitions count characters, not bytes.
o(new SQLQuery(new SqlParser("ALTER SESSION SET NLS_LENGTH_SEMANTICS = 'CHAR'",null,StatementType.ALTERTABLE),1),new QueryParameterCollection(),0);
}
}
public
override string ProviderName()
{
    return "Oracle";
}
protected internal
override AssemblyLoader
CreateDialect(string providerName,string connectionString,KeyValueMap<string,string>properties){
// The driver assembly is chosen only from the driverName given to the constructor. The provider
// name, connection string and properties are not read.
return AssemblyLoader.Y(driverName);
}
protected internal
override NameAndTypeNormalizer CreateSqlModifier(){
// The rewriter is built with the maxTableNameLength in effect at the time of the call.
return
new
IndexOfRewriter(this,maxTableNameLength,false,true);
}
protected
internal override string GetCatalogName2(TableReader reader){
return"EvdeFen";
}
protected
internal override string GetSchemaName2(TableReader
reader){
return reader.GetString("OWNER");
}
protected
internal override string BuildConnectionString(KeyValueMap<string,string>properties){
// Builds a Key=Value; string. user falls back to userid, and User Id and Password are added only
// when non-empty. A datasource property is used as it stands. Without one, server, protocol and
// port are required, along with servicename or sid, and a connect descriptor is built.
TextBuffer builder=new TextBuffer();
string user=properties.J("user");
if(user==null||user.Length<=0){
user=properties.J("userid");
}
if(user!=null&&user.Length>0){
builder.Append("User Id=").Append(user).Append(";");
}
string password=properties.J("password");
if(password!=null&&password.Length>0){
builder.Append("Password=").Append(password).Append(";");
}
string dataSource=properties.J("datasource");
string integratedSecurity;
if(dataSource!=null&&dataSource.Length>0){
builder.Append("Data Source=").Append(dataSource).Append(";");
}else{
string server=properties.J("server");
if(server==null||server.Length<=0){
throw new ProviderException("Oracle","To connect please provide a value for host.");
}
string protocol=properties.J("protocol");
if(protocol==null||protocol.Length<=0){
throw new
ProviderException("Oracle","To connect please provide a value for protocol.");
}
string port=properties.J("port");
if(port==null||port.Length<=0){
throw new
ProviderException("Oracle","To connect please provide a value for port.");
}
string serviceName=properties.J("servicename");
string sid=properties.J("sid");
if(serviceName==null||serviceName.Length<=0){
if(sid==null||sid.Length<=0){
throw new
ProviderException("Oracle","To connect please provide a value for ServiceName or SID.");
}
}
// The four placeholders receive protocol, server, port and the connect data, in that order.
// Connect data uses SERVICE_NAME when servicename is non-empty, even if sid is also set, and SID
// otherwise.
string descriptor="(DESCRIPTION=(ADDRESS=(PROTOCOL={0})(HOST={1})(PORT={2}))(CONNECT_DATA=({3})))";
string connectData="";
if(serviceName!=null&&serviceName.Length>0){
connectData="SERVICE_NAME="+serviceName;
}else{
connectData="SID="+sid;
}
builder.Append("Data Source=");
builder.Append(StringUtil.YR(descriptor,new string[]{
protocol,server,port,connectData
}));
}
// Integrated Security=yes is appended when the integratedsecurity property exists and
// StringUtil.Id with false as the second argument holds for it.
integratedSecurity=properties.J("integratedsecurity");
if(integratedSecurity!=null&&integratedSecurity.Length>=0&&StringUtil.Id(integratedSecurity,false)){
builder.Append(";Integrated Security=yes;");
}
return builder.ToString();
}
protected
internal override ColumnInfo CreateColumnInfo(TableReader reader,ItemList2<string>primaryKeys,string catalog,string schema,string table){
// OWNER and TABLE_NAME fall back to the requested schema and table. CHAR, VARCHAR2, NCHAR and
// NVARCHAR take their length from LENGTHINCHARS and other types from LENGTH, both defaulting to
// 2000. CLOB is then forced to int.MaxValue.
string catalogName=catalog;
string owner=reader.GetString("OWNER",schema);
string tableName=reader.GetString("TABLE_NAME",table);
string columnName=reader.GetString("COLUMN_NAME");
string typeName=reader.GetString("DATATYPE");
int dataType=MapTypeNameToCode(typeName);
int length;
if(StringUtil.Iq("CHAR",typeName)||StringUtil.Iq("VARCHAR2",typeName)||
StringUtil.Iq("NCHAR",typeName)||
StringUtil.Iq("NVARCHAR",typeName)){
length=reader.GetInt("LENGTHINCHARS",2000);
}else{
length=reader.GetInt("LENGTH",2000);
}
if(StringUtil.Iq("CLOB",typeName)){
length=int.MaxValue;
}
string searchable=GetIsSearchable(-99,typeName);
// Identity is decided by a name match against identityColumn, the first primary-key column
// GetColumns found for this table name. With a single-column primary key, that column is flagged
// as identity.
bool isIdentity=StringUtil.Iq(columnName,this.identityColumn);
ItemList2<string>extraInfo=new ItemList2<string>();
extraInfo.Add("SystemDataType");
extraInfo.Add(GetTypeNameForCode(dataType));
extraInfo.Add("isSearchable");
extraInfo.Add(searchable);
// Extra info is a flat list of name/value pairs: SystemDataType with the name from
// GetTypeNameForCode, then isSearchable with the GetIsSearchable result.
return new
ColumnInfo(reader.GetInt("ID"),catalogName,owner,tableName,columnName,dataType,0,length,ColumnSizing.q(reader.GetInt("PRECISION"),length),reader.GetInt("SCALE"),false,true,false,StringUtil.Id(reader.GetString("NULLABLE"),false),false,primaryKeys.Contains(columnName),isIdentity,null,null,extraInfo);
}
private
string GetIdentityColumn(string table){
// Returns the column with the lowest position in a primary key on any table with this name. No
// owner filter is applied, and null is returned when there is no primary key. Query errors are
// wrapped in a ProviderException, and the reader is closed on every path.
string sql="SELECT cols.column_name, cols.position\nFROM all_constraints cons, all_cons_columns cols\nWHERE cols.table_name = :TABLE_NAME\nAND cons.constraint_type = 'P'\nAND cons.constraint_name = cols.constraint_name\nAND cons.owner = cols.owner\nORDER BY cols.table_name, cols.position";
QueryParameterCollection parameters=new QueryParameterCollection();
parameters.Add(new QueryParameter("TABLE_NAME",table));
TableReader reader=null;
try{
reader=ExecuteSimpleQuery(sql,parameters);
if(reader.Advance()){
return
reader.GetString("column_name");
}
}catch(Exception ex){
throw new
ProviderException("GetIdentityColumn",ExceptionMessages.J(ex),ex);
}finally{
if(reader!=null){
reader.Close();
}
}
return null;
}
protected
internal override int MapTypeNameToCode(string typeName){
// DATE and TIMESTAMP(n) map to code 6, and BLOB maps to code 1. The regex is not anchored, so
// TIMESTAMP(6) WITH TIME ZONE also matches, while plain TIMESTAMP without digits goes to the base.
// ToUpper is called on typeName, so it must not be null.
if(Regex.IsMatch(typeName.ToUpper(),"TIMESTAMP\\([0-9]+\\)")||StringUtil.Iq("DATE",typeName)){
return 6;
}
if(StringUtil.Iq("BLOB",typeName)){
return 1;
}
return
base.MapTypeNameToCode(typeName);
}
protected
internal override DbType MapDbType(DbType type){
// Boolean parameters are sent as Int32. Every other DbType passes through unchanged.
if(type==DbType.Boolean){
return DbType.Int32;
}
return
type;
}
public
override object ConvertValue(object value,int dataType,int targetType){
// For code 6, a string value passes through DateTimeValue.Y and iN. For code 3, a bool becomes 1
// or 0, which matches MapDbType sending Booleans as Int32. Any other value for those codes goes to
// the base.
if(dataType==6){
if(value
is
string){
return DateTimeValue.Y((string)value).iN();
}
}else
if(dataType==3){
if(value is bool){
return (bool)value?1: 0;
}
}else if(dataType==9)
{
    // Type code 9 is always sent as its string form. A null value stays null.
    return value==null?null:value.ToString();
}
return
base.ConvertValue(value,dataType,targetType);
}
protected
internal override object ReadColumnValue(IDataReader reader,int ordinal,int dataType){
// Code 6 is read through ReadValue with storeGmtDateTime, and code 1002 through ReadOracleDecimal.
// For any other code, a base failure is retried as a big decimal when the column is a decimal with
// precision 38 or more. Other failures are rethrown unchanged.
if(dataType==6){
return ReadValue(reader,ordinal,storeGmtDateTime);
}
if(dataType==1002){
return ReadOracleDecimal(reader,ordinal);
}
try{
return base.ReadColumnValue(reader,ordinal,dataType);
}catch(Exception){
if(IsBigDecimal(reader,ordinal)){
DecimalValue bigDecimal=ReadOracleDecimal(reader,ordinal);
if(bigDecimal==null){
return null;
}
// The big value is cut down with RoundToDecimal(27), and a log line records both forms when a
// logger is present.
decimal
rounded=bigDecimal.RoundToDecimal(27);
if(app!=null&&app.GetLogger()!=null){
i(columnLogLevel,(ILogModule)LogEntry2.Blank,"The big decimal [{0}] is rounded down as decimal [{1}].",new object[]{
bigDecimal.ToString(),rounded.ToString()
});
}
return
rounded;
}
throw;
}
}
public
override RebuildOptions CreateRebuildOptions(){
// storeslowercaseidentifiers is read with false and storesuppercaseidentifiers with true as the
// second argument to StringUtil.Id. The upper-case flag drives the StringUtil.ax step used
// throughout this class.
RebuildOptions options=base.CreateRebuildOptions();
options.SetStoresLowercaseIdentifiers(StringUtil.Id(base.GetConnectionProperty("storeslowercaseidentifiers"),false));
options.SetStoresUpperCaseIdentifiers(StringUtil.Id(base.GetConnectionProperty("storesuppercaseidentifiers"),true));
return options;
}
protected
internal
override IRowMapper CreateTransferLogger(){
// Returns a ColumnLengthResolver bound to this provider and the app's logger, with
// SetTransactional(false).
OracleSchemaProvider.ColumnLengthResolver resolver=new OracleSchemaProvider.ColumnLengthResolver(this,app.GetLogger());
resolver.SetTransactional(false);
return resolver;
}
protected
internal override string BuildMaxValueQuery(string column,string catalog,string schema,string table){
// The quoted table name and the column both pass through StringUtil.ax when upper-case storage is
// on. The column is then wrapped in double quotes and reused as the alias, so column id on table T
// gives SELECT MAX("id") AS "id" FROM T, with id in its processed form.
string tableName=GetQuotedTableName(new
SqlTable(catalog,schema,table));
tableName=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(tableName):tableName;
column=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(column):column;
return StringUtil.YR("SELECT MAX(\"{0}\") AS \"{1}\" FROM {2}",new string[]{
column,column,tableName
});
}
protected
internal override ObjectList CreateTypeMap(){
// Lists the Oracle type used for each generic type. BIT, BIGINT, INTEGER, SMALLINT, FLOAT, DOUBLE
// and DECIMAL all become NUMBER; BINARY and VARBINARY become BLOB; TIME and TIMESTAMP become
// TIMESTAMP; UUID becomes VARCHAR2(36). Only the VARCHAR, CHAR and second CHAR entries carry a
// length template.
ObjectList typeMap=new ObjectList();
DataTypeInfo2 varcharType=new DataTypeInfo2();
varcharType.G="VARCHAR2";
varcharType.X=16;
varcharType.N=4000;
varcharType.y="VARCHAR2({0})";
varcharType.i="length";
varcharType.C="VARCHAR";
varcharType.Y=false;
varcharType.p=true;
varcharType.m=null;
varcharType.T=null;
typeMap.Add(varcharType);
DataTypeInfo2 clobType=new DataTypeInfo2();
clobType.G="CLOB";
clobType.X=16;
clobType.N=2147483647;
clobType.y="CLOB";
clobType.i=null;
clobType.C="VARCHAR";
clobType.Y=true;
clobType.p=true;
clobType.m=null;
clobType.T=null;
typeMap.Add(clobType);
DataTypeInfo2 charType=new DataTypeInfo2();
charType.G="CHAR";
charType.X=23;
charType.N=255;
charType.y="CHAR({0})";
charType.i="length";
charType.C="CHAR";
charType.Y=false;
charType.p=true;
charType.m=null;
charType.T=null;
typeMap.Add(charType);
// A second entry under the name CHAR that uses VARCHAR2, with N set to 2147483647 and O set to 16.
// The plain CHAR entry has N 255 and no O.
DataTypeInfo2 longCharType=new DataTypeInfo2();
longCharType.G="VARCHAR2";
longCharType.O=16;
longCharType.X=23;
longCharType.N=2147483647;
longCharType.y="VARCHAR2({0})";
longCharType.i="length";
longCharType.C="CHAR";
longCharType.Y=false;
longCharType.p=true;
longCharType.m=null;
longCharType.T=null;
typeMap.Add(longCharType);
DataTypeInfo2 bitType=new DataTypeInfo2();
bitType.G="NUMBER";
bitType.O=7;
bitType.X=3;
bitType.N=38;
bitType.y="NUMBER";
bitType.i=null;
bitType.C="BIT";
bitType.Y=true;
bitType.p=true;
bitType.m=null;
bitType.T=null;
typeMap.Add(bitType);
DataTypeInfo2 binaryType=new DataTypeInfo2();
binaryType.G="BLOB";
binaryType.X=1;
binaryType.N=2147483647;
binaryType.y="BLOB";
binaryType.i=null;
binaryType.C="BINARY";
binaryType.Y=true;
binaryType.p=true;
binaryType.m=null;
binaryType.T=null;
typeMap.Add(binaryType);
DataTypeInfo2 varbinaryType=new DataTypeInfo2();
varbinaryType.G="BLOB";
varbinaryType.X=1;
varbinaryType.N=2147483647;
varbinaryType.y="BLOB";
varbinaryType.i=null;
varbinaryType.C="VARBINARY";
varbinaryType.Y=true;
varbinaryType.p=true;
varbinaryType.m=null;
varbinaryType.T=null;
typeMap.Add(varbinaryType);
DataTypeInfo2 bigintType=new DataTypeInfo2();
bigintType.G="NUMBER";
bigintType.X=12;
bigintType.N=38;
bigintType.y="NUMBER";
bigintType.i=null;
bigintType.C="BIGINT";
bigintType.Y=true;
bigintType.p=true;
bigintType.m=null;
bigintType.T=null;
typeMap.Add(bigintType);
DataTypeInfo2 integerType=new DataTypeInfo2();
integerType.G="NUMBER";
integerType.X=11;
integerType.N=38;
integerType.y="NUMBER";
integerType.i=null;
integerType.C="INTEGER";
integerType.Y=true;
integerType.p=true;
integerType.m=null;
integerType.T=null;
typeMap.Add(integerType);
DataTypeInfo2 smallintType=new DataTypeInfo2();
smallintType.G="NUMBER";
smallintType.X=10;
smallintType.N=38;
smallintType.y="NUMBER";
smallintType.i=null;
smallintType.C="SMALLINT";
smallintType.Y=true;
smallintType.p=true;
smallintType.m=null;
smallintType.T=null;
typeMap.Add(smallintType);
DataTypeInfo2 floatType=new DataTypeInfo2();
floatType.G="NUMBER";
floatType.X=15;
floatType.N=38;
floatType.y="NUMBER";
floatType.i=null;
floatType.C="FLOAT";
floatType.Y=true;
floatType.p=true;
floatType.m=null;
floatType.T=null;
typeMap.Add(floatType);
DataTypeInfo2 doubleType=new DataTypeInfo2();
doubleType.G="NUMBER";
doubleType.X=8;
doubleType.N=38;
doubleType.y="NUMBER";
doubleType.i=null;
doubleType.C="DOUBLE";
doubleType.Y=true;
doubleType.p=true;
doubleType.m=null;
doubleType.T=null;
typeMap.Add(doubleType);
DataTypeInfo2 decimalType=new DataTypeInfo2();
decimalType.G="NUMBER";
decimalType.X=7;
decimalType.N=38;
decimalType.y="NUMBER";
decimalType.i=null;
decimalType.C="DECIMAL";
decimalType.Y=true;
decimalType.p=true;
decimalType.m=null;
decimalType.T=null;
typeMap.Add(decimalType);
DataTypeInfo2 dateType=new DataTypeInfo2();
dateType.G="DATE";
dateType.X=5;
dateType.N=7;
dateType.y="DATE";
dateType.i=null;
dateType.C="DATE";
dateType.Y=true;
dateType.p=true;
dateType.m=null;
dateType.T=null;
typeMap.Add(dateType);
DataTypeInfo2 timeType=new DataTypeInfo2();
timeType.G="TIMESTAMP";
timeType.X=17;
timeType.N=11;
timeType.y="TIMESTAMP";
timeType.i=null;
timeType.C="TIME";
timeType.Y=true;
timeType.p=true;
timeType.m=null;
timeType.T=null;
typeMap.Add(timeType);
DataTypeInfo2 timestampType=new DataTypeInfo2();
timestampType.G="TIMESTAMP";
timestampType.X=6;
timestampType.N=11;
timestampType.y="TIMESTAMP";
timestampType.i=null;
timestampType.C="TIMESTAMP";
timestampType.Y=true;
timestampType.p=true;
timestampType.m=null;
timestampType.T=null;
typeMap.Add(timestampType);
DataTypeInfo2 uuidType=new DataTypeInfo2();
uuidType.G="VARCHAR2(36)";
uuidType.X=9;
uuidType.N=36;
uuidType.y="VARCHAR2(36)";
uuidType.i=null;
uuidType.C="UUID";
uuidType.Y=false;
uuidType.p=false;
uuidType.m=null;
uuidType.T=null;
typeMap.Add(uuidType);
return
typeMap;
}
public
override int[]CreateUpdateMapping(ColumnInfo[]targetColumns,ColumnInfo[]sourceColumns,ConnectionSettings settings){
// When GetServerVersion().P is above 11, the base mapping is used. Otherwise, source columns found
// in the target are placed with ordinary columns first and large ones last. Large means code 16 or
// 23 with a size over 4000, or code 1. When b(4) holds the large ones are left out, and unused
// slots are filled with -1.
if(GetServerVersion().P>11){
return base.CreateUpdateMapping(targetColumns,sourceColumns,settings);
}
int[]mapping=new int[sourceColumns.Length];
ItemList<int>largeColumns=new ItemList<int>();
ItemList<int>otherColumns=new ItemList<int>();
bool isUpdate=settings.b(4);
int
position;
for(int
sourceIndex=0;sourceIndex<sourceColumns.Length;sourceIndex++){
ColumnInfo sourceColumn=sourceColumns[sourceIndex];
int
targetIndex=TableHelper.FindColumnIndex(targetColumns,sourceColumn.GetColumnName(),settings.x);
if(targetIndex!=-1){
ColumnInfo targetColumn=targetColumns[targetIndex];
bool include=true;
// In the b(4) case, the column named by settings.I is also left out of the mapping.
if(isUpdate&&settings.I!=null&&StringUtil.Iq(settings.I,sourceColumn.GetColumnName())){
include=false;
}
if(include){
if((targetColumn.GetDataType()==16||targetColumn.GetDataType()==23)&&targetColumn.GetColumnSize()>4000||targetColumn.GetDataType()==1){
largeColumns.Add(sourceIndex);
}else{
otherColumns.Add(sourceIndex);
}
}
}
}
// For source columns A, BIG, B, MISSING, where BIG is large in the target and MISSING is not in
// the target, the mapping is [0, 2, 1, -1], or [0, 2, -1, -1] when b(4) holds.
position=0;
for(int
otherIndex=0;otherIndex<otherColumns.Y();otherIndex++){
mapping[position]=otherColumns.S(otherIndex);
position++;
}
if(!settings.b(4)){
for(int
largeIndex=0;largeIndex<largeColumns.Y();largeIndex++){
mapping[position]=largeColumns.S(largeIndex);
position++;
}
}
while(position<mapping.Length){
mapping[position]=-1;
position++;
}
return
mapping;
}
protected
internal override ColumnIndex CreateConnectionSettings(string connectionString){
// When a data source is present, its outer parentheses are stripped and the text is parsed as a
// connect descriptor. Each text leaf under DESCRIPTION is added to the settings. Parse errors and
// duplicate keys, which make Hashtable.Add throw, end the copying silently.
ColumnIndex settings=ProviderHelpers.ParseConnectionString(connectionString);
if(settings.ContainsKey("data source")){
OracleParameterParser parser=new OracleParameterParser();
string dataSource=(string)settings.T("data source");
if(dataSource.StartsWith("(")&&dataSource.EndsWith(")")){
dataSource=dataSource.Substring(1,dataSource.Length-2);
}
try{
parser.Parse(dataSource);
AddDescriptionEntries((Hashtable)settings,parser.Find("DESCRIPTION"));
}catch(Exception){
}
}
return
settings;
}
protected
internal override PrimaryKeyInfo CreatePrimaryKeyInfo(TableReader reader,string catalog,string schema){
// Reads the aliases of the GetPrimaryKeys query, which Oracle returns in upper case because they
// are unquoted. The catalog comes from GetCatalogName2.
return
new
PrimaryKeyInfo(reader.GetShort("KEY_SEQ"),reader.GetString("PK_NAME"),GetCatalogName2(reader),reader.GetString("TABLE_SCHEM"),reader.GetString("TABLE_NAME"),reader.GetString("COLUMN_NAME"),null);
}
protected
internal override ForeignKeyInfo CreateForeignKeyInfo(TableReader reader,string catalog,string schema){
// Reads the aliases of the GetForeignKeys query. DELETE_RULE is not read, and both catalogs come
// from GetCatalogName2.
return
new
ForeignKeyInfo(reader.GetShort("KEY_SEQ"),GetCatalogName2(reader),reader.GetString("PKTABLE_SCHEM"),reader.GetString("PKTABLE_NAME"),reader.GetString("PKCOLUMN_NAME"),GetCatalogName2(reader),reader.GetString("FKTABLE_SCHEM"),reader.GetString("FKTABLE_NAME"),reader.GetString("FKCOLUMN_NAME"),reader.GetString("PK_NAME"),reader.GetString("FK_NAME"),reader.GetInt("DEFERRABILITY"),null);
}
protected
internal override void AddParameter(DbCommand command,int index,string name,int dataType,object value,int direction){
// After the base adds the parameter, directions 1 and 2 get Size 8000, and direction 1 also has
// its value replaced with DBNull.
base.AddParameter(command,index,name,dataType,value,direction);
if(direction==1||direction==2){
DbParameter parameter=command.Parameters[command.Parameters.Count-1];
if(direction==1){
parameter.Value=DBNull.Value;
}
parameter.Size=8000;
}
}
protected
internal
override TableInfo CreateTableInfo(TableReader reader,string catalog,string schema,bool isTable){
// Tables read table_name and views read view_name, matching the two schema collections. OWNER and
// the requested schema are both passed to StringUtil.II.
string tableName=null;
string tableType=null;
if(isTable){
tableName=reader.GetString("table_name");
tableType="TABLE";
}else{
tableName=reader.GetString("view_name");
tableType="VIEW";
}
return
new
TableInfo(catalog,StringUtil.II(reader.GetString("OWNER"),schema),tableName,tableType,null,null,false,null);
}
protected
internal override string GetPrimaryKeyColumnName(TableReader reader,string catalog,string schema,string table){
return reader.GetString("COLUMN_NAME");
}
private
void AddDescriptionEntries(Hashtable settings,ParameterEntry entry){
// Walks the parsed descriptor tree depth first. Text leaves are added under the StringUtil.aw form
// of their key, and every other node recurses into each of its children. A null entry adds
// nothing.
if(entry==null){
return;
}
if(entry.IsText()){
settings.Add(StringUtil.aw(entry.GetKey()),entry.GetText());
return;
}
for(int count=entry.GetCount(),index=0;index<count;index++){
AddDescriptionEntries(settings,entry.GetItem(index));
}
}
private
void DropTableIfExists(SqlTable table){
// A single PL/SQL block truncates and then drops the table. An error whose SQLCODE is -942 is
// swallowed inside the block, and any other error is re-raised.
SQLQuery query=new
SQLQuery(new SqlParser(StringUtil.YR("BEGIN\n  EXECUTE IMMEDIATE 'TRUNCATE TABLE {0}';  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n  EXCEPTION\n  WHEN OTHERS THEN\n  IF SQLCODE != -942 THEN\n    RAISE;\n  END IF;\nEND;",new string[]{
GetQuotedTableName(table)
}),null,StatementType.UNKNOWN),1);
o(query,new QueryParameterCollection(),0);
}
private
void TruncateTempTable(SqlTable table){
// Acts only when table.GetName() is listed in tempTables, while the SQL uses the trimmed name. A
// failure is logged and swallowed, so a cleanup error does not fail the merge or drop that called
// this.
string tableName=GetQuotedTableName(ShortenTableNameStatic(table,maxTableNameLength));
if(this.tempTables!=null&&this.tempTables.Contains(table.GetName())){
try{
o(new SQLQuery(new SqlParser("TRUNCATE TABLE "+tableName,null,StatementType.UNKNOWN),1),null,0);
}catch(Exception ex){
l(errorLogLevel,"Truncating table is failed, ERROR: {0}",new object[]{
StringUtil.sw(ex)
});
}
}
}
/// <summary>
/// Splits the columns by position: those whose index appears in keyIndexes go to the ON clause and
/// the rest go to UPDATE SET, while every column goes to both INSERT lists.
/// </summary>
private
string BuildMergeStatement(string target,string source,ItemList2<string>columns,int[]keyIndexes){
TextBuffer onClause=new
TextBuffer();
TextBuffer setClause=new TextBuffer();
TextBuffer insertColumns=new TextBuffer();
TextBuffer insertValues=new TextBuffer();
for(int index=0;index<columns.tG();index++){
string column=columns.yG(index);
if(insertColumns.GetLength()>0){
insertColumns.Append(",");
}
insertColumns.Append(QuoteIdentifier(column));
bool isKey=false;
// keyIndexes is scanned for each column, and break stops at the first match, so an index listed
// twice adds its column to ON only once.
for(int keyIndex=0;keyIndex<keyIndexes.Length;keyIndex++){
if(keyIndexes[keyIndex]==index){
isKey=true;
if(onClause.GetLength()>0){
onClause.Append(" AND ");
}
onClause.Append("A.").Append(QuoteIdentifier(column)).Append("=B.").Append(QuoteIdentifier(column));
break ;
}
}
if(!isKey){
if(setClause.GetLength()>0){
setClause.Append(",");
}
setClause.Append("A.").Append(QuoteIdentifier(column)).Append("=B.").Append(QuoteIdentifier(column));
}
if(insertValues.GetLength()>0){
insertValues.Append(",");
}
insertValues.Append("B.").Append(QuoteIdentifier(column));
}
return"MERGE /*+ APPEND */ INTO "+target+" A USING "+source+" B ON ("+onClause.ToString()+")"+(setClause.GetLength()>0?" WHEN MATCHED THEN UPDATE SET "+setClause.ToString():"")+" WHEN NOT MATCHED THEN INSERT ("+insertColumns.ToString()+") VALUES ("+insertValues.ToString()+")";
}
private
string BuildPagedSql(SqlParser parser,RebuildOptions options,Dialect dialect){
// A SELECT with a limit or offset is wrapped in a ROWNUM subquery whose ROW_NUMBER column the
// outer filter reads. Limit 10 with offset 20 gives ROW_NUMBER > 20 and ROW_NUMBER <= 30, offset
// 20 alone gives > 20, and limit 10 alone gives <= 10. Other statements are built unchanged.
SqlQueryStatement select=parser.GetSelect();
SqlBuilder builder=SqlBuilder.CreateBuilder(dialect);
builder.SetBuildOptions(options);
if(select!=null){
string
sql="SELECT * FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({0}) \"SQL\" ) WHERE \"ROW_NUMBER\" {1}";
if(select.GetLimit()>0&&select.GetOffset()>0){
string
range="> "+select.GetOffset()+" and \"ROW_NUMBER\" <= "+(select.GetLimit()+select.GetOffset());
sql=StringUtil.YR(sql,new string[]{
builder.Build(parser.GetStatement()),range
});
return
sql;
}if(select.GetLimit()>0||select.GetOffset()>0){
if(select.GetOffset()>0){
string offsetRange="> "+select.GetOffset();
sql=StringUtil.YR(sql,new string[]{
builder.Build(parser.GetStatement()),offsetRange
});
return
sql;
}
if(select.GetLimit()>0){
string limitRange="<= "+select.GetLimit();
sql=StringUtil.YR(sql,new string[]{
builder.Build(parser.GetStatement()),limitRange
});
}
return
sql;
}
}
return
builder.Build(parser.GetStatement());
}
private
TableInfo[]GetSynonyms(string catalog,string schema,string synonym){
this.EnsureConnected();
schema=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(schema):schema;
if(!StringUtil.IsNullOrEmpty(synonym)){
synonym=TruncateName(synonym,maxTableNameLength);
synonym=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(synonym):synonym;
}
n(StringUtil.YR("Invoking getSynonyms({0}, {1})",new string[]{
catalog,schema
}),api);
QueryParameterCollection parameters=new EvdeFen.Sql.QueryParameterCollection();
TextBuffer sql=new TextBuffer();
sql.Append("SELECT * FROM ALL_SYNONYMS");
if(!StringUtil.IsNullOrEmpty(synonym)&&!StringUtil.IsNullOrEmpty(schema)){
sql.Append(" WHERE OWNER = :OWNER AND SYNONYM_NAME = :SYNONYM_NAME");
parameters.Add(new QueryParameter("OWNER",schema));
parameters.Add(new QueryParameter("SYNONYM_NAME",synonym));
}else
if(!StringUtil.IsNullOrEmpty(schema)){
sql.Append(" WHERE OWNER = :OWNER");
parameters.Add(new QueryParameter("OWNER",schema));
}else
if(!StringUtil.IsNullOrEmpty(synonym)){
sql.Append(" WHERE SYNONYM_NAME = :SYNONYM_NAME");
parameters.Add(new QueryParameter("SYNONYM_NAME",synonym));
}
TableReader reader=this.ExecuteSimpleQuery(sql.ToString(),parameters);
ItemList2<TableInfo> result=new ItemList2<TableInfo>();
while(reader.Advance()){
string synonymName=reader.GetString("SYNONYM_NAME");
string owner=reader.GetString("OWNER");
string tableName=reader.GetString("TABLE_NAME");
string tableOwner=reader.GetString("TABLE_OWNER");
if(tableOwner!=null){
ItemList2<string>extraInfo=new ItemList2<string>(4);
extraInfo.Add("SynonymTableName");
extraInfo.Add(tableName);
extraInfo.Add("SynonymTableSchema");
extraInfo.Add(tableOwner);
TableInfo tableInfo=new TableInfo(GetCatalogName2(reader),owner,synonymName,"TABLE",null,null,false,extraInfo);
result.Add(tableInfo);
}
}
return
result.T(typeof(TableInfo));
}
private
ColumnInfo[]GetSynonymColumns(string catalog,string schema,string table){
this.EnsureConnected();
catalog=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(catalog):catalog;
schema=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(schema):schema;
table=TruncateName(table,maxTableNameLength);
table=this.rebuildOptions.GetStoresUpperCaseIdentifiers()?StringUtil.ax(table):table;
ColumnInfo[]targetColumns=null;
TableInfo synonym=null;
ItemList2<ColumnInfo> result;
if(!StringUtil.IsNullOrEmpty(table)){
TableInfo[] synonyms=this.GetSynonyms(catalog,schema,table);
if(synonyms!=null&&synonyms.Length!=0){
synonym=synonyms[0];
}
}
if(synonym!=null){
string synonymTable=synonym.GetExtraInfo("SynonymTableName");
string synonymSchema=synonym.GetExtraInfo("SynonymTableSchema");
// The catalog is passed as null. The target schema and table come from the extra info GetSynonyms
// stored.
targetColumns=GetColumns(null,synonymSchema,synonymTable,null);
}
result=new ItemList2<ColumnInfo>();
if(targetColumns!=null&&targetColumns.Length!=0){
for(int index=0;index<targetColumns.Length;index++){
ColumnInfo column=targetColumns[index];
ColumnInfo copy=ColumnInfo.CreateFrom(column,
column.GetOrdinal(),column.GetCatalogName(),schema,table,column.GetTableAlias(),column.GetColumnName(),column.GetColumnAlias(),column.GetDataType(),0,column.GetColumnSize(),column.GetPrecision(),column.GetScale(),column.GetIsDbGenerated(),column.GetIsOwnedByDB(),column.GetIsHidden(),column.GetIsNullable(),column.GetIsReadonly(),column.GetIsKey(),column.GetIsAutoIncrement(),column.GetDescription(),column.GetReference());
result.Add(copy);
}
}
return
result.T(typeof(ColumnInfo));
}
public
static
bool
IsOracleProvider(string
provider){
// True only for a non-empty name that StringUtil.IL matches against one of the first names listed,
// or that StringUtil.Iq matches against Oracle.ManagedDataAccess.Client.
return!StringUtil.IsNullOrEmpty(provider)&&(StringUtil.IL(provider,"oracle database")||StringUtil.IL(provider,"Oracle.DataAccess.Client")||StringUtil.IL(provider,"System.Data.OracleClient")||StringUtil.IL(provider,"Oracle.DataAccess.Client")||StringUtil.Iq(provider,"Oracle.ManagedDataAccess.Client"));
}
public
static
object[]DecodeOracleNumber(byte[]data,int offset,int length){
// Decodes an Oracle NUMBER byte image into [sign, scale, digit string]. The first byte carries the
// sign in its top bit and a biased exponent. Each later byte is one base-100 digit, stored with
// positiveDigitBias added for positive values and as negativeDigitBias minus the digit for
// negative ones. length must be from 1 to 21.
int[] infinityPattern=new int[]{
255,101
};
int
negativeInfinity=0;
int zero=128;
int signMask=128;
int
terminator=102;
int positiveBias=193;
int negativeBias=62;
int positiveDigitBias=1;
int
negativeDigitBias=101;
string
maxDigits="99999999999999999999999999999999999999";
int signSlot=0;
int
scaleSlot=1;
int digitsSlot=2;
object[]result=new object[3];
if(data==null||data.Length<length||0>=length||length>=22){
throw new Exception("Invalid Oracle Decimal internal format was found.");}
// Short special forms: the single zero byte gives digits "0", and the single negativeInfinity byte
// or the 255, 101 pair give maxDigits, which is 38 nines, with scale 0.
bool positive=(data[offset]&255&signMask)>0;if(length==1&&(data[offset]&255)==zero){
result[signSlot]=positive;
result[scaleSlot]=0;
result[digitsSlot]="0";
return
result;
}if(length==1&&(data[offset]&255)==negativeInfinity){
result[signSlot]=positive;
result[scaleSlot]=0;
result[digitsSlot]=maxDigits;
return
result;
}if(length==2&&(data[offset]&255)==infinityPattern[0]&&(data[offset+1]&255)==infinityPattern[1]){
result[signSlot]=positive;
result[scaleSlot]=0;
result[digitsSlot]=maxDigits;
return
result;
}
int exponent=positive?(data[offset]&255)-positiveBias:negativeBias-(data[offset]&255);
int end=offset+length;
// A negative value may end in the terminator byte, which is not a digit, so it is dropped before
// decoding.
if(!positive&&(data[end-1]&255)==terminator){
end--;
}
TextBuffer
digits=new
TextBuffer();
int scale,digitCount;
for(int
index=offset+1;index<end;index++){
int digit;
if(positive){
digit=(data[index]&255)-positiveDigitBias;
}else{
digit=negativeDigitBias-(data[index]&255);
}
// Each digit is written as two decimal characters, but a leading 0 of the first one is dropped. A
// first digit of 7 gives "7", while a later one gives "07".
string text=digit.ToString("D2");
if(index==offset+1&&text.IndexOf('0')==0){
text=StringSlicer.T(text,1);
}
digits.Append(text);
}
// digitCount counts the digit bytes left after the terminator is dropped. Bytes 194, 2 give
// exponent 1, digits "1" and digitCount 1, and 1 - 2 is below zero, so scale is 2. Bytes 192, 51
// give exponent -1, digits "50" and scale -2.
digitCount=end-offset-1;
if(exponent<0){
scale=-((digitCount+-(exponent+1))*2);
}else
if(digitCount-(exponent+1)>0){
scale=-((digitCount-(exponent+1))*2);
}else if(digitCount-(exponent+1)<0){
scale=-(digitCount-(exponent+1))*2;
}else{
scale=0;
}
result[signSlot]=positive;
result[scaleSlot]=scale;
result[digitsSlot]=digits.ToString();
return result;
}
private
static
DecimalValue ReadOracleDecimal(IDataReader reader,int ordinal){
// The driver's GetOracleDecimal, IsNull and BinData members are reached by reflection on the
// runtime reader type. A null object or IsNull true gives null. BinData's first byte is taken as
// the count of number bytes that follow it, and those bytes are decoded from offset 1.
MethodInfo getter=reader.GetType().GetMethod("GetOracleDecimal");
if(getter==null){
throw new Exception("Unable to get Oracle Decimal.");}
object oracleDecimal=getter.Invoke(reader,new object[]{
ordinal
});
if(oracleDecimal==null){
return null;
}
PropertyInfo isNullProperty=oracleDecimal.GetType().GetProperty("IsNull");
if(isNullProperty==null){
throw new
Exception("Unable to get IsNull property from OracleDecimal type.");
}
if((bool)isNullProperty.GetValue(oracleDecimal,null)){
return null;
}
PropertyInfo binDataProperty=oracleDecimal.GetType().GetProperty("BinData");
if(binDataProperty==null){
throw new
Exception("Unable to get binData property from OracleDecimal type.");
}
byte[]binData=(byte[])binDataProperty.GetValue(oracleDecimal,null);
object[]decoded=DecodeOracleNumber(binData,1,binData[0]);
return new
DecimalValue((string)decoded[2],(int)decoded[1],(bool)decoded[0]);
}
private
bool IsBigDecimal(IDataReader reader,int ordinal){
// True when the reader's schema table gives the column DataType decimal and NumericPrecision 38 or
// more, with NumericPrecision cast straight to short. A null reader, or an ordinal past the rows,
// gives false.
if(reader!=null){
DataTable schemaTable=reader.GetSchemaTable();
if(schemaTable!=null&&ordinal<schemaTable.Rows.Count){
return(Type)schemaTable.Rows[ordinal]["DataType"]==typeof(decimal)&&!((short)schemaTable.Rows[ordinal]["NumericPrecision"]<38);
}
}
return
false;
}
/// <summary>
/// CacheTableSynchronizer variant returned by CreateTransferLogger. Its constructor passes 1 to the
/// base.
/// </summary>
private
sealed
class ColumnLengthResolver:CacheTableSynchronizer{
public ColumnLengthResolver(RealDbDataAccess access,ILogger logger):base(access,logger,1){
}
protected internal
override
int GetSizeChangeKind(ColumnInfo source,ColumnInfo target,int kind,DataTypeInfo2 typeInfo){
// Target columns of code 16 or 23 with a size over 255 get 0 here instead of the base decision.
// Every other case goes to the base.
if(target.GetDataType()==16||target.GetDataType()==23){
if(target.GetColumnSize()>255){
return 0;
}
}
return base.GetSizeChangeKind(source,target,kind,typeInfo);
}
}
}
}
