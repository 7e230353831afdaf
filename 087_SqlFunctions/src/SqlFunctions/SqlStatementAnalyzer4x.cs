/*
 * Resolves each column of a parsed SQL statement to ColumnInfo metadata and reports it to an
 * IColumnMapper visitor. ResolveColumn finds a column's source table through GetTables or GetTable
 * and gets that table's columns through GetCurrentSchema. GetCurrentSchema analyzes a derived
 * table's query in a child resolver and reads stored tables through a cache filled from the
 * connection. Formula, constant and operation columns get metadata built here from the formula's
 * result type. Child resolvers made by CreateChild share the connection and table cache and link
 * back to their parent. An alias a subquery does not define is therefore looked up in the
 * enclosing queries.
 */
using System;
using EvdeFen.Sql;
using EvdeFen.Core;

namespace SqlFunctions
{
  /// <summary>
  /// Resolves the columns of an SQL statement.
  /// </summary>
  internal sealed class ColumnResolver2
  {
    private EvdeFen.Sql.IDataConnection _p_conn;
    private EvdeFen.Sql.IDataMetadata _p_metadata;
    private EvdeFen.Sql.SqlStatement _p_stmt;
    /// <summary>
    /// Set to 0 by both constructors and passed as the match flags of every lookup list built here.
    /// Those lists therefore run in loose mode: one pass with ignoreCase false, then one with
    /// ignoreCase true.
    /// </summary>
    private int _level;
    /// <summary>
    /// Created lazily by Analyzer() and wrapping this resolver, so metadata requests from nested
    /// analyses come back to this same state.
    /// </summary>
    private ColumnMetaAnalyzer _p_analyzer;
    private EvdeFen.Sql.FormulaEvaluationContext _evalContext;
    /// <summary>
    /// Parent resolver of a child made by CreateChild. GetTable follows this chain when an alias is
    /// not found locally.
    /// </summary>
    private ColumnResolver2 _p_outerLink;
    /// <summary>
    /// Shared with every child made by CreateChild, so a table read once for a subquery is not
    /// fetched again for the outer query.
    /// </summary>
    private ColumnResolver2.ColumnMetadataCache _tableCache;
    /// <summary>
    /// List of the statement's FROM and JOIN tables, built lazily by GetTables and reset by
    /// SetStatement.
    /// </summary>
    private ColumnResolver2.TableLookupList _tables;

    /// <summary>
    /// One cache record: the table used as the key, matched by catalog, schema and name, and the
    /// columns read for it.
    /// </summary>
    internal sealed class CacheEntry
    {
      public EvdeFen.Sql.SqlTable Table;
      public EvdeFen.Sql.ColumnInfo[] Columns;
    }
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="p_conn">A connection.</param>
    /// <param name="p_stmt">A statement.</param>
    public ColumnResolver2(EvdeFen.Sql.IDataConnection p_conn, EvdeFen.Sql.SqlStatement p_stmt)
    {
      _p_conn = p_conn;
      _p_stmt = p_stmt;
      _tableCache = new ColumnMetadataCache();
      _level = 0;
    }

    /// <summary>
    /// Used only by CreateChild, which fills in the connection, cache and parent link.
    /// </summary>
    private ColumnResolver2()
    {
      _tableCache = new ColumnMetadataCache();
      _level = 0;
    }

    /// <summary>
    /// Returns a statement.
    /// </summary>
    /// <returns>A statement.</returns>
    public EvdeFen.Sql.SqlStatement GetStatement()
    {
      return _p_stmt;
    }

    /// <summary>
    /// Sets a statement.
    /// </summary>
    public void SetStatement(EvdeFen.Sql.SqlStatement p_stmt)
    {
      _p_stmt = p_stmt;
      // A new statement gets a fresh cache and table list, so metadata from the previous statement
      // is not reused. Children created earlier keep the old cache.
      _tableCache = new ColumnMetadataCache();
      _tables = null;
    }

