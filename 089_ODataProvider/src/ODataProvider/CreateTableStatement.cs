/*
 * Runs CREATE TABLE in one of two ways: as a normal data statement, or, when the
 * GenerateSchemaFiles connection property selects OnCreate, by filling a template entry with the
 * parsed table and column definitions. OnPreValidate chooses between the two paths and stores the
 * choice in generateSchemaFile, so it has to run before ExecuteStatement. Either path can then
 * reset the schema cache when ResetSchemaCacheOnDDL is set, logging failures rather than throwing
 * them. The EntityProvider used for the schema-file path is created once per statement and reused.
 */
using System;
using System.Reflection;
using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class CreateTableStatement : StatementBase {

  /// <summary>
  /// Created on first use by GetEntityProvider and kept for the lifetime of this statement.
  /// </summary>
  private EntityProvider entityProvider;

  /// <summary>
  /// Set by OnPreValidate. When true, ExecuteStatement writes a schema file instead of executing
  /// against the data source.
  /// </summary>
  private bool generateSchemaFile;

  protected internal override IResultSet ExecuteStatement() {
    SQLQuery query = new SQLQuery(Parser, Options);
    IResultSet result;
    if (generateSchemaFile) {
      result = CreateSchemaFile();
    }
    else {
      IDataAccess dataAccess = GetDataAccess();
      Statement = CreateDataStatement(dataAccess, query);
      result = GetDataAccess().ExecuteQuery(Statement, Parameters, AttemptCount);
    }
    if (ParentConnection.Vb(DbOptions.ResetSchemaCacheOnDDL, false)) {
      try {
        this.ResetSchemaCache();
      }
      catch (Exception ex) {
        ParentConnection.D(3, LogModules.vS, "Resetting cache in CREATE TABLE statement is failed. Error: " + StringUtil.CJ(ex));
      }
    }
    return result;
  }

  protected internal override void OnPreValidate() {
    base.OnPreValidate();
    if (IsInitialized && !ParentConnection.me(ProviderFeature.w)) {
      throw ErrorFactory.N("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new Object[]{"CREATE"});
    }
    String setting = ParentConnection.GetConnectionProperty("GenerateSchemaFiles");
    bool ignore = ParentConnection.Vr("_ignore_generateschemafiles", false);
    // The schema-file path needs two things: the property must compare with OnCreate through
    // StringUtil.Tw, and _ignore_generateschemafiles must be false. For example,
    // GenerateSchemaFiles=OnCreate with the flag unset selects it.
    generateSchemaFile = StringUtil.Tw("OnCreate", setting) && !ignore;
    // Choosing the schema-file path adds a second feature check, on ProviderFeature.g, and reports
    // its failure as a CREATE SCHEMA operation.
    if (generateSchemaFile && IsInitialized && !ParentConnection.me(ProviderFeature.g)) {
      throw ErrorFactory.N("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new Object[]{"CREATE SCHEMA"});
    }
  }

  private IResultSet CreateSchemaFile() {
    SqlCreateTableStatement create = Parser.GetCreateTable();
    SqlCollection<SqlColumnDefinition> definitions = create.GetColumnDefinitions();
    EntityProvider provider = GetEntityProvider();
    ResourceLocation location = provider.ResolveLocation("CreateUserTable.mirorel");
    // If the "CreateUserTable.mirorel" resource isn't found, nothing is written and an empty result is
    // still returned.
    if (location != null) {
      PendingChangeSet changes = new PendingChangeSet();
      IStreamContext context = provider.ExecuteStatement(null, changes);
      ODataEntryDocument entry = ((ODataEntryReader)context.pe()).K();
      SqlTable table = create.GetTable();
      entry.nL("CreateNotExist", create.GetCreateIfNotExists().ToString());
      // Catalog and schema fall back to the connection's own names when the statement leaves them
      // empty as judged by StringUtil.Nm. For example, CREATE TABLE T uses the connection's
      // catalog and schema.
      if(StringUtil.Nm(table.GetCatalog())) {
        entry.nL("CatalogName", ParentConnection.GetCatalogName());
      }
      else {
        entry.nL("CatalogName", table.GetCatalog());
      }
      if(StringUtil.Nm(table.GetSchema())) {
        entry.nL("SchemaName", ParentConnection.GetSchemaName());
      }
      else {
        entry.nL("SchemaName", table.GetSchema());
      }
      entry.nL("TableName", table.GetName());
      // Every column attribute is written with the loop index i, so the attribute lists stay
      // aligned by column position. A missing scale is written as an empty string.
      for(int i = 0; i < definitions.Size(); i++) {
        SqlColumnDefinition definition = definitions.Get(i);
        entry.qa("ColumnNames#", definition.ColumnName, i);
        entry.qa("ColumnDataTypes#", definition.DataType, i);
        entry.qa("ColumnSizes#", definition.ColumnSize, i);
        entry.qa("ColumnScales#", (definition.Scale != null) ? definition.Scale : "", i);
        entry.qa("ColumnIsKeys#", definition.IsKey + "", i);
        entry.qa("ColumnIsNulls#", definition.IsNullable + "", i);
        entry.qa("ColumnDefaults#", definition.DefaultValue, i);
        entry.qa("ColumnAutoIncrements#", definition.AutoIncrement, i);
      }
      entry.nL("location", ParentConnection.Qu());
      // Pending rows are taken from the change set only after CacheResourceStream, so that call
      // must come first.
      provider.CacheResourceStream(context, location);
      ItemList2<DataRow2> results = changes.TakePending();
      int affectedTables = 0;
      // AffectedTables is read only from the first pending row, with 0 passed to StringUtil.Tk as
      // the fallback. Ox receives the statement's raw catalog and schema, not the fallback names
      // written above.
      if (results.Ux() > 0) {
        affectedTables = StringUtil.Tk(results.VI(0).Dq("AffectedTables"), 0);
      }
      if (affectedTables > 0) {
        ParentConnection.Ox(table.GetCatalog(), table.GetSchema(), table.GetName());
      }
    }
    // The same H(0) result is returned whether or not anything was written.
    return (new ResultFactory(ParentConnection, null)).H(0).W();
  }

  private EntityProvider GetEntityProvider() {
    if(entityProvider == null) {
      entityProvider = new EntityProvider(Session, GetDataAccess());
    }
    return entityProvider;
  }
}
}
