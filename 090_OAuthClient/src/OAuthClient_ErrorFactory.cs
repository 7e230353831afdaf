/*
 * Wraps a downstream data-access layer so that credentials are synced before metadata, query and
 * connection calls, and the call is retried when StringUtil2.Em matches its MIRORELException
 * against QpX. Credentials are read from and written back to a shared store under a process-wide
 * lock and a store lease. The token state comes from the persisted token, its lifetime and the
 * time it was requested. A paged reader fans follow-up page requests out to a parallel job queue
 * and hands pages back through a shared buffer until every queued job has completed. A second
 * proxy forwards calls to an inner data-access object, and two comparers order items by Category
 * then Name, or by ColumnName.
 */
using System;
using System.Threading;
using System.Resources;
using System.Data.Common;
using System.ComponentModel;
using System.Data.CData.REST;
using EvdeFen.Sql;
using MelmeTro;
using System.Data.CData.REST.Auth.Credentials.OAuth;
using System.Data.CData.REST.Auth.Credentials.Kerberos;
using System.Data.CData.REST.Auth.Credentials.AzureServiceBusSAS;
using System.Data.CData.REST.Auth.Credentials.SAML;
using System.Data.CData.REST.Auth.Credentials.Token;
using System.Data.CData.REST.Auth.Credentials.JWT;
using System.Data.CData.REST.Auth.Credentials.AzureServicePrincipalCert;
using System.Data.CData.REST.Auth.Credentials.AzureServicePrincipalSecret;
using System.Data.CData.REST.Auth.Credentials.AzureManagedServiceIdentity;
namespace OAuthClient{
internal partial class CategoryNameComparer : IndexedList<MelmeTro.MIRORELItem> {
private static string[] PropertyNames;
/// <summary>
/// Orders two items by their Category attribute and, on a tie, by Name, stopping at the first key
/// that differs. For Category "A" vs "A" and Name "b" vs "a", the first pass gives 0 and the second
/// a positive result, so left sorts after right. If either item is null the pair counts as equal.
/// </summary>
public override int sp (MelmeTro.MIRORELItem left, MelmeTro.MIRORELItem right) {
  if(left != null && right != null){
    string[] keys = {"Category", "Name"};
    int result = 0;
    try {
      for (int index = 0; index < keys.Length; index++){
        string leftValue = (string) left.GetAttr(keys[index]);
        string rightValue = (string) right.GetAttr(keys[index]);
        result = leftValue.CompareTo(rightValue);
        if(result != 0){
          break;
        }
      }

    }
    catch(MelmeTro.MIRORELException){

    }

    // A MIRORELException from GetAttr is swallowed, so the result is whatever the keys compared
    // before the failure produced, or 0 if the first key failed.
    return result;
  }

  return 0;
}

/// <summary>
/// The key text is the Name attribute, or an empty string when GetAttr raises MIRORELException.
/// </summary>
protected internal override string nnT (MelmeTro.MIRORELItem item) {
  try {
    return (string) item.GetAttr("Name");

  }
  catch (MelmeTro.MIRORELException) {

  }

  return "";
}

/// <summary>
/// Always throws a MIRORELException with the "SqlException" code; the message template and the
/// index are handed to ErrorFactory.c.
/// </summary>
protected internal override void nns (int index) {
  throw new MelmeTro.MIRORELException ("SqlException", ErrorFactory.c("Invalid porperty index [{0}].", new object[] {index}));}

/// <summary>
/// Same as the index case, but for an unknown property name.
/// </summary>
protected internal override void nnf (string name) {
  throw new MelmeTro.MIRORELException ("SqlException", ErrorFactory.c("Invalid property name '{0}'.", new object[] {name}));}

static CategoryNameComparer () {
  // Eighteen property names, fixed once by the static constructor before the type is first used.
  PropertyNames = new string[] {"Name", "ShortDescription", "Type", "Values", "Default", "Category", "Required", "Value", "IsSessionProperty", "Sensitivity", "PropertyName", "Ordinal", "CatOrdinal", "Hierarchy", "alias", "display", "placeholder", "usercredential"}
  ;}
}

internal partial class CredentialAwareConnection : DataAccessBase2, INextPageWatcher {
//API.
public override bool GetAutoCommit () {
  // Every retrying method in this class follows one pattern. CheckAccess may sync credentials,
  // then the call goes to nextDataAccess. A MIRORELException that StringUtil2.Em matches with QpX,
  // while ius.nQJ(connection) holds, leads to "credentialsexpiresin" being set to "1" through
  // connection.q and the whole method being called again. Any other failure is rethrown unchanged.
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      return nextDataAccess.GetAutoCommit();
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      // If "1" is the expires-in value GetTokenState then sees, lifetime is 1000, and 1000 -
      // elapsed < 10000 holds for any elapsed of zero or more. The state is then Expiring or
      // RefreshNeeded, so the recursive call's sync renews the token unless ReadCredentials first
      // replaces the value from the store.
      connection.q("credentialsexpiresin", "1");
      return GetAutoCommit();
    }
    else {
      throw;
    }
  }

  // With no downstream layer, auto-commit is reported as on.
  return true;
}