    /// <summary>
    /// Analyzes a column and delegates the result about the column to a visitor.
    /// </summary>
    /// <param name="p_column">A column</param>
    /// <param name="p_visitor">A visitor</param>
    public void ResolveColumn(EvdeFen.Sql.SqlColumn p_column, IColumnMapper p_visitor)
    {
      if (p_column is EvdeFen.Sql.SqlWildcardColumn)
      {
        EvdeFen.Sql.SqlTable table = p_column.GetTable();

        // An unqualified "*" expands to the columns of every table from GetTables, FROM tables
        // first and joined tables after. Each column is reported with its own source table.
        if (table == null)
        {
          // For all tables
          TableLookupList tables = GetTables();
          for (int i = 0; i < tables.ItemCount(); i++)
          {
            EvdeFen.Sql.SqlTable refTable = tables.GetItem(i);
            // Wildcards pass true so that a dual table gets its placeholder columns when the
            // IncludeDualTable check passes.
            ItemEnumerator2<EvdeFen.Sql.ColumnInfo> enumerator = GetCurrentSchema(refTable, true).i();
            try
            {
              while (enumerator.MoveNext())
              {
                EvdeFen.Sql.ColumnInfo ci = enumerator.Current;
                p_visitor.MapColumn(Analyzer(), refTable, p_column, ci);
              }
            }
            finally
            {
              // The enumerator is disposed even when the visitor throws.
              if (enumerator != null)
              {
                ((System.IDisposable)enumerator).Dispose();
              }
            }
          }
          return;
        }
        else
        {
          // For a table.
          TableLookupList tables = this.GetTables();
          // The qualifier is matched against this query's own tables only, not outer queries. An
          // unknown alias leaves refTable null, and GetCurrentSchema then throws "Unable to find
          // the table".
          EvdeFen.Sql.SqlTable refTable = tables.FindMatch(table.GetAlias());
          ItemEnumerator2<EvdeFen.Sql.ColumnInfo> enumerator = GetCurrentSchema(refTable, true).i();
          try
          {
            while (enumerator.MoveNext())
            {
              EvdeFen.Sql.ColumnInfo ci = enumerator.Current;
              p_visitor.MapColumn(Analyzer(), refTable, p_column, ci);
            }
          }
          finally
          {
            if (enumerator != null)
            {
              ((System.IDisposable)enumerator).Dispose();
            }
          }
        }
      }
      else if (p_column is EvdeFen.Sql.SqlGeneralColumn)
      {
        // An unqualified column is looked up in the statement's main table. A qualified one is
        // looked up by alias, first here and then in the enclosing queries.
        EvdeFen.Sql.SqlTable refTable = GetTable(p_column.GetTable() == null ? null : p_column.GetTable().GetAlias());
        // Passing false skips the dual-table placeholder branch when this table is not yet cached.
        EvdeFen.Sql.ColumnInfo ci = GetCurrentSchema(refTable, false).FindMatch(p_column.GetColumnName());

        if (ci == null)
        {
          // The visitor may handle a missing column by setting bProc[0] to true. In that case
          // MapColumn is still called below with a null ci; otherwise the exception is thrown.
          bool[] bProc = new bool[] { false };

          ProviderException ex = ErrorFactory2.d("COLUMN_NOT_FOUND", "Unable to find the column '{0}' in the table '{1}'.",
            new Object[] { p_column.GetColumnName(), refTable.GetFullName() });
          p_visitor.MapColumnValues(Analyzer(), refTable, p_column, ex, bProc);
          if (!bProc[0])
          {
            throw ex;
          }
        }

        p_visitor.MapColumn(Analyzer(), refTable, p_column, ci);
        return;
      }
      else if (p_column is EvdeFen.Sql.SqlFormulaColumn 
        || p_column is EvdeFen.Sql.SqlConstantColumn 
        || p_column is EvdeFen.Sql.SqlOperationColumn)
      {
        // create column metadata
        EvdeFen.Sql.IFormula formula = ((ProviderConnection2)_p_conn).GetFormulaBuilder().Build(p_column);
        // The context is built once per resolver and lets the formula ask this resolver for the
        // metadata of referenced columns through FormulaContext.GetMetadata.
        EvdeFen.Sql.FormulaEvaluationContext evalContext = GetEvaluationContext();
        EvdeFen.Sql.ResultDataType rd = formula.GetResultDataType(evalContext);
        // Computed columns get position -1 and no catalog, schema or table. They are marked
        // nullable, read-only and not a key; only type, size, precision and scale come from the
        // formula.
        EvdeFen.Sql.ColumnInfo ci = new EvdeFen.Sql.ColumnInfo(
        -1,
        null, // catalogName
        null, // schemaName
        null, // tableName,
        null, // tableAlias
        p_column.GetColumnName(), // columnName
        p_column.GetAlias(), // columnAlias
        rd.DataType,
        -1,// binary
        rd.ColumnSize, // length
        rd.Precision,  // precision
        rd.Scale,  // scale 
        false, // isDbGenerated
        false,  // isOwnedByDB
        false, // ishidden
        true, // nullable
        true, // readonly
        false, // isKey
        false, // auto
        null, // description
        null, // referTable,
        null // Hashtable
        );

        // A null table is reported because the value belongs to no source table.
        p_visitor.MapColumn(Analyzer(), null, p_column, ci);
        return;
      }
      else if (p_column is EvdeFen.Sql.SqlSubQueryColumn)
      {
        EvdeFen.Sql.SqlSubQueryExpression expr = (EvdeFen.Sql.SqlSubQueryExpression)((EvdeFen.Sql.SqlSubQueryColumn)p_column).GetExpr();
        
        // create column metadata
        ColumnResolver2 savedAnalyzer = CreateChild();
        // The child analyzes the subquery's own select list. Its parent link lets the subquery
        // refer to this query's aliases.
        savedAnalyzer._p_stmt = expr.GetQuery();
        ItemList<EvdeFen.Sql.MetaInfo>  infos = savedAnalyzer.Analyzer().GetMetaInfos();
        EvdeFen.Sql.ColumnInfo ci;

        // By definition of SqlSubQueryColumn instance, sub query should contain a column.
        if (infos != null && infos.CM() == 1) {
          ci = infos.hx(0);
        } else {
          throw ErrorFactory2.d("StatementAnalyze", "Unable to find the sub query column '{0}' in the table.",
            new Object[] { p_column.GetColumnName() });
        }

        p_visitor.MapColumn(Analyzer(), null, p_column, ci);
        return;
      }
      else
      {
        // Any other column class is rejected.
        throw ErrorFactory2.d("StatementAnalyze", "Not Support the column type.", new Object[] { });
      }
    }

