/*
 * Turns the select list of a parsed statement into MetaInfo entries. GetMetaInfos hands each of
 * the statement's columns to ResolveColumn on the ColumnResolver2 together with a
 * MetaInfoCollector. The resolver calls back MapColumn once for every ColumnInfo it resolves, and
 * the collector appends a MetaInfo whose position is taken from Results before the append. A
 * wildcard column therefore contributes one entry per underlying column. The resolver and this
 * class point at each other, so nested analyses run against the same resolver state.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
  /// <summary>
  /// Analyzes the columns of an SQL statement.
  /// </summary>
  internal sealed class ColumnMetaAnalyzer
  {
    /// <summary>
    /// The resolver that supplies tables and column metadata. When this analyzer is built from a
    /// resolver, GetStatement returns that resolver's statement.
    /// </summary>
    private ColumnResolver2 m_analyzer;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="analyzer">A statement analyzer.</param>
    public ColumnMetaAnalyzer(ColumnResolver2 analyzer)
    {
      m_analyzer = analyzer;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="conn">A connection.</param>
    /// <param name="stmt">A statement.</param>
    public ColumnMetaAnalyzer(EvdeFen.Sql.IDataConnection conn, EvdeFen.Sql.SqlStatement stmt)
    {
      m_analyzer = new ColumnResolver2(conn, stmt);
    }

    /// <summary>
    /// Returns an entity statement.
    /// </summary>
    /// <returns>An entity statement.</returns>
    public EvdeFen.Sql.SqlStatement GetStatement()
    {
      return m_analyzer.GetStatement();
    }

    /// <summary>
    /// Returns columns information.
    /// </summary>
    /// <returns>Columns information.</returns>
    public ItemList<EvdeFen.Sql.MetaInfo> GetMetaInfos()
    {
      // Only the top-level select list is walked. Each column can add one or many entries; for
      // example, "t.*" over a three-column table adds three.
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = GetStatement().GetColumns();
      ColumnMetaAnalyzer.MetaInfoCollector al = new ColumnMetaAnalyzer.MetaInfoCollector();
      for (int i = 0; i < columns.Size(); i++)
      {
        m_analyzer.ResolveColumn(columns.Get(i), al);
      }
      return al.Results;
    }

    /// <summary>
    /// Returns a column information.
    /// </summary>
    /// <param name="column">A column.</param>
    /// <returns>A column information.</returns>
    public EvdeFen.Sql.MetaInfo GetMetaInfo(EvdeFen.Sql.SqlColumn column)
    {
      ColumnMetaAnalyzer.MetaInfoCollector al = new ColumnMetaAnalyzer.MetaInfoCollector();
      m_analyzer.ResolveColumn(column, al);

      // Null comes back when the check on Results fails. FormulaContext.GetMetadata relies on this
      // to treat an unresolved column as having no metadata.
      if (al.Results.CM() <= 0)
      {
        return null;
      }

      return al.Results.hx(0);
    }

    /// <summary>
    /// Leaves MapColumnValues empty, so bProcess stays false and the resolver throws its
    /// column-not-found exception instead of continuing.
    /// </summary>
    internal sealed class MetaInfoCollector : IColumnMapper
    {
      public readonly ItemList<EvdeFen.Sql.MetaInfo> Results = new ItemList<EvdeFen.Sql.MetaInfo>();

      public void MapColumn(ColumnMetaAnalyzer analyzer, EvdeFen.Sql.SqlTable table,
        EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.ColumnInfo ci)
      {
        EvdeFen.Sql.MetaInfo mi;

        // Wildcards keep each underlying column's own name. The table alias is used only when the
        // wildcard was qualified, as in "t.*"; otherwise CreateMetaInfo falls back to the
        // ColumnInfo's table name.
        if (column is EvdeFen.Sql.SqlWildcardColumn)
        {
          if (column.GetTable() == null)
          {
            mi = CreateMetaInfo(this.Results.CM(), ci, null, null);
          }
          else
          {
            mi = CreateMetaInfo(this.Results.CM(), ci, table.GetAlias(), null);
          }
        }
        else if (column is EvdeFen.Sql.SqlGeneralColumn)
        {
          string tbname = null;

          if (table != null)
          {
            // For a nested join, the alias of the join is reported, not the alias of the inner
            // table.
            tbname = (table.GetNestedJoin() == null) ? table.GetAlias() : table.GetNestedJoin().GetAlias();
          }
          mi = CreateMetaInfo(this.Results.CM(), ci, tbname, column.GetAlias());
        }
        else
        {
          // Formula, constant, operation and sub-query columns arrive without a table, so only the
          // column alias is passed in.
          mi = CreateMetaInfo(this.Results.CM(), ci, null, column.GetAlias());
        }
        Results.Add(mi);
      }

      public void MapColumnValues(ColumnMetaAnalyzer analyzer, EvdeFen.Sql.SqlTable table,
        EvdeFen.Sql.SqlColumn column, ProviderException ex, bool[] bProcess)
      {
      }

      /// <summary>
      /// A null alias falls back to the underlying name. A column "price" selected without AS
      /// therefore gets "price" as both its name and its alias, and a missing table alias becomes
      /// the table name.
      /// </summary>
      private EvdeFen.Sql.MetaInfo CreateMetaInfo(int pos, EvdeFen.Sql.ColumnInfo ci, string tableAlias, string columnAlias)
      {
        if (tableAlias == null)
        {
          tableAlias = ci.GetTableName();
        }
        if (columnAlias == null)
        {
          columnAlias = ci.GetColumnName();
        }
        return new EvdeFen.Sql.MetaInfo(pos, ci.GetCatalogName(),
          ci.GetSchemaName(), ci.GetTableName(), tableAlias, ci.GetColumnName(),
          columnAlias, ci.GetDataType(), ci.GetBinaryDataType(),
          ci.GetColumnSize(), ci.GetPrecision(), ci.GetScale(),
          ci.GetIsDbGenerated(), ci.GetIsOwnedByDB(), ci.GetIsHidden(),
          ci.GetIsNullable(), ci.GetIsReadonly(), ci.GetIsKey(),
          ci.GetIsAutoIncrement(), ci.GetDescription(), ci.GetReference(),
          EvdeFen.Sql.InfoUtilities.CloneExtraInfo(ci));
      }
    }
  }
}