public override void SetAutoCommit (bool autoCommit) {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      nextDataAccess.SetAutoCommit(autoCommit);
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      SetAutoCommit(autoCommit);
    }
    else {
      throw;
    }
  }
}

public override void BeginTransaction () {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      nextDataAccess.BeginTransaction();
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      BeginTransaction();
    }
    else {
      throw;
    }
  }
}

public override void CommitTransaction () {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      nextDataAccess.CommitTransaction();
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      CommitTransaction();
    }
    else {
      throw;
    }
  }
}

public override void RollbackTransaction () {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      nextDataAccess.RollbackTransaction();
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      RollbackTransaction();
    }
    else {
      throw;
    }
  }
}

public override int GetIsolationLevel () {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      return nextDataAccess.GetIsolationLevel();
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      return GetIsolationLevel();
    }
    else {
      throw;
    }
  }

  // With no downstream layer the isolation level is reported as -1.
  return -1;
}

public override void SetIsolationLevel (int level) {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      nextDataAccess.SetIsolationLevel(level);
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      SetIsolationLevel(level);
    }
    else {
      throw;
    }
  }
}
/// <summary>
/// Reset has no effect here and is not forwarded.
/// </summary>
public override void Reset () {}

/// <summary>
/// Catalog and schema listing go downstream without the retry wrapper, so a QpX-matched failure
/// here propagates; with no downstream layer an empty array is returned.
/// </summary>
public override EvdeFen.Sql.CatalogInfo[] GetCatalogs () {
  CheckAccess(AccessKind.Metadata);
  if(nextDataAccess != null){
    return nextDataAccess.GetCatalogs();
  }

  return new EvdeFen.Sql.CatalogInfo [0];
}

public override EvdeFen.Sql.SchemaInfo[] GetSchemas (string catalog) {
  CheckAccess(AccessKind.Metadata);
  if(nextDataAccess != null){
    return nextDataAccess.GetSchemas(catalog);
  }

  return new EvdeFen.Sql.SchemaInfo [0];
}

public override EvdeFen.Sql.TableInfo[] GetTables (string catalog, string schema, string table, string[] type) {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      return nextDataAccess.GetTables(catalog, schema, table, type);
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      return GetTables(catalog, schema, table, type);
    }
    else {
      throw;
    }
  }

  return new EvdeFen.Sql.TableInfo [0];
}

public override EvdeFen.Sql.ColumnInfo[] GetColumns (string catalog, string schema, string table, string name) {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      return nextDataAccess.GetColumns(catalog, schema, table, name);
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      return GetColumns(catalog, schema, table, name);
    }
    else {
      throw;
    }
  }

  return new EvdeFen.Sql.ColumnInfo [0];
}

/// <summary>
/// Primary and foreign key lookups skip CheckAccess and the retry. They return null rather than an
/// empty array when nothing is downstream, so callers must test for null.
/// </summary>
public override EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys (string catalog, string schema, string table) {
  if(nextDataAccess != null){
    return nextDataAccess.GetPrimaryKeys(catalog, schema, table);
  }

  return null;
}

public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys (string catalog, string schema, string table, int direction) {
  if(nextDataAccess != null){
    return nextDataAccess.GetForeignKeys(catalog, schema, table, direction);
  }

  return null;
}

public override EvdeFen.Sql.IndexInfo[] GetIndexes (string catalog, string schema, string table) {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      return nextDataAccess.GetIndexes(catalog, schema, table);
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      return GetIndexes(catalog, schema, table);
    }
    else {
      throw;
    }
  }

  return new EvdeFen.Sql.IndexInfo [0];
}

public override EvdeFen.Sql.SpInfo[] GetProcedures (string catalog, string schema, string name) {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      return nextDataAccess.GetProcedures(catalog, schema, name);
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      return GetProcedures(catalog, schema, name);
    }
    else {
      throw;
    }
  }

  return new EvdeFen.Sql.SpInfo [0];
}

public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters (string catalog, string schema, string procedureName) {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      return nextDataAccess.GetProcedureParameters(catalog, schema, procedureName);
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      return GetProcedureParameters(catalog, schema, procedureName);
    }
    else {
      throw;
    }
  }

  return new EvdeFen.Sql.SpParameterInfo [0];
}

public override EvdeFen.Sql.SpInfo[] GetFunctions (string catalog, string schema, string name) {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      return nextDataAccess.GetFunctions(catalog, schema, name);
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      return GetFunctions(catalog, schema, name);
    }
    else {
      throw;
    }
  }

  return new EvdeFen.Sql.SpInfo [0];
}

public override EvdeFen.Sql.SpParameterInfo[] GetFunctionParameters (string catalog, string schema, string name) {
  CheckAccess(AccessKind.Metadata);
  try {
    if(nextDataAccess != null){
      return nextDataAccess.GetFunctionParameters(catalog, schema, name);
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      return GetFunctionParameters(catalog, schema, name);
    }
    else {
      throw;
    }
  }

  return new EvdeFen.Sql.SpParameterInfo [0];
}