    /// <summary>
    /// Analyzes the statement and delegates the result about the statement to a visitor.
    /// </summary>
    /// <param name="p_stmt">A statement.</param>
    /// <param name="p_visitor">A visitor</param>
    public void VisitTables(EvdeFen.Sql.SqlStatement p_stmt, ITableBinder p_visitor)
    {
      (new TableVisitor(p_visitor)).VisitStatement(p_stmt);
    }

    #region private method


    /// <summary>
    /// Returns all tables in the query.
    /// </summary>
    /// <returns>A list of an outermost table name.</returns>
    private TableLookupList GetTables()
    {
      // Built on first use and kept until SetStatement.
      if (_tables == null)
      {
        _tables = new TableLookupList(_level);

        EvdeFen.Sql.SqlStatement stmt = _p_stmt;
        // For a union, only the leftmost SELECT supplies tables. "(A UNION B) UNION C" steps left
        // twice and reaches A.
        if (_p_stmt is EvdeFen.Sql.SqlSelectUnionStatement)
        {
          for (; (stmt is EvdeFen.Sql.SqlSelectUnionStatement); stmt = ((EvdeFen.Sql.SqlSelectUnionStatement)stmt).GetLeft())
            ;
        }

        if (stmt is EvdeFen.Sql.SqlSelectStatement)
        {
          // FROM tables are added with WITH-clause substitution already applied; joined tables
          // follow in join order.
          _tables.H(GetUnwrappedTables((EvdeFen.Sql.SqlSelectStatement)stmt));
        }
        else
        {
          throw ErrorFactory2.d("StatementAnalyze", "Not Support.");
        }

        if (stmt.IsJoinQuery())
        {
          EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> list = ((EvdeFen.Sql.SqlQueryStatement)stmt).GetJoins();
          for (int i = 0; i < list.Size(); i++)
          {
            _tables.Add(list.Get(i).GetTable());
          }
        }
      }

      return _tables;
    }

    private EvdeFen.Sql.SqlTable FindWithTable(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> p_withList, EvdeFen.Sql.SqlTable p_table)
    {
      // Tables for which IsSourceTable is false never match a WITH entry.
      if (p_table.IsSourceTable())
      {
        for (int i = 0; i < p_withList.Size(); i++)
        {
          EvdeFen.Sql.SqlTable withTable = p_withList.Get(i);
          if (StringUtil2.ch(p_table.GetAlias(), withTable.GetAlias()))
            return withTable;
        }
      }

      return null;
    }

