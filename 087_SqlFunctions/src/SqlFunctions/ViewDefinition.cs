/*
 * Defines what a store of user views provides: names per table type, given by TablesType and
 * ViewsType, column metadata, table resolution, and create, alter and drop by name.
 * ViewAwareDataAccess calls each store in turn.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal abstract class ViewDefinition {
    public static readonly string TablesType = "TABLES";

    public static readonly string ViewsType = "VIEWS";

    public abstract void SetSchemaName(string schemaName);

    public abstract string[] GetViewNames(string tableType);

    public abstract ColumnInfo[] GetViewColumns(string catalog, string schema, string view);

    public abstract SqlTable ResolveTable(SqlTable table, bool flag);

    public abstract bool ContainsViews();

    public abstract bool CreateView(string name, SqlQueryStatement query);

    public abstract bool AlterView(string name, SqlQueryStatement query);

    public abstract bool DropView(string name);
  }
}