public override EvdeFen.Sql.IResultSet ExecuteQuery (EvdeFen.Sql.IDataStatement stmt, EvdeFen.Sql.QueryParameterCollection paras, int timeout) {
  CheckAccess(AccessKind.Query);
  try {
    if(nextDataAccess != null){
      EvdeFen.Sql.IResultSet resultSet = nextDataAccess.ExecuteQuery(stmt, paras, timeout);
      // Registering this object as a next-page watcher makes OnNextPage run for further pages of
      // the result, so a long read re-syncs credentials between pages rather than only at query
      // start.
      resultSet.AddNextPageWatcher(this);
      return resultSet;
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      return ExecuteQuery(stmt, paras, timeout);
    }
    else {
      throw;
    }
  }

  // Null, not an empty result, when there is no downstream layer.
  return null;
}

/// <summary>
/// Returns ius.nQJ(connection); CheckAccess and EnsureCredentials use it as the gate for syncing
/// credentials.
/// </summary>
protected internal virtual bool GetSchemaFileLocator () {
  return ius.nQJ(connection);
}

public override void TestConnection () {
  // A connection test counts as Query access, so the sync runs here just as for ExecuteQuery.
  CheckAccess(AccessKind.Query);
  try {
    if(nextDataAccess != null){
      nextDataAccess.TestConnection();
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      TestConnection();
    }
    else {
      throw;
    }
  }
}

public override void Connect () {
  // Connect syncs through EnsureCredentials, which has no access kind to exempt, before opening
  // the downstream connection.
  EnsureCredentials();
  try {
    if(nextDataAccess != null){
      nextDataAccess.Connect();
    }
  }
  catch(MelmeTro.MIRORELException ex) {
    if(StringUtil2.Em(ex, typeof(QpX)) && ius.nQJ(connection)){
      connection.q("credentialsexpiresin", "1");
      Connect();
    }
    else {
      throw;
    }
  }
}

/// <summary>
/// Disconnect neither syncs credentials nor retries.
/// </summary>
public override void Disconnect () {
  if(nextDataAccess != null){
    nextDataAccess.Disconnect();
  }
}

public void EnsureCredentials () {
  if(GetSchemaFileLocator()){
    SyncCredentials();
  }
}

/// <summary>
/// The base handler runs first, then credentials are synced when ius.nQJ(connection) holds.
/// </summary>
public override void OnNextPage (object page) {
  base.OnNextPage(page);
  if(ius.nQJ(connection)){
    SyncCredentials();
  }
}

public void OnPageEnd (EvdeFen.Sql.PageInfo pageInfo) {}
/// <summary>
/// Both locks are shared by all instances. syncLock serializes SyncCredentials across every
/// connection in the process, and sleepLock is the object handed to StringUtil2.c during the lease
/// wait.
/// </summary>
internal static object sleepLock;
internal static object syncLock;
/// <summary>
/// Internal access skips the sync. RunTokenOperation issues its token request with
/// AccessKind.Internal, so that request does not start a nested sync through this check.
/// </summary>
public void CheckAccess (AccessKind kind) {
  if (kind != AccessKind.Internal && GetSchemaFileLocator()) {
    SyncCredentials();
  }
}

/// <summary>
/// Loads the stored credentials text and decrypts it with the OAuthEncryptKey property through
/// OAuthHandler.DecryptSettings. Every resulting key and value is copied onto the connection with
/// connection.q. Nothing happens when the store is null or store.nmK("credentials") is false.
/// </summary>
private void ReadCredentials (IDataValueProvider store) {
  if (store == null || !store.nmK("credentials")) {
    return;
  }

  string text = null;
  try {
    long readStart = BufferCopy.V();
    text = store.nmR("credentials");
    long readEnd = BufferCopy.V();
    // The difference between the two BufferCopy.V() readings is logged at level 4 as the read's
    // duration in milliseconds.
    connection.O(4, LogCategory.AuthMessage, "readToken operation took {0} ms", new object[] {(readEnd - readStart)});
  }
  catch (Exception ex) {
    // Read errors become a CredentialFileException only when this.h is set. Otherwise they are
    // dropped, text stays null, and the decrypt step below depends on StringUtil2.Tk(text).
    if (this.h){
      throw ErrorFactory.q("CredentialFileException", "An error was encountered when reading the credentials file: [{0}]", ex, new object[] { StringUtil2.wZ(ex) });
    }
  }

  if (!StringUtil2.Tk(text)) {
    string encryptKey = GetPropertyValue("OAuthEncryptKey");
    string[] extra = new string[1];
    VariableDictionary<string, string> values = OAuthHandler.DecryptSettings(text, encryptKey, extra);
    AttributeEnumerator keys = values.W();
    while (keys.nwb()) {
      string key = (string) keys.nwm();
      connection.q(key, values.N(key));
    }
  }
}