    /// <summary>
    /// The order of FROM tables is preserved. When there is no WITH clause, the statement's own
    /// collection is returned.
    /// </summary>
    private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> GetUnwrappedTables(EvdeFen.Sql.SqlSelectStatement p_stmt)
    {
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = p_stmt.GetTables();
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> withList = p_stmt.GetWithClause();

      if (withList != null && withList.Size() > 0)
      {
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> newTables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>(tables.Size());

        for (int i = 0; i < tables.Size(); i++)
        {
          EvdeFen.Sql.SqlTable table = tables.Get(i);

          /* Try to connect actual source table with with-block. */
          EvdeFen.Sql.SqlTable withTable = FindWithTable(withList, table);

          if (withTable == null)
          {
            /* If with-block found no matching alias, keep as-is. */
            newTables.Add(table);
          }
          else
          {
            /* If with-block found matching alias, replace it with the
             * with-block for future use in unwrapping the with-block lazily. */
            newTables.Add(withTable);
          }
        }

        return newTables;
      }

      return tables;
    }
   
    private EvdeFen.Sql.ColumnInfo[] GetMetaInfoFromCache(EvdeFen.Sql.SqlTable p_table, bool p_includeScalarTables)
    {
      // Keyed by catalog, schema and name through TableMatchList, so two aliases of the same table
      // share one entry.
      EvdeFen.Sql.ColumnInfo[] metaInfo = _tableCache.Lookup(p_table);

      if (metaInfo == null)
      {
        // Placeholder columns are used only when the caller allows them, the IncludeDualTable
        // connection property check passes and the name is a dual table. Otherwise columns come
        // from the metadata source or the connection.
        if (p_includeScalarTables && StringUtil2.cS(_p_conn.GetConnectionProperty("IncludeDualTable"), false) &&
          SqlMetadataHelpers.IsDualTable(p_table.GetCatalog(), p_table.GetSchema(), p_table.GetName()))
        {
          metaInfo = SqlMetadataHelpers.CreateDummyColumns(p_table.GetCatalog(),p_table.GetSchema(), p_table.GetName());
        }
        else if (_p_metadata != null)
        {
          metaInfo = _p_metadata.GetColumnMetadata(p_table.GetCatalog(),
            p_table.GetSchema(), p_table.GetName());
        }
        else
        {
          metaInfo = _p_conn.GetColumns(p_table.GetCatalog(),
            p_table.GetSchema(), p_table.GetName());
        }

        // The result is stored under this table for later lookups by this resolver and its
        // children.
        _tableCache.Store(p_table, metaInfo);
      }

      return metaInfo;
    }

    private ColumnLookupList GetCurrentSchema(EvdeFen.Sql.SqlTable p_table, bool p_includeScalarTables)
    {
      if (p_table == null)
      {
        throw ErrorFactory2.d("StatementAnalyze", "Unable to find the table.");
      }
      // _level as the flags gives a loose-mode column list.
      ColumnLookupList infos = new ColumnLookupList(_level);
      // For a derived table, the query is analyzed in a child resolver and each result column is
      // re-described under the derived table's alias, named by its select alias. Such columns are
      // marked nullable and read-only and are not cached. For example, "(SELECT price AS p FROM t)
      // x" yields column p of table x.
      if (p_table.GetQuery() != null)
      {
        // for select statement
        EvdeFen.Sql.SqlQueryStatement stmt = p_table.GetQuery();
        ColumnResolver2 savedAnalyzer = this.CreateChild();
        savedAnalyzer._p_stmt = stmt;
        ItemList<EvdeFen.Sql.MetaInfo> hs = savedAnalyzer.Analyzer().GetMetaInfos();
        for (int i = 0; i < hs.Count; i++)
        {
          EvdeFen.Sql.MetaInfo mi = hs[i];
          infos.Add(new EvdeFen.Sql.ColumnInfo(-1, null, null, p_table.GetAlias(),
            mi.GetColumnAlias(), mi.GetDataType(), mi.GetBinaryDataType(), mi.GetColumnSize(),
            mi.GetPrecision(), mi.GetScale(), false, false, false, true, true,
            false, false, mi.GetDescription(), mi.GetReference(), EvdeFen.Sql.InfoUtilities.GetExtraInfo(mi)));
        }
      }
      else if (p_table.GetNestedJoin() != null)
      {
        // A nested join is read through the cache by the nested join table's own catalog, schema
        // and name.
        infos.AddRange(GetMetaInfoFromCache(p_table.GetNestedJoin(), p_includeScalarTables));
      }
      else if (p_table.IsFunctionValueTable())
      {
        // Table-valued functions take their columns from the function's values result set, not
        // from the cache.
        infos.AddRange(ValuesResultSet.Create(p_table.GetTableValueFunction()).GetMetadata());
      }
      else
      {
        infos.AddRange(GetMetaInfoFromCache(p_table, p_includeScalarTables));
      }

      return infos;
    }

