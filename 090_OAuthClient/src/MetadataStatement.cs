/*
 * Base for statements answered from built-in metadata rather than a real table. BindTable binds
 * through the base class, records the table, loads its columns through the overridable LoadTables,
 * and builds the push-back statement when there is a select. OpenResultSet builds a one-row result
 * set shaped like the DUAL table and wraps it in a FormulaResultSet that evaluates the select
 * against that row. DUAL column metadata is static and created once under dualColumnsLock.
 */
using System;

using MelmeTro;

using EvdeFen.Sql;

using static EvdeFen.Sql.MetaInfo;

namespace OAuthClient
{
  internal class MetadataStatement : AdoStatement
  {
    /// <summary>
    /// Shared by every instance and filled by the first GetDualColumns call with that caller's
    /// catalog, schema and table. Later calls reuse it whatever arguments they pass.
    /// </summary>
    static private ColumnInfo[] dualColumns = null;

    protected internal SqlTable currentTable;

    public MetadataStatement() : base()
    {
    }
    protected internal override void BindTable()
    {
      base.BindTable();

      // Runs before currentTable is read from F(), so the table comes from the processed
      // statement.
      nnR(w);

      currentTable = F();

      // Catalog and schema are passed as empty strings; only the table name selects what gets
      // loaded.
      R = LoadTables("", "", currentTable.GetName(), null);
      // The push-back statement is built only when StringUtil2.Tk(currentTable.GetName()) is false
      // and the statement has a select.
      if (StringUtil2.Tk(currentTable.GetName()) == false && w.GetSelect() != null)
      {
        // append internal wrapper clauses, prepare for push-back
        o(SqlStatementBuilder.W(w, this));
      }
    }

    protected internal override IResultSet OpenResultSet()
    {
      SqlQueryStatement select = w.GetSelect();

      string alias = (currentTable.HasAlias() ? currentTable.GetAlias() : null);

      ColumnInfoCollection dual = GetDualColumns(null, null, "dual");
      ColumnInfoCollection columns = new ColumnInfoCollection();
      // Each DUAL column is copied with the table alias replaced by the statement's alias when it
      // has one; otherwise the base table name is kept.
      foreach (ColumnInfo column in dual.GetColumnArray())
      {
        // always use the real base table name in this case
        columns.u((ColumnInfo)CreateFrom(
            column.GetOrdinal(),
            column.GetTableName(),
            StringUtil2.Tk(alias) ? column.GetTableName() : alias,
            column.GetColumnName(),
            column.GetColumnName(),
            column));
      }

      ItemList2 row = new ItemList2();
      // The result set holds exactly one row with a single null entry.
      row.Add(null);
      IResultSet rows = new ResultSetFactory(irp, null).S(
          columns.GetColumnArray(), row).H();

      FormulaContext formulaContext = new FormulaContext(irp, null, new ColumnInfo[0]);
      formulaContext.H(DbOptions.SourceResolvesFunctions, "Disable");

      // create wrapper
      FormulaResultSet wrapper = new FormulaResultSet(irp, select, rows);// wrapper metadata IResultSet
      wrapper.SetColumnResolver(new AliasColumnMapper(rows.GetMetadata()));
      wrapper.SetFormulaContext(formulaContext);// for expression analysis
      wrapper.SetUseAliases(false);

      // Prepare runs last, after the resolver, the formula context and the alias setting are in
      // place.
      wrapper.Prepare();// initializing

      return wrapper;
    }

    // internal only
    protected internal virtual VariableDictionary<string, ColumnInfoCollection> LoadTables(string catalog, string schema, string table, ItemList<SqlJoin> joins)
    {
      VariableDictionary<string, ColumnInfoCollection> tables = new VariableDictionary<string, ColumnInfoCollection>();
      // Only a name that passes StringHelper.i against "DUAL" gets an entry, keyed in lower case;
      // any other table yields an empty dictionary.
      if (StringHelper.i(table, "DUAL"))
      {
        tables.S(table.ToLower(), GetDualColumns(catalog, schema, table.ToLower()));
      }
      return tables;
    }
    private ColumnInfoCollection GetDualColumns(string catalog, string schema, string table)
    {
      lock (dualColumnsLock)
      {
        // no need to double proof-read cached metadata,
        // since all schema related property won't change during execution

        if (dualColumns == null)
        {
          dualColumns = TimeConstants.P(catalog, schema, table);
        }
      }

      // The shared array is built under the lock; each call then builds a new ColumnInfoCollection
      // from it.
      return new ColumnInfoCollection(dualColumns);
    }

    // guards dualColumns
    protected internal static object dualColumnsLock = new object();
  }
}