/// <summary>
/// Writes the current credential properties back to the store. They are encrypted when this.k is
/// set or when StringUtil2.Tk(encryptKey) is false.
/// </summary>
private void WriteCredentials (IDataValueProvider store) {
  if (store == null || !store.nmK("credentials")) {
    return;
  }

  string encryptKey = GetPropertyValue("OAuthEncryptKey");
  Encryptor encryptor = null;
  if (this.k || !StringUtil2.Tk(encryptKey)) {
    encryptor = OAuthHandler.CreateEncryptor("AES256PKNEW", encryptKey);
  }

  string text = BuildCredentialsText();
  if (encryptor != null) {
    try {
      // The stored form is "encrypted:", the algorithm name, a colon, then the ciphertext.
      text = "encrypted:" + encryptor.GetAlgorithmName() + ":" + encryptor.EncryptText(text);
    }
    finally {
      // ClearKeys sits in finally, so key material is cleared even when EncryptText throws.
      encryptor.ClearKeys();
    }

  }

  try {
    // An empty text is not written, which leaves the stored entry unchanged; with an encryptor the
    // prefix makes the text non-empty.
    if (text.Length > 0) {
      long writeStart = BufferCopy.V();
      store.fK("credentials", text);
      long writeEnd = BufferCopy.V();
      connection.O(4, LogCategory.AuthMessage, "writeToken operation took {0} ms", new object[] {(writeEnd - writeStart)});
    }
  }
  catch (Exception ex) {
    // Write failures follow the same this.h rule as reads.
    if (this.h){
      throw ErrorFactory.q("CredentialFileException", "An error was encountered when writing the credentials file to disk: [{0}]", ex, new object[] { StringUtil2.wZ(ex) });
    }
  }
}

/// <summary>
/// Builds one key=value line, ended by Environment.NewLine, for each key in credentialKeys. A key
/// is left out when its property value is flagged by StringUtil2.Tk.
/// </summary>
private string BuildCredentialsText () {
  TextBuilder2 builder = new TextBuilder2();
  string newLine = Environment.NewLine;
  AttributeEnumerator keys = credentialKeys.W();
  while (keys.nwb()) {
    string key = (string) keys.nwm();
    if (!StringUtil2.Tk(GetPropertyValue(key))) {
      builder.nwd(key).nwd("=").nwd(GetPropertyValue(key)).nwd(newLine);
    }
  }

  return builder.ToString();
}

/// <summary>
/// Reads the store and derives the token state. When the state is not Active, it renews the token,
/// under a store lease when a store exists. It then copies the persisted token's pairs onto the
/// connection. Because syncLock is static, only one connection in the process syncs at a time.
/// </summary>
public void SyncCredentials () {
  lock(syncLock) {
    IDataValueProvider store = connection.q();
    ReadCredentials(store);
    ConnectionState2 state = GetTokenState();
    if(state != ConnectionState2.Active) {
      // Without a usable store there is nothing to lease, so renewal happens directly.
      if(store == null || !store.nmK("credentials")){
        RenewCredentials(state, store);
        return;
      }
      // connection.gS() times 1000 is the lease timeout passed to store.fR.
      // CredentialFileLeaseTime goes through StringUtil2.kW with 2000 to give leaseWait.
      int leaseTimeout = connection.gS() * 1000;
      int leaseWait = StringUtil2.kW(GetPropertyValue("CredentialFileLeaseTime"), 2000);
      long lockStart = BufferCopy.V();
      store.fR("credentials", leaseTimeout);
      long lockEnd = BufferCopy.V();
      connection.O(4, LogCategory.AuthMessage, "acquireLock operation took {0} ms", new object[] {(lockEnd - lockStart)});
      try {
        //Double check after lease lock
        ReadCredentials(store);
        // The state is derived again after the lease is taken, because the store was just re-read.
        // Another lease holder may have stored fresh credentials in the meantime.
        state = GetTokenState();
        if(state == ConnectionState2.Expiring || state == ConnectionState2.Missing) {
          // For Expiring or Missing, the lease is held for leaseWait before renewing, with
          // StringUtil2.c called with sleepLock and 50 on each pass. A leaseWait of zero or less
          // skips the wait, and the state is not read again after waiting.
          if(leaseWait > 0) {
            long waitStart = BufferCopy.V();
            while(BufferCopy.V() - waitStart < leaseWait) {
              StringUtil2.c(sleepLock, 50, true);
            }
          }

        }

        // A Missing state still reaches RenewCredentials, which returns without requesting or
        // writing anything.
        if(state != ConnectionState2.Active) {
          RenewCredentials(state, store);
        }
      }
      finally {
        // The lease is released in finally, so a failed renewal does not leave the credentials
        // entry held.
        long releaseStart = BufferCopy.V();
        store.nmv("credentials");
        long releaseEnd = BufferCopy.V();
        connection.O(4, LogCategory.AuthMessage, "releaseLock operation took {0} ms", new object[] {(releaseEnd - releaseStart)});
      }

    }

    // The persisted token is a ';'-separated list of name=value pairs, each passed to
    // connection.q. pair.IndexOf('=') finds the first '=', so for "b=x=y" the split point is index
    // 1 and the later '=' stays on the value side. This step runs whether or not a renewal
    // happened.
    string token = GetPropertyValue("_persist_credentialstoken");
    if (token.Length > 0) {
      string[] pairs = StringUtil2.EK(token, true, ';');
      foreach(string pair in pairs){
        string name = StringHelper.S(pair, 0, pair.IndexOf('='));
        string value = StringHelper.S(pair, pair.IndexOf('=') + 1);
        connection.q(name, value);
      }

    }
  }
}