    private EvdeFen.Sql.SqlTable GetTable(string p_tableAlias)
    {
      if (p_tableAlias == null)
      {
        // With no qualifier, the statement's main table is used, replaced by the WITH entry whose
        // alias matches it.
        EvdeFen.Sql.SqlTable curTbl = _p_stmt.GetTable();
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> withs = _p_stmt.GetWithClause();
        
        if (withs != null && curTbl != null)
        {
          /* Try to connect actual source table with with-block. */
          EvdeFen.Sql.SqlTable withTbl = FindWithTable(withs, curTbl);

          /* When found connect, return with-block.
           * Otherwise, return original source table. */
          if (withTbl != null)
            return withTbl;
          else
            return curTbl;
        }

        return curTbl;
      }

      // For a reference such as o.id inside a subquery, the child's tables miss "o" and a parent's
      // list supplies it. The first resolver that matches wins.
      ColumnResolver2 savedAnalyzer = this;
      while (savedAnalyzer != null)
      {
        EvdeFen.Sql.SqlTable table = savedAnalyzer.GetTables().FindMatch(p_tableAlias);
        // Falls back to the outer resolver when the alias is not found, walking each enclosing
        // resolver in turn.
        if (table == null && savedAnalyzer._p_outerLink != null)
        {
          savedAnalyzer = savedAnalyzer._p_outerLink;
        }
        else
        {
          return table;
        }
      }
      return null;
    }

    private EvdeFen.Sql.FormulaEvaluationContext GetEvaluationContext()
    {
      if (_evalContext == null)
      {
        // Created once. The connection must also be an IDataContext, or this cast throws.
        _evalContext = new FormulaContext(this, (IDataContext)_p_conn, _p_stmt);
      }
      return _evalContext;
    }

    private ColumnMetaAnalyzer Analyzer()
    {
      if (_p_analyzer == null)
      {
        // Because the analyzer wraps this resolver, GetMetaInfos on it resolves with this
        // resolver's statement, tables and cache.
        _p_analyzer = new ColumnMetaAnalyzer(this);
      }
      return _p_analyzer;
    }

    protected internal ColumnResolver2 CreateChild()
    {
      // The child shares the connection and the table cache and links back to this resolver, but
      // has no statement or metadata source. The caller sets the statement.
      ColumnResolver2 analyzer = new ColumnResolver2();

      // Share
      analyzer._p_conn = _p_conn;
      // Sharing the cache object means entries stored by the child are visible to the parent and
      // to its siblings.
      analyzer._tableCache = _tableCache;
      analyzer._p_outerLink = this;

      return analyzer;
    }

    #endregion

    #region internal class

    /// <summary>
    /// Evaluation context used to compute formula result types. Most calls go to a
    /// ProviderFormulaContext built on the same connection and statement, while column metadata
    /// requests come back to the resolver.
    /// </summary>
    internal sealed class FormulaContext : EvdeFen.Sql.FormulaEvaluationContext
    {
      private ProviderFormulaContext helper;
      private ColumnResolver2 _analyzer;

      public FormulaContext(ColumnResolver2 p_analyzer, IDataContext p_conn, EvdeFen.Sql.SqlStatement p_stmt)
      {
        _analyzer = p_analyzer;
        helper = new ProviderFormulaContext(p_conn, p_stmt, null);
      }

      public override EvdeFen.Sql.IDataConnection GetConnection()
      {
        return helper.GetConnection();
      }

      public override EvdeFen.Sql.IValueConverter GetConverter()
      {
        return helper.GetConverter();
      }

