/*
 * Works out the columns that a SQL statement exposes and passes each one, with a ColumnInfo, to a
 * caller-supplied IColumnBinder. The table list is built lazily from the statement's tables and
 * joins, and names declared in a WITH clause are replaced by their CTE queries. Column metadata
 * for real tables comes from IDataMetadata or from the connection and is cached per table in a
 * TableMetadataCache. Derived tables and scalar subqueries are analysed by a child from
 * CloneForSubQuery, which shares the cache and flags. With AnalysisFlags.Strict, name lookups use
 * only the ignoreCase=false pass; otherwise an ignoreCase=true pass follows it.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
    // StatementAnalyzer: resolves table and column metadata for SQL statements
    internal sealed class StatementAnalyzer
    {
        private IDataConnection connection;
        /// <summary>
        /// When set, LoadColumnInfos prefers this over connection.GetColumns.
        /// </summary>
        private IDataMetadata metadata;

        private SqlStatement statement;
        /// <summary>
        /// A bit set of AnalysisFlags values. It is copied into every list the analyzer builds and
        /// into its clones.
        /// </summary>
        private int flags;
        private ColumnMetaInfoProvider metaInfoProvider;
        private FormulaEvaluationContext formulaContext;
        /// <summary>
        /// FindTable looks here when an alias is not found in this analyzer's own tables.
        /// </summary>
        private StatementAnalyzer parent;

        /// <summary>
        /// Analyzers created by CloneForSubQuery share this cache by reference, so columns loaded
        /// while analysing a subquery are also visible to the outer analyzer. SetStatement replaces
        /// it.
        /// </summary>
        private StatementAnalyzer.TableMetadataCache metadataCache;
        /// <summary>
        /// GetTables builds this on first use, and SetStatement resets it to null.
        /// </summary>
        private StatementAnalyzer.TableList tables;

        public StatementAnalyzer(IDataConnection conn, SqlStatement stmt)
        {
            connection = conn;
            statement = stmt;
            metadataCache = new StatementAnalyzer.TableMetadataCache();
            flags = 0;
        }

        /// <summary>
        /// Used by CloneForSubQuery, which then fills in the connection, statement, cache and
        /// flags.
        /// </summary>
        private StatementAnalyzer()
        {
            metadataCache = new StatementAnalyzer.TableMetadataCache();
            flags = 0;
        }

        public void SetFlags(int value)
        {
            flags = value;
            // Strict is passed on to the cache, but the cache reads it only when it creates its
            // entry list on the first AddEntry. Clearing Strict later does not reset the cache.
            if ((flags & StatementAnalyzer.AnalysisFlags.Strict) > 0)
            {
                metadataCache.SetStrict(true);
            }
        }

        public SqlStatement GetStatement()
        {
            return statement;
        }

        public void SetStatement(SqlStatement stmt)
        {
            // The cache and table list were derived from the previous statement, so both are
            // replaced. metaInfoProvider and formulaContext are kept.
            statement = stmt;
            metadataCache = new StatementAnalyzer.TableMetadataCache();
            tables = null;
        }

        /// <summary>
        /// Dispatches on the column's runtime type and calls binder.BindColumn once for each column
        /// produced. A wildcard can produce many columns; general, formula-like and subquery
        /// columns produce one each. Any other column type throws.
        /// </summary>
        public void AnalyzeColumn(SqlColumn column, IColumnBinder binder)
        {
            if (column is SqlWildcardColumn)
            {
                SqlTable tbl = column.GetTable();
                // An unqualified * expands to the columns of every table in list order. For
                // example, SELECT * FROM a JOIN b binds all of a's columns first and then all of
                // b's.
                if (tbl == null)
                {
                    StatementAnalyzer.TableList tableList = GetTables();
                    for (int index = 0; index < tableList.ItemCount(); index++)
                    {
                        SqlTable sqlTable = tableList.ItemAt(index);
                        // includeDual is true here, so the IncludeDualTable branch in
                        // LoadColumnInfos can apply.
                        ItemEnumerator<ColumnInfo> enumerator = GetColumnList(sqlTable, true).i();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                ColumnInfo info = enumerator.Current;
                                binder.BindColumn(GetMetaInfoProvider(), sqlTable, column, info);
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                                (enumerator as IDisposable)?.Dispose();
                        }
                    }
                    return;
                }
                // A qualified t.* resolves t with FindMatch on this analyzer's own table list,
                // without consulting parent.
                SqlTable sqlTable2 = GetTables().FindMatch(tbl.GetAlias());
                ItemEnumerator<ColumnInfo> enumerator2 = GetColumnList(sqlTable2, true).i();
                try
                {
                    while (enumerator2.MoveNext())
                    {
                        ColumnInfo info = enumerator2.Current;
                        binder.BindColumn(GetMetaInfoProvider(), sqlTable2, column, info);
                    }
                }
                finally
                {
                    if (enumerator2 != null)
                        (enumerator2 as IDisposable)?.Dispose();
                }
            }
            else if (column is SqlGeneralColumn)
            {
                // A column with no table qualifier resolves through FindTable(null) to the
                // statement's own table. A qualified column resolves by alias.
                SqlTable table = FindTable(column.GetTable() == null ? (string)null : column.GetTable().GetAlias());
                ColumnInfo info = GetColumnList(table, false).FindMatch(column.GetColumnName());
                if (info == null)
                {
                    // handled is a one-element array so that the binder can report whether it
                    // dealt with the missing column. If it stays false, the prepared
                    // COLUMN_NOT_FOUND error is thrown.
                    bool[] handled = new bool[1];
                    handled[0] = false;
                    ProviderException error = ErrorFactory.Y("COLUMN_NOT_FOUND", "Unable to find the column '{0}' in the table '{1}'.", new object[]
                    {
                        column.GetColumnName(),
                        table.GetFullName()
                    });
                    binder.BindValue(GetMetaInfoProvider(), table, column, error, handled);
                    if (!handled[0])
                    {
                        throw error;
                    }
                }
                // This line is also reached when the binder handled the miss, and in that case
                // info is null.
                binder.BindColumn(GetMetaInfoProvider(), table, column, info);
            }
            else if (column is SqlFormulaColumn || column is SqlConstantColumn || column is SqlOperationColumn)
            {
                // The result type comes from building a formula for the column and asking it for
                // its type in this analyzer's formula context. Through FormulaContext.GetMetadata,
                // that context resolves operand columns with the same provider used for plain
                // columns.
                IFormula formula = (connection as ProviderConnection).GetFormulaBuilder().Build(column);
                FormulaEvaluationContext context = GetFormulaContext();
                ResultDataType resultType = formula.GetResultDataType(context);
                ColumnInfo info = new ColumnInfo(-1, null, null, null, null, column.GetColumnName(), column.GetAlias(), resultType.DataType, -1, resultType.ColumnSize, resultType.Precision, resultType.Scale, false, false, false, true, true, false, false, null, null, null);
                // Computed columns belong to no table, so BindColumn receives null as the table.
                binder.BindColumn(GetMetaInfoProvider(), null, column, info);
            }
            else if (column is SqlSubQueryColumn)
            {
                SqlSubQueryExpression subExpr = (SqlSubQueryExpression)((SqlSubQueryColumn)column).GetExpr();
                // A child analyzer that shares this cache and these flags analyses the subquery.
                // Its meta infos are accepted only when met is non-null and met.tG() is 1;
                // otherwise a StatementAnalyze error is thrown.
                StatementAnalyzer subAnalyzer = CloneForSubQuery();
                subAnalyzer.statement = subExpr.GetQuery();
                ItemList2<MetaInfo> met = subAnalyzer.GetMetaInfoProvider().GetMetaInfos();
                if (met != null && met.tG() == 1)
                {
                    binder.BindColumn(GetMetaInfoProvider(), null, column, met.yG(0));
                }
                else
                {
                    throw ErrorFactory.Y("StatementAnalyze", "Unable to find the sub query column '{0}' in the table.", new object[]
                    {
                        column.GetColumnName()
                    });
                }
            }
            else
            {
                throw ErrorFactory.Y("StatementAnalyze", "Not Support the column type.", Array.Empty<object>());
            }
        }

        public void VisitStatement(SqlStatement stmt, ITableBinder binder)
        {
            // Uses none of this analyzer's state. Each table the walker visits is handed to
            // binder.
            new TableWalker(binder).Walk(stmt);
        }

        /// <summary>
        /// Replaces a plain table reference whose name matches a CTE with a new SqlTable that wraps
        /// the CTE's query and keeps the reference's alias. For example, WITH c AS (...) SELECT *
        /// FROM c x gives a query table named c with alias x. The first CTE whose name
        /// StringUtil.Iq matches wins. Nested query tables, nested join tables and unmatched names
        /// come back unchanged, and a null table returns null.
        /// </summary>
        private static SqlTable ResolveCommonTable(SqlCollection<SqlCommonTableExpression> withClause, SqlTable table)
        {
            if (table == null)
            {
                return null;
            }
            if (withClause != null && !table.IsNestedQueryTable() && !table.IsNestedJoinTable())
            {
                for (int h = 0; h < withClause.Size(); h++)
                {
                    SqlCommonTableExpression cte = withClause.Get(h);
                    if (StringUtil.Iq(table.GetName(), cte.GetName()))
                    {
                        return new SqlTable(cte.GetQuery(), cte.GetName(), table.GetAlias());
                    }
                }
            }
            return table;
        }

        private StatementAnalyzer.TableList GetTables()
        {
            if (tables == null)
            {
                tables = new StatementAnalyzer.TableList(flags);
                // For a UNION chain, GetLeft is followed until a non-union statement remains, so
                // only the leftmost branch supplies tables. A chain such as (A UNION B) UNION C
                // ends at A.
                SqlStatement qs = statement;
                while (qs is SqlSelectUnionStatement)
                {
                    qs = ((SqlSelectUnionStatement)qs).GetLeft();
                }
                if (qs is SqlSelectStatement)
                {
                    tables.Y(ResolveWithTables((SqlSelectStatement)qs));
                }
                else
                {
                    // Whatever remains after unwrapping must be a SELECT; anything else throws.
                    throw ErrorFactory.Y("StatementAnalyze", "Not Support.", Array.Empty<object>());
                }
                // Join tables are appended after the main tables and are resolved against the same
                // WITH clause. Null join tables are skipped.
                if (qs.IsJoinQuery())
                {
                    SqlCollection<SqlJoin> joins = ((SqlQueryStatement)qs).GetJoins();
                    for (int h = 0; h < joins.Size(); h++)
                    {
                        SqlTable table = joins.Get(h).GetTable();
                        if (table != null)
                        {
                            tables.Add(ResolveCommonTable(qs.GetWithClause(), table));
                        }
                    }
                }
            }
            return tables;
        }

        private SqlCollection<SqlTable> ResolveWithTables(SqlSelectStatement select)
        {
            // A new collection is built only when there is a non-empty WITH clause. Otherwise the
            // statement's own collection is returned as it is.
            SqlCollection<SqlTable> tableCollection = select.GetTables();
            SqlCollection<SqlCommonTableExpression> with = select.GetWithClause();
            if (with != null && with.Size() > 0)
            {
                SqlCollection<SqlTable> result = new SqlCollection<SqlTable>(tableCollection.Size());
                for (int k = 0; k < tableCollection.Size(); k++)
                {
                    result.Add(ResolveCommonTable(with, tableCollection.Get(k)));
                }
                return result;
            }
            return tableCollection;
        }

        /// <summary>
        /// Checks the cache first. On a miss, the columns come from one of three sources, and
        /// whatever is obtained is stored in the cache under the original table object.
        /// </summary>
        private ColumnInfo[] LoadColumnInfos(SqlTable table, bool includeDual)
        {
            ColumnInfo[] infos = metadataCache.FindColumns(table);
            if (infos == null)
            {
                // The TypeNames.V path is taken only when includeDual is set, StringUtil.Id
                // returns true for the IncludeDualTable property, and TypeNames.g accepts the
                // catalog, schema and name.
                if (includeDual && StringUtil.Id(connection.GetConnectionProperty("IncludeDualTable"), false) && TypeNames.g(table.GetCatalog(), table.GetSchema(), table.GetName()))
                {
                    infos = TypeNames.V(table.GetCatalog(), table.GetSchema(), table.GetName());
                }
                else
                {
                    string text = table.GetCatalog();
                    string schemaName = table.GetSchema();
                    string tableName = table.GetName();
                    // With NormalizeNames set, the schema and table name pass through
                    // StringUtil.MZ unless TypeNames.i accepts the table name. The catalog is
                    // never changed.
                    if ((flags & StatementAnalyzer.AnalysisFlags.NormalizeNames) > 0 && !TypeNames.i(tableName))
                    {
                        schemaName = StringUtil.MZ(schemaName);
                        tableName = StringUtil.MZ(tableName);
                    }
                    if (metadata != null)
                    {
                        infos = metadata.GetColumnMetadata(text, schemaName, tableName);
                    }
                    else
                    {
                        infos = connection.GetColumns(text, schemaName, tableName);
                    }
                }
                metadataCache.AddEntry(table, infos);
            }
            return infos;
        }

        /// <summary>
        /// Builds a new list on every call. Only the per-table ColumnInfo arrays from
        /// LoadColumnInfos are cached.
        /// </summary>
        private StatementAnalyzer.ColumnInfoList GetColumnList(SqlTable table, bool includeDual)
        {
            StatementAnalyzer.ColumnInfoList columns = new StatementAnalyzer.ColumnInfoList(flags);
            // A derived or CTE table is analysed by a child, and each MetaInfo it returns becomes
            // a ColumnInfo under this table's alias. A PIVOT or UNPIVOT attached to the table then
            // adds its own columns after these.
            if (table.GetQuery() != null)
            {
                SqlQueryStatement query = table.GetQuery();
                StatementAnalyzer analyze = CloneForSubQuery();
                analyze.statement = query;
                ItemList2<MetaInfo> list = analyze.GetMetaInfoProvider().GetMetaInfos();
                for (int l = 0; l < list.Count; l++)
                {
                    MetaInfo metaInfo = list[l];
                    columns.Add(new ColumnInfo(-1, null, null, table.GetAlias(), metaInfo.GetColumnAlias(), metaInfo.GetDataType(), metaInfo.GetBinaryDataType(), metaInfo.GetColumnSize(), metaInfo.GetPrecision(), metaInfo.GetScale(), false, false, false, true, true, false, false, metaInfo.GetDescription(), metaInfo.GetReference(), InfoUtilities.GetExtraInfo(metaInfo)));
                }
                if (table.GetPivot() != null)
                {
                    AddPivotColumns(table.GetPivot(), columns);
                }
            }
            else if (table.GetNestedJoin() != null)
            {
                // A nested join loads the columns of its inner table through LoadColumnInfos,
                // which uses the same cache.
                columns.AddRange(LoadColumnInfos(table.GetNestedJoin(), includeDual));
            }
            else if (table.IsFunctionValueTable())
            {
                // For a function-valued table, the columns come from the metadata of a
                // ValuesResultSet created for its table-valued function.
                columns.AddRange(ValuesResultSet.Create(table.GetTableValueFunction()).GetMetadata());
            }
            else
            {
                columns.AddRange(LoadColumnInfos(table, includeDual));
            }
            return columns;
        }

        /// <summary>
        /// For PIVOT, the value column's type is copied to one new column for each SqlGeneralColumn
        /// in the pivot's column list. That type is found by name among the existing columns or
        /// derived from a formula over them. For example, PIVOT(SUM(amt) FOR m IN (jan, feb)) adds
        /// jan and feb with the type of the value expression. If the value column cannot be
        /// matched, nothing is added.
        /// </summary>
        private void AddPivotColumns(SqlPIVOT pivot, StatementAnalyzer.ColumnInfoList columns)
        {
            if (PIVOTType.PIVOT == pivot.GetType())
            {
                SqlColumn sqlColumn = pivot.GetValueColumn();
                ColumnInfo columnInfo = null;
                if (sqlColumn is SqlGeneralColumn)
                {
                    SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)sqlColumn;
                    sqlGeneralColumn.GetColumnName();
                    columnInfo = columns.FindMatch(sqlGeneralColumn.GetColumnName());
                }
                else
                {
                    IFormula formula = (connection as ProviderConnection).GetFormulaBuilder().Build(sqlColumn);
                    // The formula context receives the columns collected so far, through
                    // columns.T().
                    FormulaContext2 formulaevaluationcontextimpl = new FormulaContext2(connection as ProviderConnection, null, columns.T());
                    ResultDataType resultDataType = formula.GetResultDataType(formulaevaluationcontextimpl);
                    columnInfo = new ColumnInfo(-1, null, null, null, null, sqlColumn.GetColumnName(), sqlColumn.GetAlias(), resultDataType.DataType, -1, resultDataType.ColumnSize, resultDataType.Precision, resultDataType.Scale, false, false, false, true, true, false, false, null, null, null);
                }
                if (columnInfo != null)
                {
                    foreach (SqlExpression cl in pivot.GetColumnList())
                    {
                        if (cl is SqlGeneralColumn)
                        {
                            SqlGeneralColumn sqlGeneralColumn2 = (SqlGeneralColumn)cl;
                            columns.Add(new ColumnInfo(-1, columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName(), columnInfo.GetTableAlias(), sqlGeneralColumn2.GetColumnName(), sqlGeneralColumn2.GetAlias(), columnInfo.GetDataType(), -1, columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), false, false, false, true, true, false, false, null, null, null));
                        }
                    }
                    return;
                }
            }
            else if (PIVOTType.UNPIVOT == pivot.GetType())
            {
                // For UNPIVOT, the first entry of the column list supplies the catalog, schema,
                // table and type for the new value column. The new pivot column gets the fixed
                // data type 16 and size 2000.
                ColumnInfo columnInfo2 = null;
                SqlExpression[] columnList = pivot.GetColumnList();
                if (columnList != null && columnList.Length != 0 && columnList[0] is SqlGeneralColumn)
                {
                    columnInfo2 = columns.FindMatch(((SqlGeneralColumn)columnList[0]).GetColumnName());
                }
                SqlColumn valueColumn = pivot.GetValueColumn();
                columns.Add(new ColumnInfo(-1, columnInfo2.GetCatalogName(), columnInfo2.GetSchemaName(), columnInfo2.GetTableName(), columnInfo2.GetTableAlias(), valueColumn.GetColumnName(), valueColumn.GetAlias(), columnInfo2.GetDataType(), -1, columnInfo2.GetColumnSize(), columnInfo2.GetPrecision(), columnInfo2.GetScale(), false, false, false, true, true, false, false, null, null, null));
                SqlColumn pivotColumn = pivot.GetPivotColumn();
                columns.Add(new ColumnInfo(-1, columnInfo2.GetCatalogName(), columnInfo2.GetSchemaName(), columnInfo2.GetTableName(), columnInfo2.GetTableAlias(), pivotColumn.GetColumnName(), pivotColumn.GetAlias(), 16, -1, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null));
            }
        }

        private SqlTable FindTable(string alias)
        {
            // A null alias means the statement's single table, which is resolved against the WITH
            // clause only when both the clause and the table exist.
            if (alias == null)
            {
                SqlTable table = statement.GetTable();
                SqlCollection<SqlCommonTableExpression> with = statement.GetWithClause();
                if (with != null && table != null)
                {
                    return ResolveCommonTable(with, table);
                }
                return table;
            }
            else
            {
                // Otherwise the alias is searched in this analyzer's tables. When it is not found
                // and parent is set, parent's tables are searched as well.
                StatementAnalyzer ana = this;
                while (ana != null)
                {
                    SqlTable table = ana.GetTables().FindMatch(alias);
                    if (table == null && parent != null)
                    {
                        ana = parent;
                    }
                    else
                    {
                        return table;
                    }
                }
                return null;
            }
        }

        private FormulaEvaluationContext GetFormulaContext()
        {
            // Built on first use around the connection, cast to IConnectionHost, and the statement
            // that is current at that moment.
            if (formulaContext == null)
            {
                formulaContext = new StatementAnalyzer.FormulaContext(this, (IConnectionHost)connection, statement);
            }
            return formulaContext;
        }

        private ColumnMetaInfoProvider GetMetaInfoProvider()
        {
            // Created once per analyzer and reused by AnalyzeColumn and by
            // FormulaContext.GetMetadata.
            if (metaInfoProvider == null)
            {
                metaInfoProvider = new ColumnMetaInfoProvider(this);
            }
            return metaInfoProvider;
        }

        /// <summary>
        /// The child gets its own table list, formula context and meta-info provider, but it shares
        /// the metadata cache object. Callers then replace its statement with the subquery.
        /// </summary>
        internal protected StatementAnalyzer CloneForSubQuery()
        {
            StatementAnalyzer ana = new StatementAnalyzer();
            ana.connection = connection;
            ana.statement = statement;
            ana.metadataCache = metadataCache;
            ana.flags = flags;
            return ana;
        }

        /// <summary>
        /// Bit values that are combined in flags and tested with &amp;. Any value without the
        /// Strict bit produces two-pass lookups; TableMetadataCache passes Relaxed when it is not
        /// strict.
        /// </summary>
        public static class AnalysisFlags
        {
            public static readonly int Strict = 1;

            public static readonly int Relaxed = 2;

            public static readonly int NormalizeNames = 4;
        }

        /// <summary>
        /// A linear list of table-to-columns entries, created on the first AddEntry. Duplicate adds
        /// are not merged, and a lookup returns the first entry that TableEntryList matches.
        /// </summary>
        internal sealed class TableMetadataCache
        {
            private StatementAnalyzer.TableEntryList entries;

            private bool strict;

            public TableMetadataCache()
            {
                strict = false;
            }

            public void SetStrict(bool value)
            {
                strict = value;
            }

            public void AddEntry(SqlTable table, ColumnInfo[] columns)
            {
                if (entries == null)
                {
                    // The strict setting is captured here. Once the list exists, a later SetStrict
                    // does not change how lookups match.
                    entries = new StatementAnalyzer.TableEntryList(strict ? StatementAnalyzer.AnalysisFlags.Strict : StatementAnalyzer.AnalysisFlags.Relaxed);
                }
                StatementAnalyzer.TableEntry item = new StatementAnalyzer.TableEntry();
                item.Table = table;
                item.Columns = columns;
                entries.Add(item);
            }

            public ColumnInfo[] FindColumns(SqlTable table)
            {
                if (entries == null)
                {
                    return null;
                }
                StatementAnalyzer.TableEntry entry = entries.FindMatch(table);
                if (entry != null)
                {
                    return entry.Columns;
                }
                return null;
            }
        }

        internal sealed class TableEntry
        {
            public SqlTable Table;

            public ColumnInfo[] Columns;
        }

        /// <summary>
        /// Delegates the connection, converters, comparer, functions and the date-string setting to
        /// a FormulaContext2 built with the statement. Column metadata is answered through the
        /// owning analyzer, so formula operands are resolved the same way as plain columns.
        /// </summary>
        internal sealed class FormulaContext : FormulaEvaluationContext
        {
            private StatementAnalyzer analyzer;

            private FormulaContext2 context;

            public FormulaContext(StatementAnalyzer owner, IConnectionHost host, SqlStatement stmt)
            {
                analyzer = owner;
                context = new FormulaContext2(host, stmt, null);
            }

            public override IDataConnection GetConnection()
            {
                return context.GetConnection();
            }

            public override IValueConverter GetConverter()
            {
                return context.GetConverter();
            }

            public override IValueConverter GetClientConverter()
            {
                return context.GetClientConverter();
            }

            public override IValueComparer GetComparer()
            {
                return context.GetComparer();
            }

            public override ColumnInfo GetMetadata(SqlColumn column)
            {
                // Formula columns get no metadata here; null is returned.
                if (column is SqlFormulaColumn)
                {
                    return null;
                }
                return analyzer.GetMetaInfoProvider().GetMetaInfo(column);
            }

            public override IFunction GetFunction(SqlFormulaColumn column)
            {
                return context.GetFunction(column);
            }

            public override bool GetAcceptSourceDateTimeString()
            {
                return context.GetAcceptSourceDateTimeString();
            }

            public override SqlFunctions.TypedHashtable<string, object> GetPreEvaluateValues()
            {
                // Returns the field inherited from FormulaEvaluationContext, not the wrapped
                // context's values.
                return _preEvaluateValues;
            }
        }

        internal abstract class MatchableList<TItem, TKey> : ItemList2<TItem> where TItem : class
        {
            protected ItemList2<TItem> items;

            protected int flags;

            protected MatchableList(int value)
            {
                flags = value;
                items = new ItemList2<TItem>();
            }

            protected abstract bool Matches(TItem item, TKey key, bool ignoreCase);

            /// <summary>
            /// Returns the first item that Matches accepts. The whole list is tried with
            /// ignoreCase=false before any item is tried with true, so for [A, B] where only B
            /// passes with false and only A passes with true, B is returned. Returns default (null)
            /// when nothing matches.
            /// </summary>
            public TItem FindMatch(TKey key)
            {
                if ((flags & StatementAnalyzer.AnalysisFlags.Strict) > 0)
                {
                    for (int e = 0; e < ItemCount(); e++)
                    {
                        TItem val = ItemAt(e);
                        if (Matches(val, key, false))
                        {
                            return val;
                        }
                    }
                }
                else
                {
                    for (int h = 0; h < ItemCount(); h++)
                    {
                        TItem val2 = ItemAt(h);
                        if (Matches(val2, key, false))
                        {
                            return val2;
                        }
                    }
                    for (int j = 0; j < ItemCount(); j++)
                    {
                        TItem val3 = ItemAt(j);
                        if (Matches(val3, key, true))
                        {
                            return val3;
                        }
                    }
                }
                return default(TItem);
            }

            public void AddRange(TItem[] values)
            {
                // A null array adds nothing.
                if (values != null)
                {
                    for (int e = 0; e < values.Length; e++)
                    {
                        Add(values[e]);
                    }
                }
            }

            public int ItemCount()
            {
                return Count;
            }

            public TItem ItemAt(int index)
            {
                return this[index];
            }
        }

        internal sealed class TableList : MatchableList<SqlTable, string>
        {
            internal static int[] SharedIndexes;

            public TableList(int value) : base(value)
            {
            }

            /// <summary>
            /// Compares against the nested join's alias when there is a nested join; otherwise
            /// against the table's own alias.
            /// </summary>
            protected override bool Matches(SqlTable table, string alias, bool ignoreCase)
            {
                string text;
                if (table.GetNestedJoin() != null)
                {
                    text = table.GetNestedJoin().GetAlias();
                }
                else
                {
                    text = table.GetAlias();
                }
                if (ignoreCase)
                {
                    return StringUtil.Iq(text, alias);
                }
                return StringUtil.Ip(text, alias);
            }
        }

        internal sealed class ColumnInfoList : MatchableList<ColumnInfo, string>
        {
            public ColumnInfoList(int value) : base(value)
            {
            }

            /// <summary>
            /// Compares only the column name.
            /// </summary>
            protected override bool Matches(ColumnInfo column, string name, bool ignoreCase)
            {
                if (ignoreCase)
                {
                    return StringUtil.Iq(column.GetColumnName(), name);
                }
                return StringUtil.Ip(column.GetColumnName(), name);
            }
        }

        internal sealed class TableEntryList : MatchableList<StatementAnalyzer.TableEntry, SqlTable>
        {
            public TableEntryList(int value) : base(value)
            {
            }

            /// <summary>
            /// A null catalog or schema on the stored entry skips the check for that part, but the
            /// table name is always compared. For example, an entry stored as (null, dbo, T)
            /// compares only the schema and the name against the lookup table.
            /// </summary>
            protected override bool Matches(StatementAnalyzer.TableEntry entry, SqlTable table, bool ignoreCase)
            {
                if (ignoreCase)
                {
                    if (entry.Table.GetCatalog() != null && !StringUtil.Iq(entry.Table.GetCatalog(), table.GetCatalog()))
                    {
                        return false;
                    }
                    if (entry.Table.GetSchema() != null && !StringUtil.Iq(entry.Table.GetSchema(), table.GetSchema()))
                    {
                        return false;
                    }
                    if (StringUtil.Iq(entry.Table.GetName(), table.GetName()))
                    {
                        return true;
                    }
                }
                else
                {
                    if (entry.Table.GetCatalog() != null && !StringUtil.Ip(entry.Table.GetCatalog(), table.GetCatalog()))
                    {
                        return false;
                    }
                    if (entry.Table.GetSchema() != null && !StringUtil.Ip(entry.Table.GetSchema(), table.GetSchema()))
                    {
                        return false;
                    }
                    if (StringUtil.Ip(entry.Table.GetName(), table.GetName()))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