/// <summary>
/// Absent asks for a new token. RefreshNeeded and Expiring refresh when ius.zn() returns an
/// operation, and otherwise ask for a new token. Missing returns before anything is written; every
/// other path then writes the credentials back to the store.
/// </summary>
private void RenewCredentials (ConnectionState2 state, IDataValueProvider store) {
  if (state == ConnectionState2.Absent) {
    RequestNewToken();
  }
  else if (state == ConnectionState2.RefreshNeeded || state == ConnectionState2.Expiring) {
    if (ius.zn() != null) {
      RefreshToken();
    }
    else {
      RequestNewToken();
    }
  }
  else if (state == ConnectionState2.Missing) {
    return;
  }

  WriteCredentials(store);
}


internal static VariableDictionary<string, string> tokenKeys;
/// <summary>
/// A failed refresh is logged through connection.bT and at level 1, then replaced by a request for
/// a new token; failures of that request propagate.
/// </summary>
private void RefreshToken () {
  try {
    RequestRefreshToken();
  }
  catch (Exception ex) {
    connection.bT(ex, 1);
    connection.O(1, LogCategory.AuthMessage, "Failed refreshing access token, attempting to get a new token.");
    RequestNewToken();
  }
}

private string GetPersistedToken () {
  return GetPropertyValue("_persist_credentialstoken");
}

/// <summary>
/// Falls back to the persisted _persist_expiresin value when credentialsexpiresin is empty, and
/// passes that value to connection.q under credentialsexpiresin.
/// </summary>
private string GetExpiresIn () {
  string expiresIn = GetPropertyValue("credentialsexpiresin");
  if (expiresIn.Length <= 0) {
    expiresIn = GetPropertyValue("_persist_expiresin");
    connection.q("credentialsexpiresin", expiresIn);
  }

  return expiresIn;
}

/// <summary>
/// Maps a missing connection property to an empty string, so callers can read Length without a null
/// check.
/// </summary>
private string GetPropertyValue (string name) {
  string value = connection.GetConnectionProperty(name);
  if (value != null) {
    return value;
  }

  return "";
}

/// <summary>
/// ius.zQ() supplies the operation for a new token and ius.zn() the one for a refresh.
/// </summary>
private void RequestNewToken () {
  RunTokenOperation(ius.zQ());
}

private void RequestRefreshToken () {
  RunTokenOperation(ius.zn());
}

private void RunTokenOperation (MelmeTro.MIRORELOperation operation) {
  ItemList<MelmeTro.MIRORELItem> items = null;
  // The timestamp is set before the request is sent, so the lifetime counted in GetTokenState
  // starts at request time. The token therefore looks due slightly early rather than late.
  connection.SetConnectionProperty("_persist_credentials_timestamp", (BufferCopy.V()) + "");
  items = ExecuteRequest(null, null, null, 0, operation, new HeaderCollection(), 0, AccessKind.Internal);
  // Only the first returned item is applied, and only when items.yC() is above zero.
  if (items.yC() > 0) {
    ApplyTokenResult(items.bf(0));
  }
}

/// <summary>
/// In credentialKeys, each key names the connection setting and each value names the attribute read
/// from the result item. A value that passes the Tk check goes to connection.q under the key. It
/// also goes under the attribute name, except for credentialstoken, whose ';'-separated name=value
/// pairs are passed one by one instead.
/// </summary>
private void ApplyTokenResult (MelmeTro.MIRORELItem item) {
  AttributeEnumerator keys = credentialKeys.W();
  while (keys.nwb()) {
    string key = (string) keys.nwm();
    string attribute = credentialKeys.N(key);
    string value = item.GetAttr(attribute);
    if (!StringUtil2.Tk(value)) {
      connection.q(key, value);
      if (!"credentialstoken".Equals(attribute)) {
        connection.q(attribute, value);
      }
      else {
        string[] pairs = StringUtil2.EK(value, true, ';');
        foreach(string pair in pairs){
          string name = StringHelper.S(pair, 0, pair.IndexOf('='));
          string pairValue = StringHelper.S(pair, pair.IndexOf('=') + 1);
          connection.q(name, pairValue);
        }

      }
    }
  }
}

/// <summary>
/// Uses connection properties only. The state is Absent without a persisted token, Missing when the
/// lifetime or the request timestamp is empty, and Active for a lifetime of -1. Non-numeric values
/// make long.Parse throw FormatException.
/// </summary>
protected internal virtual ConnectionState2 GetTokenState () {
  if (GetPersistedToken().Length <= 0) {
    return ConnectionState2.Absent;
  }

  string expiresIn = GetExpiresIn();
  string timestamp = GetPropertyValue("_persist_credentials_timestamp");
  if (expiresIn.Length <= 0 || timestamp.Length <= 0) {
    return ConnectionState2.Missing;
  }

  long expiresSeconds = long.Parse(expiresIn);
  if (expiresSeconds == -1) {
    return ConnectionState2.Active;
  }

  long issuedAt = long.Parse(timestamp);
  // elapsed is compared with lifetime, which is expiresSeconds times 1000, so both are in the same
  // units.
  long elapsed = BufferCopy.V() - issuedAt;
  long lifetime = expiresSeconds * 1000;
  // With expiresIn 3600, lifetime is 3,600,000. At elapsed 3,300,000 the 90% mark of 3,240,000 is
  // passed but lifetime + 2000 (3,602,000) is not, so the state is Expiring; from 3,602,000 on it
  // is RefreshNeeded. With expiresIn 5, lifetime 5000 minus any elapsed is below 10000, so such a
  // token is Expiring from the start.
  if (elapsed > lifetime * .9 || lifetime - elapsed < 10000) {
    if (elapsed >= lifetime + 2000) {
      return ConnectionState2.RefreshNeeded;
    }

    return ConnectionState2.Expiring;
  }

  return ConnectionState2.Active;
}