      public override EvdeFen.Sql.IValueConverter GetClientConverter()
      {
        return (EvdeFen.Sql.IValueConverter)helper.GetClientConverter();
      }

      public override EvdeFen.Sql.IValueComparer GetComparer() {
        return (EvdeFen.Sql.IValueComparer)helper.GetComparer();
      }

      public override EvdeFen.Sql.ColumnInfo GetMetadata(EvdeFen.Sql.SqlColumn p_aliasColumn)
      {
        // Formula columns get no metadata here. Other columns go back through the analyzer, which
        // calls ResolveColumn for the referenced column.
        if (p_aliasColumn is EvdeFen.Sql.SqlFormulaColumn)
          return null;
        return _analyzer.Analyzer().GetMetaInfo(p_aliasColumn);
      }

      public override EvdeFen.Sql.IFunction GetFunction(EvdeFen.Sql.SqlFormulaColumn p_aliasColumn)
      {
        return helper.GetFunction(p_aliasColumn);
      }

      public override bool GetAcceptSourceDateTimeString()
      {
        return _acceptSourceDateTimeString;
      }

      public override TypedHashtable<string, object> GetPreEvaluateValues()
      {
        return _preEvaluateValues;
      }
    }

    /// <summary>
    /// Bit flags for LookupListBase. FindMatch tests only the StrictMatch bit, so any value without
    /// it, 0 included, selects loose matching.
    /// </summary>
    public static class CacheFlags {
      public static readonly int StrictMatch = 1;
      public static readonly int LooseMatch = 2;
    }

    /// <summary>
    /// List base with a two-mode search. Items are stored in the list itself, and subclasses define
    /// MatchItem for their item and key types.
    /// </summary>
    internal abstract class LookupListBase<TItem, TKey> : ItemList<TItem> where TItem : class {
      protected ItemList<TItem> items;
      protected int flags;

      protected abstract bool MatchItem(TItem item, TKey key, bool ignoreCase);

      protected LookupListBase(int matchFlags) {
        flags = matchFlags;
        items = new ItemList<TItem>();
      }

      public TItem FindMatch(TKey key) {
        if ((flags & CacheFlags.StrictMatch) > 0) {
          for (int v = 0; v < ItemCount(); v++) {
            TItem o = GetItem(v);
            if (this.MatchItem(o, key, false))
              return o;
          }
        }
        else {
          // In loose mode, the whole list is scanned with ignoreCase false before any item is
          // tried with ignoreCase true. An item matching in the first pass therefore wins even if
          // an earlier item would match in the second.
          for (int v = 0; v < ItemCount(); v++) {
            TItem o = GetItem(v);
            if (this.MatchItem(o, key, false))
              return o;
          }

          for (int v = 0; v < ItemCount(); v++) {
            TItem o = GetItem(v);
            if (this.MatchItem(o, key, true))
              return o;
          }
        }
        // No match gives null, since TItem is a class.
        return default(TItem);
      }

      /// <summary>
      /// A null array adds nothing.
      /// </summary>
      public void AddRange(TItem[] values) {
        if (values != null) {
          for (int v = 0; v < values.Length; v++) {
            this.Add(values[v]);
          }
        }
      }

      public int ItemCount() {
        return this.Count;
      }
      
      public TItem GetItem(int index) {
        return this[index];
      }
    }

    internal sealed class TableLookupList : ColumnResolver2.LookupListBase<EvdeFen.Sql.SqlTable, string> {
      public TableLookupList(int matchFlags) : base(matchFlags) {
      }

      /// <summary>
      /// A nested join is matched by the join's alias, the same name ColumnMetaAnalyzer reports for
      /// it.
      /// </summary>
      protected override bool MatchItem(EvdeFen.Sql.SqlTable table, string alias, bool ignoreCase) {
        string v;
        if (table.GetNestedJoin() != null) {
          v = table.GetNestedJoin().GetAlias();
        }
        else {
          v = table.GetAlias();
        }

        if (ignoreCase) {
          return StringUtil2.ch(v, alias);
        }

        return StringUtil2.co(v, alias);
      }
    }

    internal sealed class ColumnLookupList : ColumnResolver2.LookupListBase<EvdeFen.Sql.ColumnInfo, string> {
      public ColumnLookupList(int matchFlags) : base(matchFlags) {
      }

