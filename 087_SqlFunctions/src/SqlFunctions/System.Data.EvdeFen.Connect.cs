/*
 * Runs UNION queries and the planning around them, unpivots columns into rows, serves inline
 * VALUES tables as result sets, splits wide self-join selects into joined column slices, and
 * builds window function nodes. For a UNION, UnionSelectReader runs both legs up front or defers
 * the bottom leg, serves the top leg's rows first and then appends the bottom leg's values to the
 * same row object, converted to the top leg's column types. For UNION it drops rows whose hash it
 * has already seen. UnionColumnBuilder and UnionLimitOffset plan the union as a single wildcard
 * column and take limit and offset from the union statement. UnpivotColumnBuilder and
 * UnpivotResultSet turn one set of source columns into value and name rows, and ValuesResultSet
 * builds every row of a VALUES table when it is created.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Pushdown reader that returns a UNION as one stream: the top leg's result set is what the
    /// base reader consumes, and the bottom leg is read inside the FetchRow override once the top
    /// leg is exhausted.
    /// </summary>
    class UnionSelectReader : PushdownReader
    {
        /// <summary>
        /// Result sets and statements of the two legs; the statements come from the constructor,
        /// and the result sets are produced by CreateResult (bottomResult may be replaced later by
        /// a deferred full run).
        /// </summary>
        EvdeFen.Sql.IResultSet topResult;
        EvdeFen.Sql.IResultSet bottomResult;
        EvdeFen.Sql.SqlQueryStatement topQuery;
        EvdeFen.Sql.SqlQueryStatement bottomQuery;

        /// <summary>
        /// Holds the hash of every row already returned so FetchRow can skip repeats; it is created
        /// only for UNION, stays null for every other accepted union type, and is emptied in
        /// DisposeResult.
        /// </summary>
        System.Collections.Generic.HashSet<int> seenRowHashes;

        /// <summary>
        /// Metadata of both legs, captured in BuildColumns; topColumns decides the output names and
        /// data types, bottomColumns is used only for width and type comparison.
        /// </summary>
        EvdeFen.Sql.ColumnInfo[] topColumns;
        EvdeFen.Sql.ColumnInfo[] bottomColumns;
        /// <summary>
        /// True only after RewindBottom has put the bottom cursor before its first row; it is reset
        /// to false when the bottom leg runs out, which ends the stream.
        /// </summary>
        bool bottomReady;

        ConnectionTypeConverter converter;
        /// <summary>
        /// Set in CreateResult when the bottom leg was only run in schema-only mode, and cleared
        /// once ReadNextRow has run it fully.
        /// </summary>
        bool bottomDeferred;
        /// <summary>
        /// Saved so the deferred bottom run in ReadNextRow executes with the same outer row and
        /// context as the top leg.
        /// </summary>
        IRow boundRow;
        IQueryContext boundContext;

        /// <summary>
        /// Lower-cased alias or name mapped to the output columns that carry it; filled by
        /// BuildColumnMap and passed to context.Configure in PopulateColumnMap.
        /// </summary>
        TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>> columnMap = new TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>>();

        /// <summary>
        /// The base reader is bound to the left leg's table, so the top leg provides the table
        /// identity; INTERSECT and EXCEPT are rejected here before any query runs.
        /// </summary>
        internal UnionSelectReader(EvdeFen.Sql.IDataAccess dataAccess, IDataSession session, EvdeFen.Sql.SqlSelectUnionStatement statement, EvdeFen.Sql.JoinType joinType, ReentryGuard guard) : base(dataAccess, session, statement.GetLeft().GetTable(), joinType, guard)
        {
            EvdeFen.Sql.UnionType union_type = statement.GetUnionType();
            switch (union_type)
            {
                case EvdeFen.Sql.UnionType.UNION:
                    if (union_type == EvdeFen.Sql.UnionType.UNION)
                    {
                        seenRowHashes = new System.Collections.Generic.HashSet<int>();
                    }
                    break;
                case EvdeFen.Sql.UnionType.INTERSECT:
                case EvdeFen.Sql.UnionType.EXCEPT:
                    throw new System.Exception(union_type + " is not supported.");
                default:
                    break;
            }

            topQuery = statement.GetLeft();
            bottomQuery = statement.GetRight();
            // The converter is used by ConvertBottomValue whenever a bottom column's data type
            // differs from the matching top column.
            converter = session.GetContext().GetTypeConverter();
        }

        /// <summary>
        /// The base call releases the result it was given (the top leg); the bottom leg is not
        /// tracked by the base, so it is closed here.
        /// </summary>
        protected override void ReleaseResult(EvdeFen.Sql.IResultSet result)
        {
            base.ReleaseResult(result);

            // Ensure resources are closed
            if (bottomResult != null)
            {
                bottomResult.Close();
            }
        }

        /// <summary>
        /// Runs one leg through ExecuteComposed inside a trace frame; the exception is stored
        /// before being rethrown so TraceExit in the finally block receives either the error or the
        /// result, and the bare throw keeps the original stack.
        /// </summary>
        EvdeFen.Sql.IResultSet ExecuteLeg(EvdeFen.Sql.SqlQueryStatement query,
            IQueryContext context, IRow row, int flags, string legName)
        {
            System.Exception error = null;
            EvdeFen.Sql.IResultSet result = null;
            try
            {
                if (ExecModel.tracing)
                {
                    ExecModel.TraceEnter("*** Executing " + legName + " union query "
                        + (flags == 2 ? "(Schema only) " : "")
                        + "*** ");
                }
                result = ExecuteComposed(query, row, flags, context);
            }
            catch (System.Exception ex)
            {
                error = ex;
                throw;
            }
            finally
            {
                ExecModel.TraceExit(error, result);
            }
            return result;
        }

        /// <summary>
        /// Runs the top leg with the caller's flags, then picks the flags for the bottom leg; the
        /// returned top result is what the base reader iterates, and the bottom result is kept for
        /// ReadNextRow.
        /// </summary>
        protected override EvdeFen.Sql.IResultSet CreateResult(IQueryContext context,
            EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns, IRow row, int flags)
        {
            boundRow = row;
            boundContext = context;

            topResult = ExecuteLeg(topQuery, context, row, flags, "top");

            // Check the query plan for a union leg in order to
            // determine how to handle the bottom leg of the query
            if (FlagHelpers.HasOption8(flags))
            {
                // Only when option 8 is set are the two tables compared; if their names differ,
                // the bottom leg runs with the original flags.
                EvdeFen.Sql.SqlTable topTable = topQuery.GetTable();
                EvdeFen.Sql.SqlTable bottomTable = bottomQuery.GetTable();
                // In the case of Self-Joins we can't perform pagination
                // on either operation, since we might omit valid rows due
                // to the preload cursor state not having been iterated
                if (StringUtil.NamesEqual(topTable.GetName(), bottomTable.GetName()))
                {
                    // Flag value 2 is the schema-only mode, as the trace text in ExecuteLeg shows.
                    // When both legs read the same table, the bottom leg is only described here
                    // and is run fully once the top leg is done.
                    bottomDeferred = true;
                    flags = 2;
                }
            }
            else if (!FlagHelpers.HasOption2(flags) &&
                context.GetOptions().GetSettings().IsLazyExecution())
            {
                // read only the schema of the bottom leg now and run it fully once the top leg is done
                bottomDeferred = true;
                flags = 2;
            }

            // bottomResult is assigned even in the deferred case because BuildColumns reads its
            // metadata before any bottom row is needed.
            bottomResult = ExecuteLeg(bottomQuery, context, row, flags, "bottom");

            return topResult;
        }

        /// <summary>
        /// The output schema is the top leg's columns, while the bottom metadata is captured only
        /// to check counts and widen sizes in BuildColumnMap; this needs CreateResult to have run
        /// first so bottomResult exists.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo[] BuildColumns(EvdeFen.Sql.IResultSet result, IQueryContext context)
        {
            topColumns = base.BuildColumns(result, context);
            bottomColumns = bottomResult.GetMetadata();
            BuildColumnMap();
            return topColumns;
        }

        /// <summary>
        /// Checks that both legs have the same column count, widens each top column to the bottom
        /// size where needed, and fills columnMap with aliases first and plain names second, so an
        /// alias always wins over a name that shares its key.
        /// </summary>
        void BuildColumnMap()
        {
            // Verify that the # of metadata entries from both queries (must) match
            if (topColumns.Length != bottomColumns.Length)
            {
                throw new System.Exception(
                    string.Format("Queries combined using a UNION must have an equal number of items in their target lists. "
                        + "Top query items: {0}. Bottom query items: {1}",
                        topColumns.Length, bottomColumns.Length));
            }

            TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>> nameMap =
                new TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>>();

            for (int index = 0; index < topColumns.Length; index++)
            {
                EvdeFen.Sql.ColumnInfo topColumn = topColumns[index];
                EvdeFen.Sql.ColumnInfo bottomColumn = bottomColumns[index];

                EvdeFen.Sql.ColumnInfo column = topColumn;

                // Perform dialect consolidation in case of Length mismatch
                int topSize = topColumn.GetColumnSize();
                int bottomSize = bottomColumn.GetColumnSize();
                // Example: top size 10 and bottom size 50 gives a copy of the top column with size
                // 50; top 10 and bottom -1 gives size -1; a negative top size is kept as it is
                // whatever the bottom size.
                if (topSize >= 0 && (topSize < bottomSize || bottomSize < 0))
                {
                    topSize = bottomSize;
                    // Copies every attribute of the top column and changes only the size, so the
                    // output keeps the top leg's names, type, precision and scale.
                    column = new EvdeFen.Sql.MetaInfo(column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(),
                        column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(),
                        0,
                        topSize, column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(),
                        column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference(),
                        EvdeFen.Sql.InfoUtilities.CloneExtraInfo(column));
                }

                string name = column.GetColumnName();
                string alias = column.GetColumnAlias();

                // A column without an alias is keyed by its name, so every column gets at least
                // one entry in columnMap.
                if (StringUtil.IsBlank(alias))
                {
                    alias = name;
                }

                // Keys are lower-cased so that columns differing only in case share one key.
                alias = alias.ToLower();
                name = name.ToLower();

                // Alias entries are merged, so several output columns with the same alias all
                // appear under that key.
                AddColumnMapping(this.columnMap, alias, column, true);

                // When name and alias match, a name entry would only repeat the alias entry, so it
                // is skipped.
                if (StringUtil.NamesEqual(name, alias))
                {
                    continue;
                }

                // Name entries are not merged: the first column with a given name keeps the key
                // and later ones are dropped.
                AddColumnMapping(nameMap, name, column, false);
            }

            // Example: column 1 named a with alias x and column 2 named x with alias y give alias
            // keys x and y; name key a is added, but name key x is dropped because alias x already
            // owns it.
            foreach (string key in nameMap.GetKeyList())
            {
                if (this.columnMap.ContainsKey(key))
                {
                    continue;
                }

                this.columnMap.Put(key, nameMap.Get(key));
            }
        }

        /// <summary>
        /// With a new key, starts a list with the column; with an existing key, either ignores the
        /// column (mergeExisting false) or appends it unless a column with the same name and alias,
        /// compared case-insensitively, is already listed.
        /// </summary>
        void AddColumnMapping(TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>> map, string key, EvdeFen.Sql.ColumnInfo column, bool mergeExisting)
        {
            ItemList<EvdeFen.Sql.ColumnInfo> columns;
            if (map.ContainsKey(key))
            {
                if (!mergeExisting)
                    return;

                columns = map.Get(key);
                {
                    ItemEnumerator2<EvdeFen.Sql.ColumnInfo> enumerator = columns.Iterator();
                    while (enumerator.MoveNext())
                    {
                        EvdeFen.Sql.ColumnInfo existing = enumerator.Current;
                        if (StringUtil.NamesEqual(existing.GetColumnName(), column.GetColumnName())
                            && StringUtil.NamesEqual(existing.GetColumnAlias(), column.GetColumnAlias()))
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                columns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                map.Put(key, columns);
            }
            columns.Add(column);
        }

        /// <summary>
        /// Wraps the single table in a list so context.Configure sees the union's column map
        /// instead of mappings derived from the table itself.
        /// </summary>
        protected override void PopulateColumnMap(EvdeFen.Sql.SqlTable table, IQueryContext context, EvdeFen.Sql.ColumnInfo[] columns)
        {
            ItemList<EvdeFen.Sql.SqlTable> tables = new ItemList<EvdeFen.Sql.SqlTable>();
            tables.Add(table);
            // This conversion guarantees that the UNION keyword (which must override existing
            // column names and aliases) always takes precedence in case of naming conflicts
            context.Configure(false, false, tables, this.columnMap, columns, 0);
        }

        /// <summary>
        /// Positions the bottom cursor before its first row and marks it ready; without this
        /// ReadNextRow treats the bottom leg as finished after the top leg ends.
        /// </summary>
        void RewindBottom()
        {
            bottomResult.Absolute(ResultSetReader2.BeforeFirstRow);
            bottomReady = true;
        }

        /// <summary>
        /// Runs when the base reader finishes with a result: a bottom leg that is not deferred is
        /// rewound here, which is the only place bottomReady becomes true for it.
        /// </summary>
        protected override void DisposeResult(EvdeFen.Sql.IResultSet result)
        {
            base.DisposeResult(result);

            // re-position ahead of time as it would be in an implicit preload scenario
            if (!bottomDeferred)
            {
                RewindBottom();
            }

            // Emptying the hash set makes a later pass start without rows remembered from this
            // one.
            if (seenRowHashes != null)
            {
                seenRowHashes.Clear();
            }
        }

        /// <summary>
        /// Returns the next top row when there is one; otherwise switches to the bottom leg,
        /// running it fully first if it was deferred, and appends the bottom row's values into the
        /// same row object so both legs share one row layout.
        /// </summary>
        IRow ReadNextRow(EvdeFen.Sql.IResultSet result, IRow row)
        {
            IRow next = base.FetchRow(result, row);

            if (next != null)
                return next;

            // When not ready and not deferred, the bottom leg has either run out already or was
            // never rewound, so the union ends here.
            if (!bottomReady)
            {
                if (bottomDeferred)
                {
                    // The deferred run uses the context's current query flags, not the schema-only
                    // flags from CreateResult, so this time it returns rows.
                    int flags = boundContext.GetOptions().GetQueryFlags();
                    bottomResult = ExecuteLeg(bottomQuery, boundContext, boundRow, flags, "bottom");
                    RewindBottom();
                    bottomDeferred = false;
                }
                else
                {
                    return null;
                }
            }

            // Clearing bottomReady on exhaustion makes every later call return null at the
            // not-ready check instead of calling Next on a finished cursor.
            if (!bottomResult.Next())
            {
                bottomReady = false;
                return null;
            }

            {
                // Loops over the bottom leg's own column count but indexes topColumns, relying on
                // BuildColumnMap having confirmed both legs have the same count.
                int count = bottomResult.GetColumnCount();
                for (int index = 0; index < count; index++)
                {
                    // Each bottom value is converted to the top column's type and tagged with the
                    // top column's data type as its format, so bottom rows look like top rows to
                    // the consumer.
                    row.AddItem(new DataValue2(ConvertBottomValue(index, bottomResult.GetValue(index)), topColumns[index].GetDataType(), UsesMirorelTime()));
                }
            }

            return row;
        }

        /// <summary>
        /// Clears the row before each read because ReadNextRow appends values; for UNION it keeps
        /// reading until it finds a row whose hash has not been seen, then records that hash.
        /// </summary>
        protected override IRow FetchRow(EvdeFen.Sql.IResultSet result,
            IRow row)
        {
            IRow next;
            int hash;
            do
            {
                row.Clear();
                next = ReadNextRow(result, row);
                // Without a hash set, or at the end of both legs, the row is returned as read with
                // no duplicate check.
                if (next == null || seenRowHashes == null)
                    return next;
                hash = HashRow(next);
            }
            while (seenRowHashes.Contains(hash));

            // Recording the hash only after the loop means each distinct hash is returned once;
            // rows are compared by hash alone, so two rows with equal HashRow values count as the
            // same row.
            seenRowHashes.Add(hash);

            return next;
        }

        /// <summary>
        /// Values whose two column types match pass through; otherwise the value is formatted by
        /// the converter and that result is converted to the top column's type using the top
        /// column's scale.
        /// </summary>
        object ConvertBottomValue(int index, object value)
        {
            if (topColumns[index].GetDataType() == bottomColumns[index].GetDataType())
            {
                return value;
            }

            return
                converter.ConvertValue(converter.FormatObject(value), topColumns[index].GetDataType(), topColumns[index].GetScale());
        }

        /// <summary>
        /// Duplicate detection depends entirely on IRow's GetHashCode.
        /// </summary>
        int HashRow(IRow row)
        {
            return row.GetHashCode();
        }

        /// <summary>
        /// Registers the watcher on the top result and, once it exists, on the bottom result as
        /// well, so paging notifications come from whichever leg is being read.
        /// </summary>
        protected override void AttachPageWatcher(EvdeFen.Sql.IResultSet result, EvdeFen.Sql.INextPageWatcher watcher)
        {
            result.AddNextPageWatcher(watcher);

            if (bottomResult != null)
            {
                bottomResult.AddNextPageWatcher(watcher);
            }
        }
    }
    /// <summary>
    /// Planner for a union statement: the select list is a single wildcard over the first table,
    /// there is no GROUP BY, the HAVING step and join chain expansion do nothing, implicit joins
    /// are skipped, and ORDER BY, LIMIT and OFFSET come from the union itself.
    /// </summary>
    class UnionColumnBuilder : SelectPlanner
    {
        /// <summary>
        /// Shared between ResolveSelectColumns, which sets it bound to a table, and GetColumnList,
        /// which creates an unbound wildcard only if none has been set yet.
        /// </summary>
        EvdeFen.Sql.SqlColumn wildcardColumn;

        internal UnionColumnBuilder(IQuerySettings settings,
            IDataSession session, EvdeFen.Sql.SqlStatement statement,
            JoinSource<IQuerySettings> source) : base(settings, session, statement, source) { }

        /// <summary>
        /// Rejects legs with explicit column lists of different sizes, then resolves one wildcard
        /// over the first table; tables must hold at least one entry because index 0 is read
        /// without a check.
        /// </summary>
        protected override void ResolveSelectColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, ItemList<EvdeFen.Sql.SqlTable> tables)
        {
            EvdeFen.Sql.SqlSelectUnionStatement union = (EvdeFen.Sql.SqlSelectUnionStatement)GetStatement();

            // If both queries specify a fixed number of columns, they must be equal
            if (union.GetLeft().GetColumns() != null && union.GetRight().GetColumns() != null
                && union.GetLeft().GetColumns().Size() != union.GetRight().GetColumns().Size())
            {
                throw new System.Exception("Queries combined using a UNION operator must have an equal number of expressions in their target lists");
            }

            EvdeFen.Sql.SqlTable table = tables.Get(0);
            EvdeFen.Sql.SqlColumn wildcard = new EvdeFen.Sql.SqlWildcardColumn(table);

            this.wildcardColumn = wildcard;

            ChildNode expression = new WildcardExpression(0,
                wildcard.GetColumnName(),
                table);

            // The wildcard is resolved through the ORDER BY column resolver, and each resulting
            // column node is then bound to its table.
            ItemEnumerator2<ColumnNode> nodes =
                ResolveOrderColumns((ICondition)expression,
                    null,
                    null,
                    false,
                    tables).Iterator();
            while (nodes.MoveNext())
            {
                ColumnNode node = nodes.Current;

                ResolveColumnTable(node, tables);
            }
        }

        /// <summary>
        /// Uses the base result when it has one; otherwise it falls back to the right leg's table,
        /// so a union whose left side yields no table still gets a table model.
        /// </summary>
        protected override EvdeFen.Sql.SqlTable GetTableOf(EvdeFen.Sql.SqlStatement statement)
        {
            // Pick the right model for the field descriptors
            EvdeFen.Sql.SqlTable table = base.GetTableOf(statement);
            if (table == null)
            {
                table = ((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight().
                    GetTable();
            }
            return table;
        }

        /// <summary>
        /// A union has no GROUP BY of its own, so none is reported.
        /// </summary>
        protected override EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> GetGroupByList(EvdeFen.Sql.SqlStatement statement)
        {
            return null;
        }

        protected override EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> GetOrderByList(EvdeFen.Sql.SqlStatement statement)
        {
            return ((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetOrderBy();
        }

        protected override void ApplyHavingClause(EvdeFen.Sql.SqlStatement statement, ItemList<EvdeFen.Sql.SqlTable> tables)
        {
            // Ignore RowFilter
        }

        /// <summary>
        /// Always returns a one-item list holding the shared wildcard, so the union's own select
        /// list is never expanded here.
        /// </summary>
        protected override EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetColumnList(EvdeFen.Sql.SqlStatement statement)
        {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns =
                new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();

            if (this.wildcardColumn == null)
            {
                this.wildcardColumn = new EvdeFen.Sql.SqlWildcardColumn();
            }

            columns.Add(this.wildcardColumn);
            return columns;
        }

        /// <summary>
        /// Returns the table unchanged, so no implicit joins are added for a union.
        /// </summary>
        protected override EvdeFen.Sql.SqlTable ApplyImplicitJoins(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlTable table)
        {
            return table;
        }

        protected override void ExpandJoinChain(ItemList<EvdeFen.Sql.SqlTable> tables)
        {
            // Ignore
        }

        /// <summary>
        /// The union's LIMIT becomes the context depth and its OFFSET the number of rows to skip.
        /// </summary>
        protected override void ApplyLimitOffsetClause(EvdeFen.Sql.SqlStatement statement, IQueryContext context)
        {
            EvdeFen.Sql.SqlSelectUnionStatement union = (EvdeFen.Sql.SqlSelectUnionStatement)statement;
            context.SetDepth(union.GetLimit());
            context.Skip(union.GetOffset());
        }
    }
    /// <summary>
    /// Select builder that reads limit and offset from the union statement; the source statement
    /// must be a union, or the cast throws.
    /// </summary>
    internal class UnionLimitOffset : SelectBuilder
    {
        public UnionLimitOffset(IQuerySettings settings, IDataSession session, IQueryContext context) : base(settings, session, context)
        {
        }

        protected override int GetLimitOf(JoinSource<IQuerySettings> source)
        {
            return ((EvdeFen.Sql.SqlSelectUnionStatement)source.GetStatement()).GetLimit();
        }

        protected override int GetOffsetOf(JoinSource<IQuerySettings> source)
        {
            return ((EvdeFen.Sql.SqlSelectUnionStatement)source.GetStatement()).GetOffset();
        }
    }

    /// <summary>
    /// Unpivot source: the first two formula parameters name the output value column and the output
    /// name column, every later parameter names a source column to turn into rows, and
    /// maxNameLength sizes the name column.
    /// </summary>
    internal sealed class UnpivotColumnBuilder : ResultSetSource
    {
        ItemList<string> valueNames;
        ItemList<string> outputNames;
        int maxNameLength;

        public UnpivotColumnBuilder(EvdeFen.Sql.SqlFormulaColumn column, ICondition parent, ItemList<EvdeFen.Sql.SqlTable> tables) : base(column.GetAlias(), parent)
        {
            ParseParameters(column);
        }

        /// <summary>
        /// Example: parameters val, col, A, BB, CCC give outputNames [val, col], valueNames [A, BB,
        /// CCC] and maxNameLength 3; every parameter must be a column, or the cast throws.
        /// </summary>
        void ParseParameters(EvdeFen.Sql.SqlFormulaColumn column)
        {
            valueNames = new ItemList<string>();
            this.outputNames = new ItemList<string>();
            foreach (EvdeFen.Sql.SqlExpression parameter in column.GetParameters())
            {
                if (this.outputNames.Size() < 2)
                {
                    this.outputNames.Add(((EvdeFen.Sql.SqlColumn)parameter).GetColumnName());
                }
                else
                {
                    string name = ((EvdeFen.Sql.SqlColumn)parameter).GetColumnName();

                    if (name.Length > maxNameLength)
                    {
                        maxNameLength = name.Length;
                    }

                    valueNames.Add(name);
                }
            }
        }

        /// <summary>
        /// A replacement whose source name equals either output name, compared case-insensitively,
        /// is ignored, so references to the generated columns do not replace a child; all other
        /// replacements go to the base.
        /// </summary>
        public override void Replace(ChildNode original,
            ChildNode replacement)
        {
            if (replacement != null)
            {
                if (StringUtil.NamesEqual(((ICondition)replacement).GetSourceName(), this.outputNames.Get(0))
                    || StringUtil.NamesEqual(((ICondition)replacement).GetSourceName(), this.outputNames.Get(1)))
                {
                    return;
                }
            }
            base.Replace(original, replacement);
        }

        /// <summary>
        /// Intentionally empty: nothing is opened before OpenResultSet builds the rows.
        /// </summary>
        protected override void BeginOpen(IQueryContext context)
        {
        }

        /// <summary>
        /// Builds exactly two output columns from the first child's metadata and requires every
        /// later child to have the same data type; with no sources it throws, and sources with no
        /// children leave the result null.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo[] ReadColumnInfos()
        {
            ICondition[] sources = IsGrouped();

            if (sources == null || sources.Length == 0)
            {
                throw new System.Exception("Unpivot columns should be specified.");
            }

            EvdeFen.Sql.ColumnInfo[] result = null;
            int dataType = int.MaxValue;

            foreach (ICondition source in sources)
            {
                int position = 0;
                foreach (ICondition child in source.GetChildren())
                {
                    // The depth and position passed here are the child's own depth and its index
                    // within its source, counted again from zero for each source.
                    EvdeFen.Sql.ColumnInfo info = child.GetColumnInfo(child.GetDepth(), position);
                    if (result == null)
                    {
                        dataType = info.GetDataType();
                        result = new EvdeFen.Sql.ColumnInfo[2];
                        // The value column copies the first child's type, size, precision, scale
                        // and flags but uses the unpivot label as table name and outputNames[0] as
                        // its name.
                        result[0] = new EvdeFen.Sql.MetaInfo(this.GetMaxValue(),
                            info.GetCatalogName(), info.GetSchemaName(), this.GetLabel(), this.GetLabel(),
                            this.outputNames.Get(0), this.outputNames.Get(0),
                            info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(),
                            info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(),
                            info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(),
                            null, null, null);
                        // The name column has fixed metadata, and its size is maxNameLength so it
                        // can hold the longest source column name.
                        result[1] = new EvdeFen.Sql.MetaInfo(this.GetMaxValue(),
                            "", "", this.GetLabel(), this.GetLabel(),
                            this.outputNames.Get(1), this.outputNames.Get(1),
                            16, 0, maxNameLength, 0, 0,
                            false, false, false, true, true, false, false,
                            null, null, null);
                    }
                    else if (info.GetDataType() != dataType)
                    {
                        throw new System.Exception("Incomparable type of unpivot columns.");
                    }
                    position++;
                }
            }
            return result;
        }

        /// <summary>
        /// Each outer row produces a new result set that pairs the child values for that row with
        /// valueNames.
        /// </summary>
        protected override EvdeFen.Sql.IResultSet OpenResultSet(IRow row)
        {
            return new UnpivotResultSet(valueNames,
                GetChildRowSource(row),
                GetColumnInfos()
                );
        }

        /// <summary>
        /// The cast relies on the unpivot result set returning IComparableValue objects from every
        /// column.
        /// </summary>
        protected override IComparableValue CreateColumn(EvdeFen.Sql.IResultSet result,
            int index)
        {
            return (IComparableValue)result.GetValue(index);
        }
    }

    /// <summary>
    /// In-memory result set with one row per value: column 0 returns the value at the current
    /// position and any other column returns the name at the same index, so names and values are
    /// paired by position.
    /// </summary>
    internal sealed class UnpivotResultSet : EvdeFen.Sql.IResultSet
    {
        ItemList<string> names;
        ItemList<IComparableValue> values;
        EvdeFen.Sql.ColumnInfo[] metadata;
        int position = -1;

        public UnpivotResultSet(ItemList<string> names,
            ItemList<IComparableValue> values,
            EvdeFen.Sql.ColumnInfo[] metadata)
        {
            this.names = names;
            this.values = values;
            this.metadata = metadata;
        }

        /// <summary>
        /// Only forward reading is supported.
        /// </summary>
        public bool Previous()
        {
            return false;
        }

        public bool Next()
        {
            // Example: with 3 values, position moves -1 to 0, 1, 2 and the fourth call returns
            // false without moving.
            if ((position + 1) >= values.Size())
                return false;
            position++;
            return true;
        }

        /// <summary>
        /// Only -1, meaning before the first row, is accepted; every other target returns false and
        /// leaves the position as it is.
        /// </summary>
        public bool Absolute(int row)
        {
            if (row == -1)
            {
                position = -1;
                return true;
            }
            return false;
        }

        public void Close()
        {
            this.names = null;
            values = null;
        }

        public EvdeFen.Sql.ColumnInfo[] GetMetadata()
        {
            return metadata;
        }

        /// <summary>
        /// Returns null before the first Next and after the end; the name is wrapped with format 16
        /// and no special time handling.
        /// </summary>
        public object GetValue(int column)
        {
            if (position < 0
                || position >= values.Size())
            {
                return null;
            }

            if (column != 0)
            {
                IComparableValue name = new DataValue2(this.names.Get(position),
                    16,
                    false);

                return name;
            }
            return values.Get(position);
        }

        /// <summary>
        /// The requested data type is ignored; values come back exactly as GetValue(int) returns
        /// them.
        /// </summary>
        public object GetValue(int column,
            int dataType)
        {
            return GetValue(column);
        }

        public int GetColumnCount()
        {
            return metadata.Length;
        }

        public int GetRowsAffected()
        {
            return 0;
        }

        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
        {
            // Do nothing
        }
    }
    partial class StringUtil
    {
        /// <summary>
        /// All these comparisons use string.Compare with ignoreCase true, which follows the current
        /// culture; null sorts before any string and two nulls compare equal.
        /// </summary>
        public static int CompareNames(string first, string second)
        {
            return string.Compare(first, second, true);
        }

        public static int CompareValues(string first, string second)
        {
            return string.Compare(first, second, true);
        }

        /// <summary>
        /// Two nulls are equal here, while null and an empty string are not.
        /// </summary>
        public static bool NamesEqual(string first, string second)
        {
            return CompareNames(first, second) == 0;
        }

        /// <summary>
        /// Only null and the empty string count as blank; whitespace does not.
        /// </summary>
        public static bool IsBlank(string value)
        {
            return value == null || value.Length == 0;
        }
    }

    /// <summary>
    /// Data value carrying an integer format code next to the wrapped value; the one-argument
    /// constructor uses -99 and no special time handling.
    /// </summary>
    internal class DataValue2 : DataValue, IComparableValue
    {
        int format;
        public DataValue2(object value) : this(value, -99, false)
        {
        }

        public DataValue2(object value,
            int format,
            bool useMirorelTime) : base(value, useMirorelTime)
        {
            this.format = format;
        }

        public override int GetFormat()
        {
            return format;
        }
    }

    /**
	 * Simple class wrapping a count operation for WindowResults
	 * mutation
	 */
    internal class CountingValue : DataValue2
    {
        /// <summary>
        /// Starts at zero and grows by one on each Increment; it is independent of the wrapped
        /// value.
        /// </summary>
        long count;

        public CountingValue(object value) : base(value, -99, false)
        {
        }

        public void Increment()
        {
            count++;
        }

        public long GetCount()
        {
            return count;
        }
    }

    /**
	 * Simple class wrapping a avg operation for WindowResults
	 * mutation
	 */
    internal sealed class SwappableValue : CountingValue
    {
        /// <summary>
        /// Second value next to the wrapped one, starting as a decimal zero until SetCurrent
        /// replaces it.
        /// </summary>
        IComparableValue current;

        public SwappableValue(object value) : base(value)
        {
            current = new DataValue2(decimal.Zero);
        }

        public IComparableValue GetCurrent()
        {
            return current;
        }

        public void SetCurrent(IComparableValue value)
        {
            current = value;
        }
    }

    /// <summary>
    /// Value that gathers inputs instead of storing them: each UpdateValue call appends to a list,
    /// and Accumulate reduces that list to its median.
    /// </summary>
    internal sealed class AggregateValue : CountingValue
    {

        ItemList<IComparableValue> values = new ItemList<IComparableValue>();

        public AggregateValue() : base(null)
        {
        }

        public void Accumulate(int kind, IQuerySettings settings)
        {
            // The median is computed over every value gathered since the last Accumulate, in the
            // mode given by kind, and the list is then emptied.
            IComparableValue median = new MedianCalculator(settings).Median(values, kind);
            values.Clear();
            // Calls the base UpdateValue so the median becomes the stored value instead of being
            // appended to the list.
            base.UpdateValue(median.GetValue());
        }

        /// <summary>
        /// Null means no values have been gathered since the last Accumulate.
        /// </summary>
        public override bool IsNull()
        {
            return values.Size() == 0;
        }

        public override void UpdateValue(object value)
        {
            values.Add((IComparableValue)value);
        }
    }

    /// <summary>
    /// Result set for an inline VALUES table: every row is evaluated and converted in the
    /// constructor, and the metadata is taken from the first row.
    /// </summary>
    internal class ValuesResultSet : EvdeFen.Sql.IResultSet
    {
        ItemList<object[]> rows;
        readonly EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> aliases;
        EvdeFen.Sql.ColumnInfo[] metadata;
        readonly ValueConverter converter;
        int position = -1;

        private ValuesResultSet(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> columns,
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> values)
        {
            converter = new ValueConverter();

            // A missing alias list becomes an empty one so the Size checks in LoadRows need no
            // null test.
            aliases = columns != null ? columns : new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
            LoadRows(values);
        }

        /// <summary>
        /// An expression list gives a row with one cell per item, a single expression gives a
        /// one-cell row, and a null expression adds a null row; the first row decides column count,
        /// types and names.
        /// </summary>
        void LoadRows(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> values)
        {
            int count = values.Size();
            rows = new ItemList<object[]>(count);

            for (int rowIndex = 0; rowIndex < count; rowIndex++)
            {
                EvdeFen.Sql.SqlExpression expression = values.Get(rowIndex);
                object[] row = null;

                if (expression is EvdeFen.Sql.SqlExpressionList)
                {
                    // VALUES (...),(...)...
                    EvdeFen.Sql.SqlExpression[] items = ((EvdeFen.Sql.SqlExpressionList)expression).GetExprList();
                    row = new object[items.Length];

                    // Metadata is sized from the first row only, so later rows are expected to
                    // have the same number of items.
                    if (rowIndex == 0)
                    {
                        metadata = new EvdeFen.Sql.ColumnInfo[items.Length];
                    }

                    for (int columnIndex = 0;
                        columnIndex < items.Length; columnIndex++)
                    {
                        if (rowIndex == 0)
                        {
                            // Column types come from the first row's evaluated values; example:
                            // VALUES (1, 'a'), (2, 'b') with one alias x gives columns named x and
                            // Column1.
                            int dataType = items[columnIndex].Evaluate().GetDataType();
                            string name = "Column" + columnIndex;

                            if (columnIndex < aliases.Size())
                            {
                                name = ((EvdeFen.Sql.SqlGeneralColumn)aliases.Get(columnIndex)).GetColumnName();
                            }

                            metadata[columnIndex] =
                                EvdeFen.Sql.MetaInfo.CreateFrom(columnIndex, null,
                                    null, name, name,
                                    new EvdeFen.Sql.ColumnInfo(name, dataType, columnIndex));
                        }

                        object original = items[columnIndex].Evaluate().GetOriginalValue();

                        try
                        {
                            // Every cell is converted to its column's type from the first row; a
                            // value that fails to convert leaves that cell null.
                            row[columnIndex] = converter.GetValueAsObject(original, metadata[columnIndex].GetDataType(), metadata[columnIndex].GetScale(), "");
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                else if (expression != null)
                {
                    // VALUES (literal)
                    if (rowIndex == 0)
                    {
                        string name = "Column0";
                        if (aliases.Size() > 0)
                        {
                            name = ((EvdeFen.Sql.SqlGeneralColumn)aliases.Get(0)).GetColumnName();
                        }

                        metadata = new EvdeFen.Sql.ColumnInfo[]
                        {
                        EvdeFen.Sql.MetaInfo.CreateFrom(0, null, null, name, name,
                            new EvdeFen.Sql.ColumnInfo(name, expression.Evaluate().GetDataType(), 0))
                        };
                    }
                    // The single-value form uses the metadata built from row 0, so every row of
                    // this form has one column.
                    row = new object[1];

                    object original = expression.Evaluate().GetOriginalValue();

                    try
                    {
                        row[0] = converter.GetValueAsObject(original, metadata[0].GetDataType(), metadata[0].GetScale(), "");
                    }
                    catch (System.Exception)
                    {
                    }
                }

                rows.Add(row);
            }
        }

        /// <summary>
        /// A VALUES table is a function value table named VALUES_DERIVED_TABLE, compared
        /// case-insensitively.
        /// </summary>
        public static bool IsValuesTable(EvdeFen.Sql.SqlTable table)
        {
            return table.IsFunctionValueTable() && StringUtil.NamesEqual(table.GetName(),
                "VALUES_DERIVED_TABLE");
        }

        public static EvdeFen.Sql.IResultSet Create(EvdeFen.Sql.SqlTableValues values)
        {
            return new ValuesResultSet(values.GetColumns(),
                values.GetValues());
        }

        public bool Previous()
        {
            return false;
        }

        /// <summary>
        /// The position is moved before the check, so once the rows run out every further call also
        /// returns false.
        /// </summary>
        public bool Next()
        {
            position++;

            return position < rows.Size();
        }

        /// <summary>
        /// Only the before-first position is supported, which lets a reader rewind to the start.
        /// </summary>
        public bool Absolute(int row)
        {
            if (row == -1)
            {
                position = -1;
                return true;
            }
            return false;
        }

        public void Close()
        {
        }

        public EvdeFen.Sql.ColumnInfo[] GetMetadata()
        {
            return metadata;
        }

        /// <summary>
        /// Only the column index is checked; the position is expected to be on a row after a Next
        /// that returned true.
        /// </summary>
        public object GetValue(int column)
        {
            if (column < 0 || column >= GetColumnCount())
            {
                return null;
            }

            return rows.Get(position)[column];
        }

        /// <summary>
        /// The data type argument is ignored; the cell is returned as converted at construction
        /// time.
        /// </summary>
        public object GetValue(int column,
            int dataType)
        {
            if (column < 0 || column >= GetColumnCount())
            {
                return null;
            }

            return rows.Get(position)[column];
        }

        public int GetColumnCount()
        {
            return metadata.Length;
        }

        /// <summary>
        /// Returns -1 for rows affected, unlike UnpivotResultSet, which returns 0.
        /// </summary>
        public int GetRowsAffected()
        {
            return -1;
        }

        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
        {
        }
    }

    /// <summary>
    /// Rewrites a grouped single select whose columns exceed the group limit into several column
    /// slices, each a copy of the select, inner joined on the tables' key columns and wrapped in an
    /// outer SELECT *.
    /// </summary>
    internal sealed class SelfJoinSlicer : TableStatementResolver
    {
        QueryPlan plan;
        public SelfJoinSlicer(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.IFunctionResolver resolver, QueryPlan plan) : base(statement, resolver)
        {
            this.plan = plan;
        }

        /// <summary>
        /// Slice aliases get a unique generated prefix plus the index of the first column in that
        /// slice.
        /// </summary>
        string SliceAlias(int index)
        {
            return QueryStatementBuilder.NextUniqueName("VST_") + index;
        }

        /// <summary>
        /// For a source table or a table with a join, adds every key column reported by the source
        /// context and throws when there is none; it then recurses into the joined table and any
        /// nested join, so keys from the whole join chain end up in one list.
        /// </summary>
        void CollectKeyColumns(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keys, QueryPlan plan)
        {
            if (table.IsSourceTable() || table.HasJoin())
            {
                EvdeFen.Sql.ColumnInfo[] columns = plan.GetSourceContext().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                bool found = false;
                foreach (EvdeFen.Sql.ColumnInfo column in columns)
                {
                    if (column.GetIsKey())
                    {
                        keys.Add(new EvdeFen.Sql.SqlGeneralColumn(table, column.GetColumnName()));
                        found = true;
                    }
                }
                if (!found)
                {
                    throw new System.Exception("Primary key not found in '" + table.GetName() + "' in order to calculate a self-join query.");
                }
            }

            if (table.HasJoin())
            {
                CollectKeyColumns(table.GetJoin().GetTable(), keys, plan);
            }

            if (table.IsNestedJoinTable())
            {
                CollectKeyColumns(table.GetNestedJoin(), keys, plan);
            }
        }

        /// <summary>
        /// Fills and returns the given keys collection, so the key order follows the statement's
        /// tables and their join chains.
        /// </summary>
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> CollectAllKeyColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keys, QueryPlan plan)
        {
            foreach (EvdeFen.Sql.SqlTable table in tables)
            {
                CollectKeyColumns(table, keys, plan);
            }
            return keys;
        }

        /// <summary>
        /// Returns one slice-qualified reference per key, in the same order as keyColumns, which
        /// lets BuildQuery pair keys of neighbouring slices by index.
        /// </summary>
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> MapKeyColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, string sliceName, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sliceColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns)
        {
            TypedHashtable<EvdeFen.Sql.SqlTable, EvdeFen.Sql.SqlTable> tableMap = new TypedHashtable<EvdeFen.Sql.SqlTable, EvdeFen.Sql.SqlTable>();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> mapped = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            foreach (EvdeFen.Sql.SqlColumn key in keyColumns)
            {
                EvdeFen.Sql.SqlTable sourceTable = key.GetTable();
                // All source tables map to slice tables named by the same slice alias, and each
                // source table gets its own instance.
                EvdeFen.Sql.SqlTable sliceTable = tableMap.Get(sourceTable);
                if (sliceTable == null)
                {
                    sliceTable = new EvdeFen.Sql.SqlTable(sliceName);
                    tableMap.Put(sourceTable, sliceTable);
                }
                EvdeFen.Sql.SqlColumn match = null;
                foreach (EvdeFen.Sql.SqlColumn candidate in sliceColumns)
                {
                    // A slice column matches a key when the names are equal and the table aliases
                    // are equal, or when neither side has a table.
                    if (candidate is EvdeFen.Sql.SqlGeneralColumn && StringUtil.NamesEqual(candidate.GetColumnName(), key.GetColumnName()))
                    {
                        EvdeFen.Sql.SqlTable candidateTable = candidate.GetTable();
                        EvdeFen.Sql.SqlTable keyTable = key.GetTable();
                        if (candidateTable != null && keyTable != null && StringUtil.NamesEqual(candidateTable.GetAlias(), keyTable.GetAlias()))
                        {
                            match = candidate;
                            break;
                        }
                        else if (candidateTable == null && keyTable == null)
                        {
                            match = candidate;
                            break;
                        }
                    }
                }
                // A key not already selected by the slice is added to it under a unique alias, and
                // also to the outer column list.
                if (match == null)
                {
                    match = new EvdeFen.Sql.SqlGeneralColumn(sourceTable, key.GetColumnName(), QueryStatementBuilder.NextUniqueName("VSPK"));
                    sliceColumns.Add(match);
                    outerColumns.Add(match);
                }
                EvdeFen.Sql.SqlGeneralColumn mappedColumn = new EvdeFen.Sql.SqlGeneralColumn(sliceTable, match.GetAlias());
                mapped.Add(mappedColumn);
            }
            return mapped;
        }

        /// <summary>
        /// Returns null, leaving the statement unsliced, unless the root is a NumberedGroup holding
        /// exactly one select whose columns need more than one slice.
        /// </summary>
        protected override EvdeFen.Sql.SqlQueryStatement BuildQuery(EvdeFen.Sql.IDataStatement statement)
        {
            EvdeFen.Sql.SqlStatement root = statement.GetQuery().GetQuery().GetStatement();
            if (!(root is NumberedGroup))
            {
                return null;
            }
            ItemList<EvdeFen.Sql.SqlQueryStatement> statements = ((NumberedGroup)root).GetStatements();
            if (statements == null || statements.Size() != 1 || !(statements.Get(0) is EvdeFen.Sql.SqlSelectStatement))
            {
                return null;
            }
            EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)statements.Get(0);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = select.GetColumns();
            int sliceSize = ((NumberedGroup)root).GetGroupLimit();
            TypedHashtable<string, string> aliasMap = new TypedHashtable<string, string>();
            ItemList<EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>> slices = new ItemList<EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>();
            ItemList<string> sliceNames = new ItemList<string>();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> slice = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            slices.Add(slice);
            string sliceName = SliceAlias(0);
            sliceNames.Add(sliceName);
            // Example: 5 columns with a group limit of 2 give slices [c0, c1], [c2, c3], [c4]; the
            // last column is checked before the size test, so a full last slice never leaves an
            // empty slice behind.
            for (int index = 0; index < columns.Size(); index++)
            {
                EvdeFen.Sql.SqlColumn column = columns.Get(index);
                string qualifiedName = sliceName;
                string alias = null;
                EvdeFen.Sql.SqlTable table = column.GetTable();
                if (table == null)
                {
                    table = select.GetTable();
                }
                alias = table.GetAlias();
                qualifiedName += alias;
                aliasMap.Put(qualifiedName, alias);
                slice.Add(column);
                // With a single slice, including a group limit of zero or one at least as large as
                // the column count, no rewrite is needed.
                if (index + 1 == columns.Size())
                {
                    if (slices.Size() != 1)
                    {
                        break;
                    }
                    if (ExecModel.tracing)
                    {
                        ExecModel.TraceLine("Slicing is not required");
                    }
                    return null;
                }
                if (slice.Size() == sliceSize)
                {
                    slice = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                    slices.Add(slice);
                    sliceName = SliceAlias(index + 1);
                    sliceNames.Add(sliceName);
                }
            }

            // Keys are collected after slicing so every slice can be joined on the same key
            // columns.
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns = CollectAllKeyColumns(select.GetTables(), new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>(), plan);
            EvdeFen.Sql.SqlTable joined = null;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> previousKeys = null;
            EvdeFen.Sql.SqlSelectStatement outer = new EvdeFen.Sql.SqlSelectStatement(select.GetDialectProcessor());
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            // The outer query selects everything from the joined slices, with any added key
            // columns appended to its list.
            outerColumns.Add(new EvdeFen.Sql.SqlWildcardColumn());
            outer.SetColumns(outerColumns);
            SelectSnapshot result = new SelectSnapshot(outer, false, false);
            // Slices are processed from last to first: the last slice becomes the base derived
            // table, and each earlier slice is inner joined to what has been built so far.
            for (int sliceIndex = slices.Size() - 1; sliceIndex >= 0; sliceIndex--)
            {
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sliceColumns = slices.Get(sliceIndex);
                string name = sliceNames.Get(sliceIndex);
                EvdeFen.Sql.SqlSelectStatement sliceSelect = (EvdeFen.Sql.SqlSelectStatement)select.Clone();
                sliceSelect = new SelectSnapshot(sliceSelect, false, false);
                sliceSelect.SetColumns(sliceColumns);
                if (sliceIndex == slices.Size() - 1)
                {
                    previousKeys = MapKeyColumns(keyColumns, name, sliceColumns, result.GetColumns());
                    joined = new EvdeFen.Sql.SqlTable(sliceSelect, name);
                }
                else
                {
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keys = MapKeyColumns(keyColumns, name, sliceColumns, result.GetColumns());
                    EvdeFen.Sql.SqlConditionNode condition = null;
                    // Example with keys k1 and k2: index 0 sets the condition to the k1 equality,
                    // and index 1 makes it k2 equality AND k1 equality; a single key breaks out
                    // after index 0.
                    for (int keyIndex = 0; keyIndex < previousKeys.Size(); keyIndex++)
                    {
                        EvdeFen.Sql.SqlColumn previousKey = previousKeys.Get(keyIndex);
                        EvdeFen.Sql.SqlCriteria criteria = new EvdeFen.Sql.SqlCriteria(
                            keys.Get(keyIndex),
                            EvdeFen.Sql.ComparisonType.EQUAL,
                            previousKey
                            );
                        if (keyIndex == 0)
                        {
                            condition = criteria;
                            if (previousKeys.Size() != 1)
                            {
                                continue;
                            }
                            break;
                        }
                        condition = new EvdeFen.Sql.SqlCondition(
                            criteria,
                            EvdeFen.Sql.SqlLogicalOperator.And,
                            condition
                            );
                    }
                    EvdeFen.Sql.SqlJoin join = new EvdeFen.Sql.SqlJoin(
                        EvdeFen.Sql.JoinType.INNER,
                        joined,
                        condition
                        );
                    // The joined table is a nested query named by the slice alias, holding this
                    // slice's select and the join to the slices built before it.
                    joined = new EvdeFen.Sql.SqlTable(
                        (string)null,
                        (string)null,
                        "NESTED_QUERY",
                        name,
                        join,
                        (EvdeFen.Sql.SqlTable)null,
                        sliceSelect,
                        (EvdeFen.Sql.SqlTableValues)null,
                        (EvdeFen.Sql.SqlCrossApply)null,
                        (EvdeFen.Sql.SqlPIVOT)null
                        );
                    // The next earlier slice is joined against this slice's keys.
                    previousKeys = keys;
                }
            }
            result.SetTable(joined);
            return result;
        }

        /// <summary>
        /// The boolean option is always passed to the base as false, whatever the caller gives.
        /// </summary>
        protected override QueryExecutor CreateExecution(IDataSession session, IStatementContext context, bool option)
        {
            return base.CreateExecution(session, context, false);
        }
    }

    internal abstract class WindowFunctionBase : FormulaColumnBase
    {
        EvdeFen.Sql.SqlFormulaColumn formulaColumn;

        /// <summary>
        /// When the parent is nested, walks to the root condition and requires it to be grouped,
        /// otherwise rejecting the call as a HAVING or WHERE use; it then picks the node class by
        /// the function name, compared case-insensitively, and throws for any other name.
        /// </summary>
        public static ChildNode CreateWindowFunction(EvdeFen.Sql.SqlFormulaColumn column, ICondition parent)
        {
            if (parent != null)
            {
                if (parent.IsNested())
                {
                    for (; parent.GetParent() != null; parent = parent.GetParent())
                        ;

                    if (!parent.IsGrouped())
                    {
                        throw new System.Exception("Window function is not allowed in " + (parent.IsOrderedBy() ? "HAVING clause" : "WHERE clause"));
                    }
                }
            }

            if (StringUtil.NamesEqual(column.GetColumnName(), "TumblingWindow"))
            {
                return new TumblingWindowColumn(column, parent);
            }
            else if (StringUtil.NamesEqual(column.GetColumnName(), "HoppingWindow"))
            {
                return new WindowColumn(column, parent);
            }
            else if (StringUtil.NamesEqual(column.GetColumnName(), "_ROW_NUMBER_"))
            {
                return new RowNumberColumn(column, parent);
            }
            else
            {
                throw new System.Exception("Unsupported windowing function " + column.GetColumnName());
            }
        }

        /// <summary>
        /// ApplyWindowAggregate receives the term values read by ReadRowValue with a null state;
        /// ComputeWindowResult receives those gathered by EvaluateRow.
        /// </summary>
        protected abstract IComparableValue ApplyWindowAggregate(ItemList<IComparableValue> values, object state);
        
        protected abstract IComparableValue ComputeWindowResult(ItemList<IComparableValue> values);

        public EvdeFen.Sql.SqlFormulaColumn GetFormulaColumn()
        {
            return formulaColumn;
        }

        protected WindowFunctionBase(EvdeFen.Sql.SqlFormulaColumn column, string alias, ICondition parent) : base(column, alias, parent)
        {
            formulaColumn = column;
        }

        /// <summary>
        /// Visits every term with the context so each resolves its own metadata; the window
        /// function reports no column info of its own.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo ResolveColumnInfo(IQueryContext context)
        {
            ItemEnumerator2<ChildNode> terms = GetTerms().Iterator();
            while (terms.MoveNext())
                terms.Current.Visit(context);
            return null;
        }

        /// <summary>
        /// Gathers each term's ResolveResultType for the row, in term order, and passes the list to
        /// the subclass aggregate.
        /// </summary>
        protected override IComparableValue ReadRowValue(IRow row)
        {
            ItemList<IComparableValue> values = new ItemList<IComparableValue>();
            ItemEnumerator2<ChildNode> terms = GetTerms().Iterator();
            while (terms.MoveNext())
            {
                IComparableValue value = ((ICondition)terms.Current).ResolveResultType(row);
                values.Add(value);
            }
            return ApplyWindowAggregate(values, null);
        }

        /// <summary>
        /// Same gathering as ReadRowValue but through ResolveTypeWith, with the list passed to
        /// ComputeWindowResult.
        /// </summary>
        protected override IComparableValue EvaluateRow(IRow row)
        {
            ItemList<IComparableValue> values = new ItemList<IComparableValue>();
            ItemEnumerator2<ChildNode> terms = GetTerms().Iterator();
            while (terms.MoveNext())
            {
                IComparableValue value = terms.Current.ResolveTypeWith(row);
                values.Add(value);
            }
            return ComputeWindowResult(values);
        }
    }
}