static CredentialAwareConnection () {
  // The locks and tokenKeys are created once per process, before any instance runs.
  sleepLock = new object();
  tokenKeys = new VariableDictionary<string, string>();
  syncLock = new object();
}
}

internal partial class PagedQueryReader : PageProvider, IJobListener {
/// <summary>
/// Places the next buffered page in currentPage and returns true, polling the buffer until a page
/// arrives or every queued job has completed. A failure recorded by SinkText, StartQuery or
/// OnJobFailed is rethrown here on the consumer's thread. Before StartJobs creates the queue there
/// are no more pages.
/// </summary>
public override bool HasMorePages () {
  if (pageQueue == null) {
    return false;
  }

  if (lastError == null) {
  }
  else {
    throw lastError;
  }

  bool allCompleted = false;
  long readStart;
  if(base.provider != null){
    int sequence = pageBuffer.GetReadSequence();
    // For the log: with pageSize 50, read sequence 123 gives in-page index 23 and page number 2.
    int pageIndex = sequence % pageSize;
    int pageNumber = sequence / pageSize;
    base.provider.O(2, LogCategory.ExecPage, "[Read] prepare read page [{0}, {1}/{2}].)", new object[] {sequence, pageIndex, pageNumber});
  }

  readStart = BufferCopy.V();
  do {
    // Every pass hands ReadPage the time at which this wait started.
    currentPage = pageBuffer.ReadPage(readStart);
    if (currentPage == null) {
      // The end of data requires completedJobs, which OnJobCompleted increments, to equal the
      // number of queued jobs.
      if (completedJobs == pendingJobs.yC()) {
        base.provider.O(2, LogCategory.SqlTransaction, "All the query job completed. Jobs count [{0}]", new object[] { pendingJobs.yC() });

        allCompleted = true;
        break;
      }

      // Between polls, ThreadWaiter.H is called with jdf and 20 while jdf is locked.
      lock (jdf) {
        ThreadWaiter.H(jdf, 20);
      }

    }
  }  while (currentPage == null);
  if (currentPage == null) {
    if (allCompleted) {
      // Once every job is done, pageQueue.r() is called before the end is reported.
      pageQueue.r();
    }

    return false;
  }

  // rowsRead grows by each page's yC() and is what GetPageToken turns into the page token.
  rowsRead += currentPage.yC();
  return true;
}

public override string GetPageToken () {
  return StringUtil2.TE(rowsRead);
}

/// <summary>
/// The first fetch starts the jobs and returns the page produced by the initial row source. Later
/// fetches return the page that HasMorePages placed in currentPage.
/// </summary>
protected internal override ItemList<MIRORELItem> FetchPage () {
  if (pageQueue == null) {
    StartJobs();
  }

  return currentPage;
}

/// <summary>
/// Each next-page token becomes a job: a copy of the input item made by StringUtil2.Ji, with
/// rows@next set to the token, wrapped in a RetryExecutor and queued. Errors are kept in lastError
/// for HasMorePages rather than thrown here.
/// </summary>
public override void SinkText (string pageToken) {
  try {
    MIRORELItem item = context.CreateItem();
    StringUtil2.Ji(context.GetInputItem(), item, false);
    item.SetAttr("rows@next", pageToken);
    RetryExecutor job = new RetryExecutor(pageToken, item);
    EnqueueJob(job);
  }
  catch (Exception e) {
    lastError = e;
  }
}

internal static string chunkBufferKey;
/// <summary>
/// The job list is created on first use; StartJobs builds the parallel machinery only when it is
/// non-null.
/// </summary>
public void EnqueueJob (RetryExecutor job) {
  if (pendingJobs == null) {
    pendingJobs = new ItemList<IRowSourceNamed>();
  }

  pendingJobs.Add(job);
}

/// <summary>
/// Tears down the queue and the buffer and sets both to null, so the next FetchPage runs StartJobs
/// again.
/// </summary>
public override void ResetPage () {
  if (pageQueue != null) {
    pageQueue.r();
    pageQueue = null;
  }

  if (pageBuffer != null) {
    pageBuffer.Clear();
    pageBuffer = null;
    base.provider.O(2, LogCategory.SqlMessage, "Parallel page provider closed.");
  }
}

private void StartJobs () {
  // startTime is set only on the first start. The first page then runs synchronously through the
  // row source.
  if(startTime == 0) {
    startTime = BufferCopy.V();
  }

  IRowSource rowSource = requestSettings.P(context, state, base.parameters);
  PageProvider.RunAndCheck(base.provider, rowSource);
  currentPage = rowSource.GetRowSourceItems();
  if (pendingJobs != null) {
    // PageBufferSize goes through StringUtil2.kW with 50. ParallelLevel goes through kW with the
    // provider.bL value for DbOptions.ParallelLevel, itself given 2.
    pageSize = StringUtil2.kW(base.provider.GetConnectionProperty("PageBufferSize"), 50);
    int parallelLevel = StringUtil2.kW(base.provider.GetConnectionProperty("ParallelLevel"), base.provider.bL(EvdeFen.Sql.DbOptions.ParallelLevel, 2));
    int readMode = 2;
    StateStore stateStore = (StateStore) context.GetObject("statestore");
    EvdeFen.Sql.SqlQueryStatement select = query.GetQuery().GetSelect();
    // A query with an ORDER BY switches the buffer to read mode 1 instead of 2.
    if (select != null && select.GetOrderBy().Size() > 0) {
      readMode = 1;
    }

    pageQueue = new JobQueue(this, parallelLevel);
    pageBuffer = new PagedResultBuffer(pageSize, readMode, base.provider);
    // StartQuery gives each job's context the same state store object, so the buffer registered
    // here under chunkBufferKey is in the store that every job holds.
    stateStore.fd(chunkBufferKey, pageBuffer);
    for(int index = 0; index < pendingJobs.yC(); index++){
      pageQueue.B(pendingJobs.bf(index));
    }

  }
}

/// <summary>
/// Builds one job's execution state from this reader's state, query, parameters and page mode with
/// Query access, and binds it through MirorelCallBinder. The job's context gets the shared state
/// store and this reader as "pageprovider". jobContext.nbn receives the state even when binding
/// failed, with the error left in lastError.
/// </summary>
public void StartQuery (OAuthClient.ExecutionContext jobContext) {
  ExecutionContext executionState = new ExecutionContext();
  executionState.d = state;
  executionState.jdh = query;
  executionState.jdi = parameters;
  executionState.jdg = pageMode;
  executionState.S = S;
  executionState.y = AccessKind.Query;
  executionState.N = requestSettings.P();
  try {
    MirorelCallBinder binder = new MirorelCallBinder(this.statement, executionState.jdh, executionState.jdi, executionState.jdg, executionState.d, executionState.S, executionState.y, null);
    executionState.e = executionState.N.D(binder, null);
    executionState.e.SetObject("statestore", context.GetObject("statestore"));
    executionState.e.SetObject("pageprovider", this);
  }
  catch (MelmeTro.MIRORELException ex) {
    lastError = ex;
  }

  jobContext.nbn(executionState);
}

public void OnJobsPaused (OAuthClient.ExecutionContext jobContext) {}
public void OnJobsResumed (OAuthClient.ExecutionContext jobContext) {}
public void OnJobStarted (OAuthClient.ExecutionContext jobContext, IRowSourceNamed job) {
  // RetryExecutor jobs are initialized with the provider when they start.
  if (job is RetryExecutor) {
    ((RetryExecutor) job).Initialize(base.provider);
  }
}

public void OnJobCompleted (OAuthClient.ExecutionContext jobContext, IRowSourceNamed job) {
  base.provider.O(2, LogCategory.SqlMessage, "Job [{0}] completed.", new object[] { job.GetRowSourceLabel() });
  // Interlocked.Increment keeps the count exact when completion callbacks from the queue's workers
  // overlap while HasMorePages reads completedJobs.
  Interlocked.Increment(ref completedJobs);
}

public void OnJobFailed (OAuthClient.ExecutionContext jobContext, IRowSourceNamed job, System.Exception error) {
  // Only the latest failure is kept; HasMorePages rethrows it.
  lastError = error;
}


static PagedQueryReader () {
  chunkBufferKey = "chunkbuffer";
}

internal sealed partial class ExecutionContext {
  public ExecutionContext () {}
}
}