      protected override bool MatchItem(EvdeFen.Sql.ColumnInfo column, string name, bool ignoreCase) {
        if (ignoreCase) {
          return StringUtil2.ch(column.GetColumnName(), name);
        }

        return StringUtil2.co(column.GetColumnName(), name);
      }
    }

    internal sealed class TableMatchList : ColumnResolver2.LookupListBase<ColumnResolver2.CacheEntry, EvdeFen.Sql.SqlTable> {
      public TableMatchList(int matchFlags) : base(matchFlags) {
      }

      /// <summary>
      /// Catalog and schema are compared only when the cached table has them, so an entry stored
      /// without a schema matches a lookup with any schema. The name must always match.
      /// </summary>
      protected override bool MatchItem(ColumnResolver2.CacheEntry entry, EvdeFen.Sql.SqlTable table, bool ignoreCase) {
        if (ignoreCase) {
          if (entry.Table.GetCatalog() != null && !StringUtil2.ch(entry.Table.GetCatalog(), table.GetCatalog())) {
            return false;
          }

          if (entry.Table.GetSchema() != null && !StringUtil2.ch(entry.Table.GetSchema(), table.GetSchema())) {
            return false;
          }

          if (StringUtil2.ch(entry.Table.GetName(), table.GetName())) {
            return true;
          }
        }
        else {
          if (entry.Table.GetCatalog() != null && !StringUtil2.co(entry.Table.GetCatalog(), table.GetCatalog())) {
            return false;
          }

          if (entry.Table.GetSchema() != null && !StringUtil2.co(entry.Table.GetSchema(), table.GetSchema())) {
            return false;
          }

          if (StringUtil2.co(entry.Table.GetName(), table.GetName())) {
            return true;
          }
        }

        return false;
      }
    }

    internal sealed class ColumnMetadataCache {
      /// <summary>
      /// Fixed at false, so entries are matched in loose mode.
      /// </summary>
      private bool _strict = false;
      private ColumnResolver2.TableMatchList _entries;
      
      public ColumnMetadataCache() {
        _strict = false;
      }

      public void Store(EvdeFen.Sql.SqlTable p_table, EvdeFen.Sql.ColumnInfo[] p_columns) {
        // The entry list is created on the first Store.
        if (_entries == null) {
          _entries = new TableMatchList(_strict ? CacheFlags.StrictMatch : CacheFlags.LooseMatch);
        }
        ColumnResolver2.CacheEntry item = new ColumnResolver2.CacheEntry();
        item.Table = p_table;
        item.Columns = p_columns;

        // Store appends without checking for an existing entry, and Lookup returns the first match
        // in insertion order.
        _entries.Add(item);
      }

      public EvdeFen.Sql.ColumnInfo[] Lookup(EvdeFen.Sql.SqlTable p_table) {
        // Nothing stored yet counts as a miss.
        if (_entries == null) return null;

        CacheEntry tc = _entries.FindMatch(p_table);
        if (tc != null) {
          return tc.Columns;
        }

        return null;
      }
    }
    #endregion
  }

  /// <summary>
  /// Analysis visitor class.
  /// </summary>
  internal sealed class TableVisitor : EvdeFen.Sql.SqlModifier
  {
    private ITableBinder _p_visitor;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="p_visitor">A visitor.</param>
    public TableVisitor(ITableBinder p_visitor)
    {
      _p_visitor = p_visitor;
    }

    /// <summary>
    /// Analyzes the statement and delegates the result to a visitor.
    /// </summary>
    /// <param name="p_stmt">An SQL statement.</param>
    public void VisitStatement(EvdeFen.Sql.SqlStatement p_stmt)
    {
      // A SELECT visits its whole FROM collection. Any other statement visits only its single
      // table, and one without a table visits nothing.
      _clause = EvdeFen.Sql.CLAUSE_TYPE.TABLE;
      if (p_stmt is EvdeFen.Sql.SqlSelectStatement)
      {
        EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)p_stmt;
        Visit(select.GetTables());
      }
      else if (p_stmt.GetTable() != null)
      {
        Visit(p_stmt.GetTable());
      }
    }

    protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable p_table)
    {
      // Each table is passed to the binder with a null first argument before the base class
      // continues the visit.
      _p_visitor.BindTable(null, p_table);
      return base.Visit(p_table);
    }

  } // Class
}
