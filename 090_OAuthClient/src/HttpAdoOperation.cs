/*
 * Runs an INSERT, UPDATE or DELETE against a table file through a temporary local copy, or hands
 * the statement straight to the matching operation. When PathResolver.IsLocalPath accepts the
 * connection URI, Exec resolves the target file and copies its stored content into a temp file
 * when needed. It then calls the operation from GetOperation on that temp file as a "local"
 * connection, writes the temp file back through the storage and deletes it. Subclasses supply the
 * three operations, the default extension and the insert file name.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract class HttpAdoOperation : MelmeTro.MIRORELOperation {


		protected internal abstract MelmeTro.MIRORELOperation GetInsertOperation();protected internal abstract MelmeTro.MIRORELOperation GetUpdateOperation();protected internal abstract MelmeTro.MIRORELOperation GetDeleteOperation();protected internal abstract string GetFileExtension();
		protected internal abstract string GetInsertContent(MelmeTro.MIRORELContext a);

		public void Exec(MelmeTro.MIRORELContext a) {
IConnection b = (IConnection) (a.GetObject("connection"));
EvdeFen.Sql.SqlParser c = (EvdeFen.Sql.SqlParser) (a.GetObject("query"));
string e = c.GetStatement().GetTableName();
string g = PathResolver.GetConnectionUri(b, null);
if (PathResolver.IsLocalPath(g)) {
InternalTableResolver i=b.GetTableResolver(b.GetCatalogName(), b.GetSchemaName(), e);
bool j=i.TableExists(e);
MelmeTro.MIRORELItem l=a.CreateItem();
StringUtil2.CopyItem(a.GetInputItem(), l, false);
PathResolver.ConfigureConnection(a, l, b);
// Read again because ConfigureConnection runs between the two reads, and the directory check below
// needs the current value.
g=PathResolver.GetConnectionUri(b, null);
string n;
bool p;
if (c.GetStatementType()==EvdeFen.Sql.StatementType.INSERT) {string s = this.GetInsertContent(a);
string t=b.GetConnectionProperty("InsertMode");
// A URI with no trailing separator names a file. Batch and FilePerBatch need a directory, so they
// fail here; other modes use the file's parent directory with the insert file name.
if (!PathResolver.EndsWithSeparator(g)) {
if (StringUtil2.ArrayContains(new System.String[] {"Batch", "FilePerBatch"}, t, true)) {
			throw new MelmeTro.MIRORELException("", StringUtil2.FormatString("URI must point to a directory for InsertMode={0}", t));
		}
g = PathResolver.GetParentPath(g);
}n = PathResolver.CombinePath(g, s);
// Decides whether the existing file is copied in first. These modes start from an empty file,
// other inserts append only when the table exists, and UPDATE or DELETE always read.
if (StringUtil2.ArrayContains(new System.String[] {"Overwrite", "Batch", "FilePerBatch", "Create"}, t, true)) {p = false;} else {p = j;}
} else {
if (!j) {
				throw ErrorFactory.CreateException("ListTables", "A table could not be found that matches {0}.", new System.Object[] { e});
			}
EvdeFen.Sql.TableInfo u=i.GetTable(e);
n = StringUtil2.Coalesce(u.GetExtraInfo("other:uri"), u.GetExtraInfo("other:absolutepath"));
p=true;
}
// A target with no extension gets the subclass's one, e.g. "orders" becomes "orders.csv" when
// GetFileExtension returns "csv".
if (StringUtil2.IsBlank(StringUtil2.GetFileExtension(n))) {
n = n + "." + GetFileExtension();
}
string q=null;
StorageBase r=null;
try {
q = StringUtil2.GetUniqueFilename(StringUtil2.GetTempFolder(), StringUtil2.GetBaseFilename(n)) + "_" + StringUtil2.NewUuid();
IDataStream w=StreamSourceFactory.OpenSource(q, true);
ConnectionContext x=new ConnectionContext(a, l, n);
x.SetOutputStream(w);
r=ConnectionFactory.GetInstance().CreateStorage(x);
StorageItem y=new StorageItem(x.GetConnectionType(), x.GetPath());
try {
if (p) {
r.Read(y);
}
}
finally {
// Closed before the operation runs, so the temp file already holds the whole copied content.
w.Close();
}
l.SetAttr("URI", q);
if (c.GetStatementType() != EvdeFen.Sql.StatementType.INSERT) l.SetAttr("InputStreamURI", q);
l.SetAttr("OutputStreamURI", q);
l.SetAttr("GetUriFromTableInfo","false");
l.SetAttr("ConnectionType","local");
a.Call(GetOperation(c.GetStatementType()), l);
BinaryInputStream z=new BinaryInputStream(q);
try {
r.Write(y, z);
}
finally {
z.Close();
}
}
catch (Exception ab) {
System.String aa=StringUtil2.GetExceptionMessage(ab);
if (b.GetLogger() != null) {
			b.GetLogger().Log(3, LogCategory.Unspecified.WithMessage("500"), aa);
		}
// With a SELECT subquery the error is returned as result rows instead of being thrown.
if (ProviderUtilities.HasSelectSubquery(c.GetStatement())) {
					WriteErrorResults(a, aa);
				} else {
					throw new MelmeTro.MIRORELException("", aa);
				}
}
finally {
// Runs after success and failure alike, so the storage is always closed and any temp file deleted.
if (r != null) {
r.Close();
}
if (q != null) {
StringUtil2.DeleteFile(q);
}
}
}
else {
// Other URIs skip the temp copy, and the original input item goes to the operation.
a.Call(GetOperation(c.GetStatementType()), a.GetInputItem());
}
}

public System.String Info() {
return null;
}

/// <summary>
/// Returns null for any statement type other than INSERT, UPDATE or DELETE.
/// </summary>
private MelmeTro.MIRORELOperation GetOperation(EvdeFen.Sql.StatementType a) {
StatementType statementType = a;
switch (statementType) {
case  StatementType.INSERT :
return GetInsertOperation();
case  StatementType.UPDATE :
return GetUpdateOperation();
case  StatementType.DELETE :
return GetDeleteOperation();
default :
return null;
}
}

/// <summary>
/// Writes one failure row per row in the statement's table: AffectedRows "0", Success "false",
/// ErrorMessage set to the message, other columns null. The cache table is flushed once per row
/// first, and any failure is rethrown wrapped.
/// </summary>
private static void WriteErrorResults(MelmeTro.MIRORELContext a, System.String b) {
try {
BulkRowsManager d = ((IConnection) a.GetObject("connection")).GetBulkRowsManager();
EvdeFen.Sql.SqlParser e = (EvdeFen.Sql.SqlParser) a.GetObject("query");
string g = StringUtil2.Coalesce(ProviderUtilities.GetStatementTableName(e.GetStatement()), e.GetStatement().GetTableName());
int i = d.GetRowSource(EvdeFen.Sql.SqlTable.CreateBuilder(g).Build()).GetRowCount();
if (i > 0) {
ColumnInfoWriter j = d.GetCacheTable();
ItemList<ColumnInfo> l = d.GetResultColumns();
ItemList2 n = new ItemList2(l.Size());
for (int p = 0; p < i; p++) {
j.Flush();
}
using (ItemEnumerator<ColumnInfo> columns = l.GetEnumerator())
{while(columns.MoveNext()) {
string r=columns.Current.GetColumnName();
string s = null;
if (r.Equals("AffectedRows")) {
s = "0";
} else if (r.Equals("Success")) {
s = "false";
} else if (r.Equals("ErrorMessage")) {
s = b;
}
n.Add(s);
}}
for (int t = 0; t < i; t++) {
j.WriteItem(n);
}
}
}
catch (Exception u){
throw new MelmeTro.MIRORELException("", ErrorText.GetMessage(u), u);
}
}



        protected HttpAdoOperation() {}
    }
}