internal sealed partial class DataAccessProxy : OAuthHandler, EvdeFen.Sql.IDataAccess {
/// <summary>
/// Each call forwards to innerAccess when it is set. Without it, queries and metadata calls throw a
/// MIRORELException with an empty code and "Feature is not supported.", while setters, transaction
/// calls and CancelQuery do nothing.
/// </summary>
public bool GetAutoCommit () {
  if (innerAccess != null) {
    return innerAccess.GetAutoCommit();
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public void SetAutoCommit (bool autoCommit) {
  if (innerAccess != null) {
    innerAccess.SetAutoCommit(autoCommit);
  }
}

public void BeginTransaction () {
  if (innerAccess != null) {
    innerAccess.BeginTransaction();
  }
}

public void CommitTransaction () {
  if (innerAccess != null) {
    innerAccess.CommitTransaction();
  }
}

public void RollbackTransaction () {
  if (innerAccess != null) {
    innerAccess.RollbackTransaction();
  }
}

/// <summary>
/// Returns the wrapped layer, or null when none is set.
/// </summary>
public EvdeFen.Sql.IDataAccess GetNext () {
  return innerAccess;
}

public int GetIsolationLevel () {
  if (innerAccess != null) {
    return innerAccess.GetIsolationLevel();
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public void SetIsolationLevel (int level) {
  if (innerAccess != null) {
    innerAccess.SetIsolationLevel(level);
  }
}

public void CancelQuery (EvdeFen.Sql.IDataStatement statement) {
  if (innerAccess != null) {
    innerAccess.CancelQuery(statement);
  }
}

public void Reset () {}

public EvdeFen.Sql.CatalogInfo[] GetCatalogs () {
  if (innerAccess != null) {
    return innerAccess.GetCatalogs();
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.SchemaInfo[] GetSchemas (string catalog) {
  if (innerAccess != null) {
    return innerAccess.GetSchemas(catalog);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.TableInfo[] GetTables (string catalog, string schema, string table, string[] types) {
  if (innerAccess != null) {
    return innerAccess.GetTables(catalog, schema, table, types);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.ColumnInfo[] GetColumns (string catalog, string schema, string table, string column) {
  if (innerAccess != null) {
    return innerAccess.GetColumns(catalog, schema, table, column);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys (string catalog, string schema, string table) {
  if (innerAccess != null) {
    return innerAccess.GetPrimaryKeys(catalog, schema, table);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys (string catalog, string schema, string table, int direction) {
  if (innerAccess != null) {
    return innerAccess.GetForeignKeys(catalog, schema, table, direction);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.IndexInfo[] GetIndexes (string catalog, string schema, string table) {
  if (innerAccess != null) {
    return innerAccess.GetIndexes(catalog, schema, table);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.SpInfo[] GetProcedures (string catalog, string schema, string name) {
  if (innerAccess != null) {
    return innerAccess.GetProcedures(catalog, schema, name);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters (string catalog, string schema, string procedureName) {
  if (innerAccess != null) {
    return innerAccess.GetProcedureParameters(catalog, schema, procedureName);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.SpInfo[] GetFunctions (string catalog, string schema, string name) {
  if (innerAccess != null) {
    return innerAccess.GetFunctions(catalog, schema, name);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.SpParameterInfo[] GetFunctionParameters (string catalog, string schema, string name) {
  if (innerAccess != null) {
    return innerAccess.GetFunctionParameters(catalog, schema, name);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.IDataStatement CreateStatement (EvdeFen.Sql.SQLQuery query) {
  if (innerAccess != null) {
    return innerAccess.CreateStatement(query);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.PreparedResult PrepareQuery (EvdeFen.Sql.IDataStatement statement) {
  if (innerAccess != null) {
    return innerAccess.PrepareQuery(statement);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

public EvdeFen.Sql.IResultSet ExecuteQuery (EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int timeout) {
  if (innerAccess != null) {
    return innerAccess.ExecuteQuery(statement, parameters, timeout);
  }

  throw new MelmeTro.MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[] {}));}

/// <summary>
/// Authenticates for Query access, then tests the inner layer. On a MIRORELException that
/// StringUtil2.Em matches with WrapperException while GetInitiateMode() is not 0, it passes
/// "oauthexpiresin" and "1" to Connection.q and tries again. This proxy uses that key, not
/// credentialsexpiresin.
/// </summary>
public void TestConnection () {
  AuthenticateWith(AccessKind.Query);
  try {
    if (innerAccess != null) {
      innerAccess.TestConnection();
    }
  }
  catch (MelmeTro.MIRORELException e) {
    if (StringUtil2.Em(e, typeof(WrapperException)) && this.GetInitiateMode() != 0) {
      this.Connection.q("oauthexpiresin", "1");
      TestConnection();
    }
    else {
      throw;
    }
  }
}

public void Connect () {
  // Authentication begins before the inner connection opens, and unlike TestConnection this call
  // has no retry.
  this.BeginAuthentication();
  if(innerAccess!=null) {
    innerAccess.Connect();
  }
}

public void Disconnect () {
  if (innerAccess != null) {
    innerAccess.Disconnect();
  }
}
}

internal partial class ColumnNameComparer : IndexedList<MelmeTro.MIRORELItem> {
/// <summary>
/// Uses the same ordering pattern as CategoryNameComparer with the single key ColumnName. Null
/// items compare as equal, and a MIRORELException from GetAttr leaves the result at 0.
/// </summary>
public override int sp (MelmeTro.MIRORELItem left, MelmeTro.MIRORELItem right) {
  if(left != null && right != null){
    string[] keys = {"ColumnName"};
    int result = 0;
    try {
      for (int index = 0; index < keys.Length; index++){
        string leftValue = (string) left.GetAttr(keys[index]);
        string rightValue = (string) right.GetAttr(keys[index]);
        result = leftValue.CompareTo(rightValue);
        if(result != 0){
          break;
        }
      }

    }
    catch(MelmeTro.MIRORELException){

    }

    return result;
  }

  return 0;
}

/// <summary>
/// The key text is the ColumnName attribute, or an empty string when GetAttr raises
/// MIRORELException.
/// </summary>
protected internal override string nnT (MelmeTro.MIRORELItem item) {
  try {
    return (string) item.GetAttr("ColumnName");

  }
  catch (MelmeTro.MIRORELException) {

  }

  return "";
}
}
}
