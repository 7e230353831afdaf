/*
 * Binds a parsed SELECT statement to its source tables. It turns the select list, WHERE, join
 * conditions, GROUP BY, ORDER BY, HAVING and OVER clauses into a tree of bound nodes, and records
 * every leaf column reference in a ColumnIndex keyed by table alias and column alias. GetTables
 * drives the binding in a fixed order. BindExpression dispatches each expression by type to the
 * specialised Bind methods, ExpandColumnRefs collects the leaf columns, and BindColumnToTable
 * gives each leaf a table and registers it. Later, WriteNode merges the index into the binder
 * returned by GetInner, checks the grouping rules, and hands the columns grouped by table to the
 * sink.
 */
namespace DataAccess {
	using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    /// <summary>
    /// Statement node that does the binding for one query level. Subqueries get their own
    /// SelectBinder instances, each with its own column index.
    /// </summary>
    internal class SelectBinder : StatementNode<IQueryContext> {
        /// <summary>
        /// Passed unchanged to every subquery node this binder creates, and to the nested binders
        /// used for correlation.
        /// </summary>
        private QueryContext queryContext;
        /// <summary>
        /// Set by BindGroupAndOrder and passed to the sink in WriteNode. It is true when ORDER BY
        /// cannot be folded into the GROUP BY keys.
        /// </summary>
        private bool separateOrdering;
        /// <summary>
        /// Upper-cased function names treated as aggregates. The names are stored upper-case, so
        /// lookups through IsAggregateFunction match in any letter case.
        /// </summary>
        private static HashSet<string> aggregateFunctions;
        /// <summary>
        /// Upper-cased function names that may carry an OVER clause. The set overlaps the aggregate
        /// set, and membership in either set routes a formula through the aggregate branch of
        /// BindColumn.
        /// </summary>
        private static HashSet<string> windowFunctions;

        /// <summary>
        /// Both sets are filled once per type load. The aggregate set ends with 13 entries: the
        /// twelve FunctionNames members plus the pivot aggregation marker. The window set has 16
        /// entries. It leaves out FunctionNames.i and the marker, and adds M, T, v, u and h.
        /// </summary>
        static SelectBinder() {
            aggregateFunctions = new HashSet<string>();
            windowFunctions = new HashSet<string>();
            aggregateFunctions.Add(FunctionNames.a.ToUpper());
            aggregateFunctions.Add(FunctionNames.q.ToUpper());
            aggregateFunctions.Add(FunctionNames.n.ToUpper());
            aggregateFunctions.Add(FunctionNames.C.ToUpper());
            aggregateFunctions.Add(FunctionNames.k.ToUpper());
            aggregateFunctions.Add(FunctionNames.L.ToUpper());
            aggregateFunctions.Add(FunctionNames.r.ToUpper());
            aggregateFunctions.Add(FunctionNames.f.ToUpper());
            aggregateFunctions.Add(FunctionNames.g.ToUpper());
            aggregateFunctions.Add(FunctionNames.y.ToUpper());
            aggregateFunctions.Add(FunctionNames.w.ToUpper());
            aggregateFunctions.Add(FunctionNames.i.ToUpper());
            // The marker makes a pivot aggregation formula pass IsAggregateFunction. BindColumn
            // then uses the StartsWith test on the same marker to build a FormulaColumn instead of
            // a FunctionColumn.
            aggregateFunctions.Add("_@@@PIVOT_AGGREGATION@@@_".ToUpper());
            windowFunctions.Add(FunctionNames.r.ToUpper());
            windowFunctions.Add(FunctionNames.k.ToUpper());
            windowFunctions.Add(FunctionNames.L.ToUpper());
            windowFunctions.Add(FunctionNames.a.ToUpper());
            windowFunctions.Add(FunctionNames.q.ToUpper());
            windowFunctions.Add(FunctionNames.f.ToUpper());
            windowFunctions.Add(FunctionNames.w.ToUpper());
            windowFunctions.Add(FunctionNames.g.ToUpper());
            windowFunctions.Add(FunctionNames.y.ToUpper());
            windowFunctions.Add(FunctionNames.n.ToUpper());
            windowFunctions.Add(FunctionNames.C.ToUpper());
            windowFunctions.Add(FunctionNames.M.ToUpper());
            windowFunctions.Add(FunctionNames.T.ToUpper());
            windowFunctions.Add(FunctionNames.v.ToUpper());
            windowFunctions.Add(FunctionNames.u.ToUpper());
            windowFunctions.Add(FunctionNames.h.ToUpper());
        }

        /// <summary>
        /// Maps each "tableAlias.columnAlias" key to the bound column nodes carrying that key. It
        /// is emptied by ClearChildren, and MergeIntoParent reads it from the binder returned by
        /// GetInner.
        /// </summary>
        private SelectBinder.ColumnIndex columnIndex = new SelectBinder.ColumnIndex();

        /// <summary>
        /// The base constructor stores the statement and parent. The field initializer has already
        /// created columnIndex, so the clear below can safely empty it before queryContext is set.
        /// </summary>
        internal SelectBinder(IQueryContext context, QueryContext queryContext, SqlStatement statement, StatementNode<IQueryContext> parent)
            : base(context, statement, parent)
	    {
            TryClearChildren();
            this.queryContext = queryContext;
        }

        /// <summary>
        /// A null name is never an aggregate. Any other name is upper-cased first, so a name in any
        /// letter case matches the stored entry.
        /// </summary>
        public static bool IsAggregateFunction(string name) {
            return name != null && aggregateFunctions.Contains(name.ToUpper());
        }

        /// <summary>
        /// Same case-insensitive test as IsAggregateFunction, run against the window set. It is
        /// checked separately where an OVER clause is present.
        /// </summary>
        public static bool IsWindowFunction(string name) {
            return name != null && windowFunctions.Contains(name.ToUpper());
        }

        /// <summary>
        /// Window table functions are recognised by name alone. BindColumn builds them through
        /// WindowFunction.CreateWindow instead of the ordinary function path.
        /// </summary>
        public static bool IsWindowTableFunction(string name) {
            return SqlNames.NamesEqual(name, "TumblingWindow") || SqlNames.NamesEqual(name, "HoppingWindow") || SqlNames.NamesEqual(name, "_ROW_NUMBER_");
        }

        /// <summary>
        /// True only when the table is function-valued and its name equals NativeQuery.
        /// </summary>
        public static bool IsNativeQueryTable(SqlTable table) {
            return table.IsFunctionValueTable() && SqlNames.NamesEqual(table.GetName(), "NativeQuery");
        }

        /// <summary>
        /// Always throws. The " for 'name'" suffix is added only when a table is given and its full
        /// name is not null.
        /// </summary>
        public static void ThrowAmbiguousColumn(string column, SqlTable table) {
            throw new Exception("Ambiguous column name '" + column + "' " + (table == null || table.GetFullName() == null ? "" : " for '" + table.GetFullName() + "'"));
        }

        /// <summary>
        /// Always throws. It climbs from the column's parent to the topmost ancestor so that the
        /// message names the whole clause, not the inner expression that holds the star.
        /// </summary>
        private static void ThrowStarNotAllowed(BoundarySpec column) {
            BoundaryEvaluator root = column == null ? null : column.GetParent();
            if (root != null) {
                for (; root.GetParent() != null; root = root.GetParent())
	            {
                }
            }
            throw new Exception("* cannot be put into clause " + root.GetName());
        }

        /// <summary>
        /// Always throws, keeping the inner exception. With no column the name shows as "..". With
        /// a parent chain, the topmost ancestor's name is added as the clause.
        /// </summary>
        private static void ThrowUnknownColumn(BoundarySpec column, Exception inner) {
            string name = column == null ? ".." : column.GetColumnName();
            BoundaryEvaluator root = column == null ? null : column.GetParent();
            if (root != null) {
                for (; root.GetParent() != null; root = root.GetParent())
	            {
                }
                throw new Exception("Unknown column name '" + name + "'in " + root.GetName(), inner);
            }
            throw new Exception("Unknown column name '" + name + "'", inner);
        }

        /// <summary>
        /// Always throws. CheckGrouped passes an empty expression when the offending column is
        /// itself the checked root. The message then quotes the column; otherwise it quotes the
        /// enclosing expression.
        /// </summary>
        private static void ThrowNotInGroupBy(string column, string expression, string clause) {
            TextBuffer message = new TextBuffer();
            if (expression.Length == 0) {
                message.Append("Column or expression '").Append(column);
            } else {
                message.Append("Expression '").Append(expression);
            }
            message.Append("' is invalid in the ").Append(clause).Append(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
            throw new Exception(message.ToString());
        }

        /// <summary>
        /// Merges this level's column index into the one given as parentColumns. Star entries in
        /// that index are expanded into this level's columns. Other entries are bound to matching
        /// columns here, and this level's criteria columns are copied across. A null parentColumns
        /// means there is nothing to merge into.
        /// </summary>
        private void MergeIntoParent(SelectBinder.ColumnIndex parentColumns, SelectBinder.ColumnIndex ownColumns, int depth) {
            if (parentColumns == null) {
                return;
            }
            // The parent's columns are copied to a flat list first, because the loop below removes
            // and adds entries in parentColumns while walking it.
            ItemList2<BoundarySpec> columns = new ItemList2<BoundarySpec>();
            ItemEnumerator<BoundarySpec> enumerator;
            foreach (ExpressionCollection collection in parentColumns.Values) {
                enumerator = collection.GetNodes().Iterator();
                try {
                    while (enumerator.MoveNext()) {
                        BoundarySpec column = enumerator.Current;
                        columns.Add(column);
                    }
                } finally {
                    if (enumerator != null) {
                        enumerator.Dispose();
                    }
                }
            }
            enumerator = columns.Iterator();
            try {
                while (enumerator.MoveNext()) {
                    BoundarySpec column = enumerator.Current;
                    string columnName = column.GetColumnName();
                    // A star in the parent takes its place from this level's columns. Each key
                    // contributes its first non-criteria node, at consecutive positions counted
                    // from the star's position. Example: a star at position 5 with own keys t.a
                    // and t.b yields t.a at 5 and t.b at 6.
                    if (columnName.Equals("*")) {
                        int position = column.GetPosition();
                        foreach (ExpressionCollection collection in ownColumns.Values) {
                            // A key with several active nodes cannot stand in for a single star
                            // column, so the merge stops with an ambiguity error.
                            if (collection.HasMultipleActive()) {
                                ThrowAmbiguousColumn(column.GetColumnName(), column.GetTable2());
                            }
                            parentColumns.RemoveColumn(column);
                            ItemEnumerator<BoundarySpec> inner = collection.GetNodes().Iterator();
                            try {
                                while (inner.MoveNext()) {
                                    BoundarySpec candidate = inner.Current;
                                    if (!candidate.IsInCriteria()) {
                                        parentColumns.AddColumn(candidate.GetIndex(), position++, candidate);
                                        break;
                                    }
                                }
                            } finally {
                                if (inner != null) {
                                    inner.Dispose();
                                }
                            }
                        }
                        // A star has been replaced, so it must not also go through the alias and
                        // name matching below.
                        continue;
                    }
                    {
                        // Other enclosing columns are matched by table alias plus column name, and
                        // take the binding of this query's column. This is the same table.column
                        // form that MakeKey builds.
                        string key = column.GetTableAlias() + "." + columnName;
                        if (ownColumns.ContainsKey(key)) {
                            ExpressionCollection collection = ownColumns.Get(key);
                            if (collection.HasMultipleActive()) {
                                ThrowAmbiguousColumn(column.GetColumnName(), column.GetTable2());
                            }
                            ItemEnumerator<BoundarySpec> inner = collection.GetNodes().Iterator();
                            try {
                                while (inner.MoveNext()) {
                                    BoundarySpec match = inner.Current;
                                    if (!match.IsInCriteria()) {
                                        column.Assign(match);
                                    }
                                }
                            } finally {
                                if (inner != null) {
                                    inner.Dispose();
                                }
                            }
                        }
                    }
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            // Columns used in this level's criteria are also registered with parentColumns.
            // GetSlot places them at int.MaxValue whatever slot is passed.
            foreach (ExpressionCollection collection in ownColumns.Values) {
                enumerator = collection.GetNodes().Iterator();
                try {
                    while (enumerator.MoveNext()) {
                        BoundarySpec column = enumerator.Current;
                        if (column.IsInCriteria()) {
                            parentColumns.AddColumn(column.GetIndex(), -1, column);
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        enumerator.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Only columns that already have a table can be registered. The depth comes from this
        /// node's level, and slot -1 lets ColumnIndex choose the position.
        /// </summary>
        private void RegisterColumn(BoundarySpec column) {
            AssertHelper.Assert(column.GetTable2() != null);
            columnIndex.AddColumn(GetDepth(), -1, column);
        }


        /// <summary>
        /// Gives a leaf column its table, then registers it. A column that already has a table is
        /// registered as is. With no tables in scope it fails as unknown. With one table, or for a
        /// pseudo column, the first table is used. With several tables, a star is expanded per
        /// source table, and a plain name takes the current table or fails as ambiguous.
        /// </summary>
        protected void BindColumnToTable(BoundarySpec column, ItemList2<SqlTable> tables) {
            AssertHelper.Assert(column != null);
            AssertHelper.Assert(column.HasValueExpression() || !SqlNames.IsNullOrEmpty(column.GetColumnName()));
            SqlTable table = column.GetTable2();
            if (table == null) {
                string name = column.GetColumnName();
                if (tables.Size() == 0) {
                    ThrowUnknownColumn(column, null);
                }
                if (tables.Size() > 1 && !((CompositeNode)column).IsPseudo()) {
                    // A star over several tables is not registered itself. One copy is registered
                    // per source table, after flattening nested joins and cross applies. Example:
                    // FROM a JOIN b with SELECT * registers one star copy for a and one for b.
                    if (StringSlicer.StartsWith(name, "*")) {
                        using (ItemEnumerator<SqlTable> tableEnumerator = tables.Iterator()) {
                            while (tableEnumerator.MoveNext()) {
                                using (ItemEnumerator<SqlTable> sourceEnumerator = GetSourceTables(tableEnumerator.Current).Iterator()) {
                                    while (sourceEnumerator.MoveNext()) {
                                        SqlTable source = sourceEnumerator.Current;
                                        BoundarySpec copy = column.CloneForCurrent();
                                        copy.SetTable(source);
                                        RegisterColumn(copy);
                                    }
                                }
                            }
                        }
                        return;
                    }
                    // An unqualified name among several tables is resolved through the table that
                    // GetItem reports as current. Null there means no single table owns the name.
                    table = GetItem().GetCurrentTable();
                    if (table == null) {
                        ThrowAmbiguousColumn(name, null);
                    }
                    column.SetTable(table);
                }
                else {
                    table = tables.Get(0);
                    column.SetTable(table);
                }
            }
            RegisterColumn(column);
        }
        /// <summary>
        /// Appends the leaf tables of a join tree, deepest join first. For t1 joined to t2 joined
        /// to t3, the recursion reaches t3 before adding anything, so the result is t3, t2, t1.
        /// Derived tables are added whole; nested joins are descended into instead of being added.
        /// </summary>
        private static void CollectJoinTables(ItemList2<SqlTable> result, SqlTable table) {
            if (table.HasJoin()) {
                CollectJoinTables(result, table.GetJoin().GetTable());
            }
            SqlTable nested = table.GetNestedJoin();
            SqlQueryStatement query = table.GetQuery();
            if (nested == null && query == null) {
                result.Add(table);
                return;
            }
            if (nested != null) {
                table = nested;
            } else if (query != null) {
                result.Add(table);
                return;
            }
            CollectJoinTables(result, table);
        }

        /// <summary>
        /// Lists the tables a FROM item actually reads: either the flattened members of its nested
        /// join or the item itself. The pseudo tables of its cross-apply chain follow in chain
        /// order.
        /// </summary>
        public static ItemList2<SqlTable> GetSourceTables(SqlTable table) {
            ItemList2<SqlTable> result = new ItemList2<SqlTable>();
            if (table.GetNestedJoin() != null) {
                CollectJoinTables(result, table.GetNestedJoin());
            } else {
                result.Add(table);
            }
            for (SqlCrossApply crossApply = table.GetCrossApply(); crossApply != null; crossApply = crossApply.GetCrossApply()) {
                result.Add(crossApply.GetPseudoTable());
            }
            return result;
        }

        /// <summary>
        /// Binds one column-shaped expression. Formula columns are routed by name to aggregate,
        /// window, pivot, unpivot, DISTINCT, row value, cross-apply or resolved-function nodes, and
        /// their arguments are then bound beneath the new node. Columns wrapping an expression go
        /// back through BindExpression. Plain columns become ColumnExpression nodes. Any other
        /// column type is rejected.
        /// </summary>
        private CompositeNode BindColumn(SqlColumn column, BoundaryEvaluator parent, bool isHaving, ItemList2<SqlTable> tables) {
            SqlExpression expression;
            if (column is SqlFormulaColumn) {
                SqlFormulaColumn formula = (SqlFormulaColumn) column;
                CompositeNode node = null;
                // The name is upper-cased once here. It is used for the set lookups and the marker
                // prefix test below, and for the local function lookup when a server-side function
                // has to fall back.
                string name = formula.GetColumnName();
                if (name != null) {
                    name = name.ToUpper();
                }
                bool detached = false;
                if (IsAggregateFunction(name) || IsWindowFunction(name)) {
                    // An aggregate or window call whose parent is already an aggregate is a nested
                    // aggregate, which is rejected.
                    if (parent != null && parent.IsAggregate()) {
                        throw new Exception("Cannot perform an aggregate function on an expression containing an aggregate");
                    }
                    SqlOverClause over = formula.GetOverClause();
                    // A windowed call needs a window-capable name and no frame clause. Its parent
                    // must be null, as for a top-level select item, or part of ORDER BY without
                    // also being a group key, an aggregate or in HAVING.
                    if (over != null) {
                        if (!IsWindowFunction(name)) {
                            throw new Exception("Windowed function '" + name + "' is not supported.");
                        }
                        if (parent != null) {
                            if (!parent.IsPartOfOrderBy() || parent.IsGroupKey() || parent.IsAggregate() || parent.IsInHaving()) {
                                throw new Exception("Function with the OVER window is valid only in the SELECT list or in the ORDER BY clause.");
                            }
                        }
                        if (over.GetFrameClause() != null) {
                            throw new Exception("Frame in the OVER window is not supported.");
                        }
                        node = new AggregatedColumn(formula, parent);
                    } else {
                        // Without OVER, the pivot aggregation marker becomes a FormulaColumn and
                        // every other aggregate or window name becomes a FunctionColumn.
                        node = name.StartsWith("_@@@PIVOT_AGGREGATION@@@_") ? (CompositeNode) new FormulaColumn(formula, parent) : new FunctionColumn(formula, parent);
                    }
                } else if (SqlNames.NamesEqual(name, "_@@@UNPIVOT@@@_")) {
                    node = new UnpivotColumn(formula, parent, tables);
                } else if (SqlNames.NamesEqual(name, "_@@@PIVOT@@@_")) {
                    node = new PivotColumn(formula, parent, tables);
                } else if (SqlNames.NamesEqual(name, "DISTINCT")) {
                    node = new DistinctColumn(formula, parent);
                } else if (SqlNames.NamesEqual(name, RowValue.TypeTag)) {
                    node = new RowValue(name, parent, GetItem());
                } else if (SqlNames.NamesEqual(name, CrossApplyFunction.ProviderName)) {
                    node = new CrossApplyFunction(name, parent, GetItem());
                } else {
                    // Any other name is resolved through the function resolver that the connection
                    // host supplies for this statement.
                    IConnectionHost host = GetItem().GetConnectionHost();
                    IFunctionResolver resolver = host.GetFunctionResolver(GetStatement());
                    IFunction function = resolver.ResolveFunction(formula);
                    AssertHelper.Assert(function != null);
                    bool evaluateLocally = false;
                    // A server-side function is kept whole when its arguments point at exactly one
                    // table alias. It is also kept whole when they point at none and only one
                    // table is in scope. Example: f(o.x, o.y) references only o and is wrapped for
                    // table o. Otherwise it must also exist as a local function that accepts the
                    // call's argument count.
                    if (function != null && function.IsServerSideFunction()) {
                        KeyValueMap<string, SqlTable> referencedTables = new KeyValueMap<string, SqlTable>();
                        using (IEnumerator<SqlExpression> enumerator = formula.GetParameters().GetEnumerator()) {
                            while (enumerator.MoveNext()) {
                                // These argument bindings have no parent and serve only to find
                                // the aliases they reference. The wrapper returned below skips the
                                // argument loop at the end of the method.
                                CompositeNode argument = BindExpression(enumerator.Current, formula.GetAlias(), null, null, isHaving, tables);
                                CollectReferencedTables(argument, referencedTables);
                            }
                        }
                        if (referencedTables.Size() == 1) {
                            SqlTable referenced = null;
                            using (IEnumerator<SqlTable> enumerator2 = referencedTables.GetValues().GetEnumerator()) {
                                if (enumerator2.MoveNext()) {
                                    referenced = enumerator2.Current;
                                }
                            }
                            return new FormulaColumnWrapper(formula, parent, referenced);
                        }
                        if (referencedTables.Size() == 0 && tables.Size() == 1) {
                            SqlTable single = tables.Get(0);
                            return new FormulaColumnWrapper(formula, parent, single);
                        }
                        IFunction localFunction = null;
                        // A failing lookup is treated like a missing local function, so both cases
                        // lead to the same "not supported" error.
                        try {
                            localFunction = resolver.Lookup(name, 1, null);
                        } catch (Exception) {    }
                        int argumentCount = formula.GetParameters().Size();
                        if (localFunction == null || localFunction.GetMinArgs() > argumentCount || localFunction.GetMaxArgs() < argumentCount) {
                            throw new Exception("Statement clause with server-side function is not supported: " + SqlBuilder.CreateBuilder().BuildExpr(formula));
                        }
                        evaluateLocally = true;
                    }
                    else if (IsWindowTableFunction(name)) {
                        node = WindowFunction.CreateWindow(formula, parent);
                        formula = ((WindowFunction) node).GetFormula();
                    }
                    if (!evaluateLocally) {
                        // Ordinary functions are evaluated locally when they sit under a row
                        // value, an aggregate, criteria, a group key, ORDER BY or a window spec.
                        // Example: f(x) directly in the select list has a null parent and is not
                        // evaluated locally.
                        evaluateLocally = parent != null && (parent is RowValue || parent.IsAggregate() || parent.IsInCriteria() || parent.IsGroupKey() || parent.IsPartOfOrderBy() || parent.HasWindowSpec());
                    }
                    if (evaluateLocally) {
                        if (IsWindowTableFunction(name)) {
                            if (node == null) {
                                node = WindowFunction.CreateWindow(formula, parent);
                                formula = ((WindowFunction) node).GetFormula();
                            }
                        } else {
                            // The formula is compiled once here. The node keeps both the compiled
                            // form and the host's formula context, which it needs for evaluation.
                            IFormula compiled = FilterSpec.Instance.Build(formula);
                            FormulaEvaluationContext formulaContext = host.GetFormulaContext();
                            node = new FormulaEvaluatingColumn(formula, compiled, name, parent, formulaContext);
                        }
                    } else if (node == null) {
                        // The remaining case becomes a TableList, and its arguments are bound with
                        // a null parent, detached from this node.
                        node = new TableList(name, parent);
                        detached = true;
                    }
                }
                // Every formula branch that reaches here binds its parameters in order, using the
                // formula's alias, and attaches each result to the node with a null old argument.
                using (IEnumerator<SqlExpression> enumerator3 = formula.GetParameters().GetEnumerator()) {
                    while (enumerator3.MoveNext()) {
                        CompositeNode argument = BindExpression(enumerator3.Current, formula.GetAlias(), detached ? null : (BoundaryEvaluator) node, null, isHaving, tables);
                        node.ReplaceArgument(null, argument);
                    }
                }
                // The OVER partition and ordering are bound only for nodes that can accept them as
                // an IAggregateTarget.
                if (formula.GetOverClause() != null && node is IAggregateTarget) {
                    BindOverClause(formula.GetOverClause(), (IAggregateTarget) node, tables);
                }
                return node;
            }
            expression = column.GetExpr();
            if (expression != null) {
                return BindExpression(expression, column.GetAlias(), parent, null, isHaving, tables);
            }
            if (column is SqlGeneralColumn) {
                // A wildcard whose table alias starts with this fixed prefix becomes a
                // WildcardColumn that reads index 0, instead of an ordinary column reference.
                if (column is SqlWildcardColumn && column.GetTable() != null && column.GetTable().GetAlias() != null && column.GetTable().GetAlias().StartsWith("mq1234567890")) {
                    return new WildcardColumn(0, column.GetColumnName(), column.GetTable());
                }
                return new ColumnExpression(column, parent, column.GetTable());
            }
            throw new Exception("Not supported clause: " + column.GetColumnName());
        }

        /// <summary>
        /// Turns PARTITION BY and ORDER BY of an OVER clause into clause nodes attached to the
        /// target. When ORDER BY remains, the partition expressions are prepended to it. The
        /// separate-ordering result of the shared binder is not used here.
        /// </summary>
        private void BindOverClause(SqlOverClause over, IAggregateTarget target, ItemList2<SqlTable> tables) {
            SqlCollection<SqlExpression> partition = over.GetPartitionClause();
            SqlCollection<SqlOrderSpec> order = over.GetOrderClause();
            // When ORDER BY repeats PARTITION BY one for one, as plain ascending columns (the engine
            // keeps no unspecified direction), it adds nothing inside a partition and is dropped. Any
            // DESC, any expression, or any name mismatch keeps it.
            if (order != null && order.Size() > 0 && partition != null && partition.Size() == order.Size()) {
                bool samePartition = true;
                for (int index = 0; index < order.Size(); index++) {
                    SqlOrderSpec spec = order.Get(index);
                    if (spec.GetOrder() != SortOrder.Asc) {
                        samePartition = false;
                        break;
                    }
                    SqlExpression partitionExpression = partition.Get(index);
                    SqlExpression orderExpression = spec.GetExpr();
                    if (!(partitionExpression is SqlColumn) || !(orderExpression is SqlColumn)) {
                        samePartition = false;
                        break;
                    }
                    SqlColumn partitionColumn = (SqlColumn) partitionExpression;
                    SqlColumn orderColumn = (SqlColumn) orderExpression;
                    if (!SqlNames.NamesEqual(partitionColumn.GetColumnName(), orderColumn.GetColumnName())) {
                        samePartition = false;
                        break;
                    }
                    if (!SqlNames.NamesEqual(partitionColumn.GetTableName(), orderColumn.GetTableName())) {
                        samePartition = false;
                        break;
                    }
                }
                if (samePartition) {
                    order = null;
                }
            }
            // Each partition expression is inserted at index 0, walking from last to first, so the
            // prepended keys keep their written order. Example: PARTITION BY a, b ORDER BY c gives
            // the ordering a, b, c. The insert changes the OVER clause's own order collection.
            if (order != null && order.Size() > 0 && partition != null) {
                for (int index = partition.Size() - 1; index >= 0; index--) {
                    SqlExpression partitionExpression = partition.Get(index);
                    order.Add(0, new SqlOrderSpec(partitionExpression, SortOrder.Asc, true, true));
                }
            }
            BindGroupByOrderBy(partition, order, tables, null, target);
        }

        /// <summary>
        /// Walks the bound subtree depth-first and records the table of every leaf column that has
        /// one. Keys are upper-cased aliases, so o and O count as one table. Aliases starting with
        /// the constant marker are skipped.
        /// </summary>
        private void CollectReferencedTables(BoundaryEvaluator node, KeyValueMap<string, SqlTable> referencedTables) {
            if (node.GetChildren() != null) {
                using (ItemEnumerator<CompositeNode> children = node.GetChildren().Iterator()) {
                    while (children.MoveNext()) {
                        BoundaryEvaluator child = children.Current;
                        CollectReferencedTables(child, referencedTables);
                    }
                }
            }
            if (node is BoundarySpec) {
                SqlTable table = ((BoundarySpec) node).GetTable2();
                if (table != null) {
                    string alias = table.GetAlias();
                    if (alias != null && !StringSlicer.StartsWith(alias, QueryExpressionBase.ConstantMarker)) {
                        referencedTables.Put(alias.ToUpper(), table);
                    }
                }
            }
        }

        /// <summary>
        /// Binds a condition node by type. Each composite node is created before its operands so
        /// that the operands can be bound with it as their parent. Logical, comparison and NOT
        /// nodes keep the join and the HAVING flag. EXISTS becomes a correlated subquery node, and
        /// any other condition type is rejected.
        /// </summary>
        private CompositeNode BindCondition(SqlConditionNode condition, string alias, BoundaryEvaluator parent, SqlJoin join, bool isHaving, ItemList2<SqlTable> tables) {
            if (condition is SqlCondition) {
                LogicalCondition logical = new LogicalCondition((SqlCondition) condition, parent, join, isHaving);
                logical.SetLeft(BindExpression(((SqlCondition) condition).GetLeft(), null, logical, null, isHaving, tables));
                logical.SetRight(BindExpression(((SqlCondition) condition).GetRight(), null, logical, null, isHaving, tables));
                return logical;
            }
            if (condition is SqlCriteria) {
                ComparisonCondition comparison = new ComparisonCondition((SqlCriteria) condition, parent, join, isHaving);
                SqlExpression left = ((SqlCriteria) condition).GetLeft();
                SqlExpression right = ((SqlCriteria) condition).GetRight();
                // A comparison with only one side is completed with the boolean literal true.
                // Example: a criteria holding just x is bound as x compared with true. With both
                // sides null, BindExpression turns each side into a NULL value.
                if (left == null && right != null) {
                    left = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
                }
                if (right == null && left != null) {
                    right = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
                }
                CompositeNode leftNode = BindExpression(left, null, comparison, null, isHaving, tables);
                CompositeNode rightNode = BindExpression(right, null, comparison, null, isHaving, tables);
                ((BinaryOperation)comparison).SetLeft(leftNode);
                comparison.SetRight(rightNode);
                return comparison;
            }
            if (condition is SqlConditionNot) {
                NotCondition not = new NotCondition((SqlConditionNot) condition, parent, join, isHaving);
                not.ReplaceArgument(null, BindExpression(((SqlConditionNot) condition).GetCondition(), null, not, join, isHaving, tables));
                return not;
            }
            if (condition is SqlConditionExists) {
                SqlQueryStatement subQuery = ((SqlConditionExists) condition).GetSubQuery();
                // The subquery is bound once up front, only to find which columns of the outer
                // tables it reads.
                ItemList2<BoundColumn> correlated = BindCorrelatedColumns(subQuery, tables);
                SqlSubQueryExpression expression = new SqlSubQueryExpression(subQuery);
                return new SubQueryStatement(correlated, expression, alias, parent, isHaving, queryContext, GetItem());
            }
            throw new Exception("Expression is not supported by condition clause: " + condition.ToString());
        }

        /// <summary>
        /// Binds the subquery with a fresh SelectBinder into a SelectRewriter2 sink. It then
        /// gathers, for each outer table, the columns the sink reports under that table's alias,
        /// each wrapped as a BoundColumn. An empty result means the subquery is not correlated.
        /// </summary>
        private ItemList2<BoundColumn> BindCorrelatedColumns(SqlQueryStatement query, ItemList2<SqlTable> tables) {
            SelectBinder binder = new SelectBinder(GetItem(), queryContext, query, null);
            JoinExecutionContext sink = new SelectRewriter2(GetItem());
            binder.Generate(sink);
            // The subquery's own aliases along its join chain, lower-cased so that the outer
            // aliases can be compared without regard to case.
            KeyValueMap<string, SqlTable> aliases = new KeyValueMap<string, SqlTable>();
            SqlTable table = query.GetTable();
            ItemList2<BoundColumn> result;
            SqlTable next;
            for (; table != null; table = next) {
                if (!SqlNames.IsNullOrEmpty(table.GetAlias())) {
                    aliases.Put(table.GetAlias().ToLower(), table);
                }
                SqlJoin join = table.GetJoin();
                next = join == null ? null : join.GetTable();
            }
            result = new ItemList2<BoundColumn>();
            using (ItemEnumerator<SqlTable> enumerator = tables.Iterator()) {
                while (enumerator.MoveNext()) {
                    SqlTable outer = enumerator.Current;
                    string alias = outer.GetAlias();
                    if (!SqlNames.IsNullOrEmpty(alias)) {
                        alias = alias.ToLower();
                    }
                    // An outer alias that the subquery reuses for a table of the same name is
                    // treated as the subquery's own table and yields no correlated columns.
                    // Example: outer orders o and inner orders o are skipped; outer orders o with
                    // inner items i is kept.
                    if (aliases.ContainsKey(alias)) {
                        table = aliases.Get(alias);
                        if (SqlNames.NamesEqual(outer.GetName(), table.GetName())) {
                            continue;
                        }
                    }
                    using (ItemEnumerator<BoundarySpec> columns = sink.GetUniqueColumns(outer.GetAlias()).Iterator()) {
                        while (columns.MoveNext()) {
                            BoundarySpec column = columns.Current;
                            result.Add(new BoundColumn(column));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Central dispatch for expression binding. A null expression is bound as the NULL value.
        /// Literals and values become aliased constants, operations are rewritten as formulas,
        /// subqueries are classified by position and correlation, and lists become IN targets. Any
        /// other expression type, including subqueries that are not select queries, ends in the
        /// exception at the end.
        /// </summary>
        private CompositeNode BindExpression(SqlExpression expression, string alias, BoundaryEvaluator parent, SqlJoin join, bool isHaving, ItemList2<SqlTable> tables) {
            if (expression == null) {
                expression = new SqlValueExpression(SqlValue.GetNullValueInstance());
            }
            if (expression is SqlColumn) {
                return BindColumn((SqlColumn) expression, parent, isHaving, tables);
            }
            if (expression is SqlConditionNode) {
                return BindCondition((SqlConditionNode) expression, alias, parent, join, isHaving, tables);
            }
            if (expression is SqlLiteralExpression) {
                // A literal is bound as a string-typed value carrying its literal text and the
                // given alias.
                return new AliasedColumn(new SqlValueExpression(SqlValueType.STRING, ((SqlLiteralExpression) expression).GetLiteralValue()), parent, alias);
            }
            if (expression is SqlValueExpression) {
                return new AliasedColumn((SqlValueExpression) expression, parent, alias);
            }
            if (expression is SqlOperationExpression) {
                return BindOperation((SqlOperationExpression) expression, parent, isHaving, tables);
            }
            if (expression is SqlSubQueryExpression) {
                SqlQueryStatement query = ((SqlSubQueryExpression) expression).GetQuery();
                if (query is SqlSelectStatement || query is SqlSelectUnionStatement) {
                    ItemList2<BoundColumn> correlated;
                    // A subquery that is an operand of a comparison inside the SELECT list becomes
                    // a list node. It is a RowListSubQuery when it returns a column count other
                    // than 1, and a ValueListSubQuery otherwise.
                    if (parent != null && parent is ComparisonCondition && ((ComparisonCondition) parent).IsInSelect()) {
                        int columnCount = query.GetColumns().Size();
                        if (columnCount != 1) {
                            return new RowListSubQuery((SqlSubQueryExpression) expression, alias, parent, isHaving, queryContext, GetItem(), columnCount);
                        }
                        return new ValueListSubQuery((SqlSubQueryExpression) expression, alias, parent, isHaving, queryContext, GetItem());
                    }
                    // Elsewhere the subquery is first checked for outer references. Without any,
                    // it becomes a plain scalar subquery. With some, it becomes a statement node
                    // that carries the correlated columns and whether it has a parent.
                    correlated = BindCorrelatedColumns(query, tables);
                    if (correlated == null || correlated.Size() == 0) {
                        return new ScalarSubQuery((SqlSubQueryExpression) expression, alias, parent, isHaving, queryContext, GetItem());
                    }
                    return new ScalarSubQueryStatement(parent != null, correlated, (SqlSubQueryExpression) expression, alias, parent, isHaving, queryContext, GetItem());
                }
            }
            if (expression is SqlExpressionList) {
                return BindExpressionList((SqlExpressionList) expression, alias, parent, join, isHaving, tables);
            }
            throw new Exception("Expression is not supported: " + expression.ToString());
        }

        /// <summary>
        /// Builds an InTargetList that is the parent of every bound item, so each list entry is
        /// bound in its original order beneath it.
        /// </summary>
        private CompositeNode BindExpressionList(SqlExpressionList list, string alias, BoundaryEvaluator parent, SqlJoin join, bool isHaving, ItemList2<SqlTable> tables) {
            SqlExpression[] expressions = list.GetExprList();
            InTargetList target = new InTargetList(parent);
            foreach (SqlExpression item in expressions) {
                target.ReplaceArgument(null, BindExpression(item, alias, target, join, isHaving, tables));
            }
            return target;
        }

        /// <summary>
        /// Rewrites a binary operation as a call to the formula named EXPR, with the operator text
        /// as the first parameter. Example: a + b is bound as EXPR('+', a, b) through BindColumn's
        /// function path.
        /// </summary>
        private CompositeNode BindOperation(SqlOperationExpression operation, BoundaryEvaluator parent, bool isHaving, ItemList2<SqlTable> tables) {
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(new SqlValueExpression(SqlValueType.STRING, operation.GetOperatorAsString()));
            parameters.Add(operation.GetLeft());
            parameters.Add(operation.GetRight());
            return BindColumn(new SqlFormulaColumn("EXPR", parameters), parent, isHaving, tables);
        }

        /// <summary>
        /// Returns the leaf column nodes under node, collecting children before the node itself.
        /// Subquery statement nodes are not leaves. When selectColumns is given, ORDER BY positions
        /// and alias references in ORDER BY, GROUP BY and HAVING are replaced in the tree by
        /// freshly bound select items, and the replacement's own leaves are returned instead.
        /// </summary>
        protected ItemList2<BoundarySpec> ExpandColumnRefs(BoundaryEvaluator node, SqlCollection<SqlColumn> selectColumns, SqlJoin join, bool isHaving, ItemList2<SqlTable> tables) {
            ItemList2<BoundarySpec> result = new ItemList2<BoundarySpec>();
            if (node == null) {
                return result;
            }
            ItemList2<CompositeNode> children = node.GetChildren();

            if (children != null) {
                foreach (CompositeNode child in children.FilterByType(typeof(CompositeNode)))
                {
                    result.AddAll(ExpandColumnRefs(child, selectColumns, join, isHaving, tables));
                }
            }
            if (node is BoundarySpec && !(node is SubQueryStatement)) {
                BoundarySpec column = (BoundarySpec) node;
                int position = -1;
                // A numeric constant counts as a position only when it is a whole top-level ORDER
                // BY item, meaning its parent has no parent. A value that does not convert becomes
                // -1 and falls through to alias matching.
                if (selectColumns != null && column.IsPartOfOrderBy() && column.HasValueExpression()) {
                    BoundaryEvaluator parent = column.GetParent();
                    if (parent != null && parent.GetParent() == null) {
                        SqlExpression valueExpression = column.GetValueExpression();
                        if (valueExpression != null && valueExpression.IsEvaluatable()) {
                            SqlValue value = valueExpression.Evaluate();
                            if (value != null && value.GetValueType() == SqlValueType.NUMBER) {
                                position = value.GetValueAsInt(-1);
                            }
                        }
                    }
                    // Positions are 1-based, so 0 or anything past the select list is rejected.
                    // Example: ORDER BY 2 with three select items becomes index 1.
                    if (position >= 0) {
                        if (position == 0 || position > selectColumns.Size()) {
                            throw new Exception("The ORDER BY position number " + position + " is out of range of the number of items in the select list.");
                        }
                        position--;
                    }
                }
                if (position < 0) {
                    if (column.IsPartOfOrderBy() || column.IsGroupKey() || column.IsInHaving()) {
                        position = FindSelectColumnIndex(column, selectColumns);
                    }
                }
                // The matched select item is bound again under the same parent and swapped in. Its
                // leaves are expanded with no select columns, so the substitution cannot repeat
                // inside the replacement.
                if (position >= 0) {
                    SqlColumn selectColumn = selectColumns.Get(position);
                    BoundaryEvaluator parentNode = node.GetParent();
                    CompositeNode replacement = BindExpression(selectColumn, selectColumn.GetAlias(), parentNode, join, isHaving, tables);
                    if (parentNode != null) {
                        parentNode.ReplaceArgument(column, replacement);
                    }
                    return ExpandColumnRefs(replacement, null, join, isHaving, tables);
                }
                result.Add(column);
            }
            return result;
        }

        private SqlTable ResolveTable(SqlStatement statement, SqlTable table) {
            return ResolveSourceTable(statement, table);
        }

        /// <summary>
        /// Binds the statement's GROUP BY and ORDER BY against the select list and keeps the
        /// separate-ordering result that WriteNode later passes to the sink.
        /// </summary>
        private void BindGroupAndOrder(SqlStatement statement, ItemList2<SqlTable> tables) {
            separateOrdering = BindGroupByOrderBy(GetGroupByExpressions(statement), GetOrderSpecs(statement), tables, GetColumnList(statement), null);
        }

        private SqlCollection<SqlExpression> GetGroupByExpressions(SqlStatement statement) {
            return GetGroupByClause(statement);
        }

        private SqlCollection<SqlOrderSpec> GetOrderSpecs(SqlStatement statement) {
            return GetOrderByClause(statement);
        }

        private SqlCollection<SqlColumn> GetColumnList(SqlStatement statement) {
            return GetSelectColumns(statement);
        }

        private void BindHaving(SqlStatement statement, ItemList2<SqlTable> tables) {
            BindHavingClause(statement, tables);
        }

        private void ApplyLimits(SqlStatement statement, JoinExecutionContext sink) {
            ApplyLimitOffset(statement, sink);
        }

        /// <summary>
        /// A statement with no tables has no join chain to bind.
        /// </summary>
        private void BindJoins(ItemList2<SqlTable> tables) {
            if (tables.Size() > 0) {
                BuildJoinChain(tables);
            }
        }

        private void ProcessNested(JoinExecutionContext sink, ItemList2<SqlTable> tables) {
            ProcessNestedSources(sink, tables);
        }

        /// <summary>
        /// The conditions of nested joins go to the sink as extra sources. The list is null when
        /// there are no nested joins.
        /// </summary>
        private void CollectJoinConditions(JoinExecutionContext sink, ItemList2<SqlTable> tables) {
            ItemList2<IJoinCondition> conditions = CollectNestedJoinConditions(tables, null);
            sink.SetExtraSources(conditions);
        }

        private void BindSelectColumns(SqlStatement statement, ItemList2<SqlTable> tables) {
            BindColumnList(statement.GetColumns(), tables);
        }

        /// <summary>
        /// Finds the select item whose alias equals the column's alias. When both sides carry a
        /// non-empty table alias, the table aliases must also agree, and the first item that agrees
        /// is returned at once. Example: ORDER BY name over a.name and b.name, with no table on the
        /// column, matches both items and throws as ambiguous.
        /// </summary>
        private int FindSelectColumnIndex(BoundarySpec column, SqlCollection<SqlColumn> selectColumns) {
            if (selectColumns == null) {
                return -1;
            }
            string alias = column.GetColumnAlias();
            SqlTable table = column.GetTable2();
            string tableAlias = table == null ? null : table.GetAlias();
            int index = -1;
            int found = -1;
            foreach (SqlColumn selectColumn in selectColumns) {
                ++index;
                if (SqlNames.NamesEqual(alias, selectColumn.GetAlias())) {
                    if (tableAlias != null) {
                        SqlTable columnTable = selectColumn.GetTable();
                        if (columnTable != null) {
                            string columnTableAlias = columnTable.GetAlias();
                            if (!SqlNames.IsNullOrEmpty(columnTableAlias)) {
                                if (!SqlNames.NamesEqual(columnTableAlias, tableAlias)) {
                                    continue;
                                }
                                return index;
                            }
                        }
                    }
                    if (found >= 0) {
                        ThrowAmbiguousColumn(alias, table);
                    }
                    found = index;
                }
            }
            return found;
        }

        /// <summary>
        /// Binds GROUP BY and ORDER BY into OrderByClause nodes and returns true when the ordering
        /// has to stay separate from the grouping. At statement level, a target of null, ORDER BY
        /// items that all match GROUP BY items are folded into the grouping. For OVER clauses the
        /// clauses are attached to the target instead. With both lists empty nothing is bound and
        /// the result is false.
        /// </summary>
        private bool BindGroupByOrderBy(SqlCollection<SqlExpression> groupBy, SqlCollection<SqlOrderSpec> orderBy, ItemList2<SqlTable> tables, SqlCollection<SqlColumn> selectColumns, IAggregateTarget target) {
            if (groupBy == null || groupBy.Size() == 0) {
                if (orderBy == null || orderBy.Size() == 0) {
                    return false;
                }
            }
            ItemList2<BoundarySpec> orderColumns = null;
            OrderByClause orderClause = null;
            KeyValueMap<BoundaryEvaluator, SqlOrderSpec> orderLookup = null;
            bool separate = false;
            if (orderBy != null && orderBy.Size() > 0) {
                orderLookup = new KeyValueMap<BoundaryEvaluator, SqlOrderSpec>();
                orderClause = new OrderByClause(null, orderBy, target);
                // The lookup maps each bound ORDER BY node back to its spec. Substitutions made by
                // ExpandColumnRefs may replace deeper nodes, but the top-level nodes stored here
                // stay the keys.
                orderClause.SetOrderLookup(orderLookup);
                foreach (SqlOrderSpec spec in orderBy) {
                    CompositeNode node = BindExpression(spec.GetExpr(), null, orderClause, null, false, tables);
                    orderClause.ReplaceArgument(null, node);
                    orderLookup.Put(node, spec);
                }
                // The first pass substitutes select aliases and positions, then binds each leaf to
                // a table. The second pass rereads the leaves after the substitutions, so that
                // aggregates or window specs brought in by a select item are seen.
                orderColumns = ExpandColumnRefs(orderClause, selectColumns, null, false, tables);
                using (ItemEnumerator<BoundarySpec> enumerator = orderColumns.Iterator()) {
                    while (enumerator.MoveNext()) {
                        BoundarySpec column = enumerator.Current;
                        BindColumnToTable(column, tables);
                    }
                }
                orderColumns = ExpandColumnRefs(orderClause, null, null, false, tables);
                using (ItemEnumerator<BoundarySpec> enumerator = orderColumns.Iterator()) {
                    while (enumerator.MoveNext()) {
                        BoundarySpec column = enumerator.Current;
                        if (column.IsAggregate() || column.HasWindowSpec()) {
                            separate = true;
                            break;
                        }
                    }
                }
            }
            ItemList2<BoundarySpec> groupColumns = null;
            OrderByClause groupClause = null;
            if (groupBy != null && groupBy.Size() > 0) {
                // The GROUP BY clause is given the ORDER BY list only when ordering does not
                // already have to be separate.
                groupClause = new OrderByClause(groupBy, separate ? null : orderBy, target);
                foreach (SqlExpression expression in groupBy) {
                    CompositeNode node = BindExpression(expression, null, groupClause, null, false, tables);
                    groupClause.ReplaceArgument(null, node);
                }
                groupColumns = ExpandColumnRefs(groupClause, selectColumns, null, false, tables);
                using (ItemEnumerator<BoundarySpec> enumerator = groupColumns.Iterator()) {
                    while (enumerator.MoveNext()) {
                        BoundarySpec column = enumerator.Current;
                        BindColumnToTable(column, tables);
                    }
                }
                groupColumns = ExpandColumnRefs(groupClause, null, null, false, tables);
            }
            // Walks ORDER BY from last to first and moves each equivalent GROUP BY key to the
            // front, so the keys end up in ORDER BY order. Example: GROUP BY a, b, c ORDER BY b, a
            // gives b, a, c. Each matched ORDER BY item loses its registered columns and its spec.
            // Any unmatched item makes ordering separate.
            if (target == null && !separate && orderColumns != null && groupColumns != null) {
                ItemList2<CompositeNode> orderNodes = orderClause.GetChildren();
                ItemList2<CompositeNode> groupNodes = groupClause.GetChildren();
                for (int orderIndex = orderNodes.Size() - 1; orderIndex >= 0; orderIndex--) {
                    CompositeNode orderNode = orderNodes.Get(orderIndex);
                    bool matched = false;
                    for (int groupIndex = 0; groupIndex < groupNodes.Size(); groupIndex++) {
                        CompositeNode groupNode = groupNodes.Get(groupIndex);
                        if (orderNode.IsEquivalentTo(groupNode, GetItem())) {
                            groupClause.MoveToFront(groupNode);
                            using (ItemEnumerator<BoundarySpec> enumerator = ExpandColumnRefs(orderNode, null, null, false, tables).Iterator()) {
                                while (enumerator.MoveNext()) {
                                    BoundarySpec column = enumerator.Current;
                                    columnIndex.RemoveColumn(column);
                                }
                            }
                            orderClause.RemoveOrderSpec(orderNode);
                            matched = true;
                            break;
                        }
                    }
                    if (!matched) {
                        separate = true;
                        break;
                    }
                }
            }
            // For an OVER clause the bound clauses become arguments of the window target instead
            // of statement-level sources.
            if (target != null) {
                if (groupClause != null) {
                    target.ReplaceArgument(null, groupClause);
                }
                if (orderClause != null) {
                    target.ReplaceArgument(null, orderClause);
                }
            }
            return separate;
        }

        /// <summary>
        /// Binds a WHERE, ON or HAVING condition as a parentless tree and binds all its leaves to
        /// tables. A null condition binds nothing. Only HAVING passes the select list, so only
        /// HAVING can refer to select aliases.
        /// </summary>
        private void BindConditionNode(SqlConditionNode condition, ItemList2<SqlTable> tables, SqlJoin join, bool isHaving, SqlCollection<SqlColumn> selectColumns) {
            if (condition == null) {
                return;
            }
            BoundaryEvaluator node = BindExpression(condition, null, null, join, isHaving, tables);
            using (ItemEnumerator<BoundarySpec> enumerator = ExpandColumnRefs(node, selectColumns, join, isHaving, tables).Iterator()) {
                while (enumerator.MoveNext()) {
                    BoundarySpec column = enumerator.Current;
                    BindColumnToTable(column, tables);
                }
            }
        }

        /// <summary>
        /// Checks the grouping rules over every registered column. A star may not appear in
        /// criteria, in GROUP BY, or under any aggregate other than a count. GROUP BY may not
        /// contain aggregates. ORDER BY items are checked against the group keys only when the
        /// query aggregates or groups. Plain HAVING references are always checked.
        /// </summary>
        private static void ValidateGrouping(GroupedDictionary<string, IRowCounter> columnsByTable, IQueryContext context) {
            bool hasAggregate = false;
            HashSet<CompositeNode> groupKeys = new HashSet<CompositeNode>();
            HashSet<CompositeNode> orderNodes = new HashSet<CompositeNode>();
            HashSet<CompositeNode> havingNodes = new HashSet<CompositeNode>();
            foreach (IRowCounter group in columnsByTable.Values) {
                using (ItemEnumerator<BoundarySpec> enumerator = group.GetRows().Iterator()) {
                    while (enumerator.MoveNext()) {
                        BoundarySpec column = enumerator.Current;
                        if (column.IsAggregate()) {
                            hasAggregate = true;
                        }
                        if (SqlNames.NamesEqual(column.GetColumnName(), "*")) {
                            if (column.IsInCriteria() || column.IsGroupKey()) {
                                ThrowStarNotAllowed(column);
                            }
                            if (column.IsAggregate()) {
                                // The topmost ancestor decides whether a star inside an aggregate
                                // is allowed: only a count function at the root accepts it.
                                BoundaryEvaluator root;
                                for (root = column; root.GetParent() != null; root = root.GetParent())
	                                {
                                }
                                if (root.IsAggregate() && !((IColumnFlags) root).IsCountFunction()) {
                                    ThrowStarNotAllowed(column);
                                }
                            }
                        }
                        if (column.IsGroupKey()) {
                            if (column.IsAggregate()) {
                                throw new Exception("Cannot use an aggregate in GROUP BY clause");
                            }
                            if (!column.HasWindowSpec()) {
                                AddRootNode(column, groupKeys);
                            }
                            continue;
                        }
                        if (column.IsPartOfOrderBy()) {
                            if (!column.HasWindowSpec()) {
                                AddRootNode(column, orderNodes);
                            }
                            continue;
                        }
                        // Columns outside GROUP BY and ORDER BY reach the HAVING check only when
                        // they are in HAVING, are not aggregated and have no value expression.
                        if (column.IsAggregate() || column.HasValueExpression() || !column.IsInHaving()) {
                            continue;
                        }
                        AddRootNode(column, havingNodes);
                    }
                }
            }
            if (hasAggregate || groupKeys.Count > 0) {
                CheckGrouped(orderNodes, groupKeys, "ORDER BY", context);
            }
            CheckGrouped(havingNodes, groupKeys, "HAVING", context);
        }

        /// <summary>
        /// Records the top-level item that holds the column, meaning the highest CompositeNode that
        /// still has a parent. Example: for column x in f(x) under an ORDER BY clause node, f is
        /// recorded. A column without a parent is recorded itself.
        /// </summary>
        private static void AddRootNode(BoundarySpec column, HashSet<CompositeNode> roots) {
            CompositeNode root = column;
            for (BoundaryEvaluator node = root; node is CompositeNode && node.GetParent() != null; node = node.GetParent())
	        {
                root = (CompositeNode) node;
            }
            roots.Add(root);
        }

        /// <summary>
        /// Aggregate and windowed roots are always valid. Any other root must be built only from
        /// group keys, or the first ungrouped column is reported together with the root expression.
        /// </summary>
        private static void CheckGrouped(HashSet<CompositeNode> nodes, HashSet<CompositeNode> groupKeys, string clause, IQueryContext context) {
            using (IEnumerator<CompositeNode> enumerator = nodes.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    CompositeNode node = enumerator.Current;
                    if (!node.IsAggregate() && !node.HasWindowSpec()) {
                        BoundaryEvaluator ungrouped = FindUngroupedColumn(node, groupKeys, context);
                        if (ungrouped != null) {
                            ThrowNotInGroupBy(ungrouped.GetName(), node == ungrouped ? "" : node.GetName(), clause);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when node matches a group key, sits directly under a subquery value
        /// expression, or has a child list with no ungrouped child. Children with value expressions
        /// or aggregates are not searched. Otherwise it returns the first ungrouped leaf. Example:
        /// ORDER BY a + b with GROUP BY a returns b.
        /// </summary>
        internal static BoundaryEvaluator FindUngroupedColumn(BoundaryEvaluator node, HashSet<CompositeNode> groupKeys, IQueryContext context) {
            using (IEnumerator<CompositeNode> enumerator = groupKeys.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    BoundaryEvaluator key = enumerator.Current;
                    if (node.IsEquivalentTo(key, context)) {
                        return null;
                    }
                }
            }
            if (node.GetParent() != null && node.GetParent() is SubQueryValueExpression) {
                return null;
            }
            ItemList2<CompositeNode> children = node.GetChildren();
            if (children != null) {
                using (ItemEnumerator<CompositeNode> enumerator = children.Iterator()) {
                    while (enumerator.MoveNext()) {
                        BoundaryEvaluator child = enumerator.Current;
                        if (!child.HasValueExpression() && !child.IsAggregate()) {
                            BoundaryEvaluator ungrouped = FindUngroupedColumn(child, groupKeys, context);
                            if (ungrouped != null) {
                                return ungrouped;
                            }
                        }
                    }
                    return null;
                }
            }
            return node;
        }

        /// <summary>
        /// Grouping is cached inside ColumnIndex, so repeated calls in WriteNode reuse one result
        /// until a column is removed.
        /// </summary>
        private GroupedDictionary<string, IRowCounter> GetColumnsByTable() {
            return columnIndex.GroupByFullName();
        }

        /// <summary>
        /// The binding order matters. Joins first extend tables with every joined table, so the
        /// select list, WHERE, GROUP BY, ORDER BY and HAVING all see the full FROM clause. ORDER BY
        /// is bound before HAVING. Nested sources and nested join conditions are handled after the
        /// limits are applied.
        /// </summary>
        protected override ItemList2<SqlTable> GetTables(JoinExecutionContext sink, SqlStatement statement) {
            ItemList2<SqlTable> tables = base.GetTables(sink, statement);
            BindJoins(tables);
            BindSelectColumns(statement, tables);
            BindConditionNode(statement.GetCriteria(), tables, null, false, null);
            BindGroupAndOrder(statement, tables);
            BindHaving(statement, tables);
            ApplyLimits(statement, sink);
            ProcessNested(sink, tables);
            CollectJoinConditions(sink, tables);
            return tables;
        }

        /// <summary>
        /// Clearing the children also empties the column index, so a rebind does not keep stale
        /// column registrations.
        /// </summary>
        protected override void ClearChildren(ItemList2<IBindingResult<IQueryContext>> children) {
            base.ClearChildren(children);
            columnIndex.Clear();
        }

        /// <summary>
        /// Merges this level's columns into the index of the binder returned by GetInner before
        /// validating and publishing them. The grouping check and the sink both receive the
        /// table-grouped view.
        /// </summary>
        protected override void WriteNode(int depth, JoinExecutionContext sink) {
            MergeIntoParent(GetInner() == null ? null : ((SelectBinder) GetInner()).columnIndex, columnIndex, depth);
            ValidateGrouping(GetColumnsByTable(), GetItem());
            sink.SetSources(GetColumnsByTable(), separateOrdering);
        }

        /// <summary>
        /// The statement's first table is run through ResolveSourceTable, which for SELECT turns a
        /// comma-separated FROM list into a join chain.
        /// </summary>
        protected override SqlTable GetTableOf(SqlStatement statement) {
            SqlTable table = base.GetTableOf(statement);
            return ResolveTable(statement, table);
        }

        /// <summary>
        /// Each select item is bound with its alias and no parent, and every leaf column under it
        /// is then bound to a table. Select aliases are not substituted inside the select list
        /// itself.
        /// </summary>
        protected virtual void BindColumnList(SqlCollection<SqlColumn> columns, ItemList2<SqlTable> tables) {
            foreach (SqlColumn column in columns) {
                CompositeNode node = BindExpression(column, column.GetAlias(), null, null, false, tables);
                using (ItemEnumerator<BoundarySpec> enumerator = ExpandColumnRefs(node, null, null, false, tables).Iterator()) {
                    while (enumerator.MoveNext()) {
                        BoundarySpec reference = enumerator.Current;
                        BindColumnToTable(reference, tables);
                    }
                }
            }
        }

        /// <summary>
        /// The default hooks below cast to SqlSelectStatement, so a statement of another type
        /// throws InvalidCastException unless a derived binder overrides them.
        /// </summary>
        protected virtual SqlCollection<SqlExpression> GetGroupByClause(SqlStatement statement) {
            SqlSelectStatement select = (SqlSelectStatement) statement;
            return select.GetGroupBy();
        }

        protected virtual SqlCollection<SqlOrderSpec> GetOrderByClause(SqlStatement statement) {
            SqlSelectStatement select = (SqlSelectStatement) statement;
            return select.GetOrderBy();
        }

        protected virtual SqlCollection<SqlColumn> GetSelectColumns(SqlStatement statement) {
            return statement.GetColumns();
        }

        protected virtual void BindHavingClause(SqlStatement statement, ItemList2<SqlTable> tables) {
            SqlSelectStatement select = (SqlSelectStatement) statement;
            BindConditionNode(select.GetHavingClause(), tables, null, true, statement.GetColumns());
        }

        /// <summary>
        /// The statement's limit goes to SetNestingLevel and its offset to SetColumnOffset on the
        /// sink.
        /// </summary>
        protected virtual void ApplyLimitOffset(SqlStatement statement, JoinExecutionContext sink) {
            SqlSelectStatement select = (SqlSelectStatement) statement;
            sink.SetNestingLevel(select.GetLimit());
            sink.SetColumnOffset(select.GetOffset());
        }

        /// <summary>
        /// Expects only the first FROM table. It appends each table of that table's join chain,
        /// then binds that join's ON condition, so each condition sees the tables joined so far.
        /// Example: t1 JOIN t2 ON c1 JOIN t3 ON c2 binds c1 over t1 and t2, then c2 over t1, t2 and
        /// t3.
        /// </summary>
        protected virtual void BuildJoinChain(ItemList2<SqlTable> tables) {
            AssertHelper.Assert(tables.Size() == 1);
            SqlTable table = tables.Get(0);
            SqlJoin join = table.GetJoin();
            while (join != null) {
                table = join.GetTable();
                tables.Add(table);
                BindConditionNode(join.GetCondition(), tables, join, false, null);
                join = table.GetJoin();
            }
        }

        /// <summary>
        /// Index 0 is skipped, so only joined tables are checked. A table with a synthetic
        /// cross-apply name has its subquery's correlated columns detached from their parents,
        /// bound to the outer tables, and registered with the sink as a batch for that query.
        /// </summary>
        protected virtual void ProcessNestedSources(JoinExecutionContext sink, ItemList2<SqlTable> tables) {
            for (int index = 1; index < tables.Size(); index++) {
                SqlTable table = tables.Get(index);
                if (CrossApplyRewriter.HasSyntheticCrossApplyName(table)) {
                    ItemList2<BoundColumn> correlated = BindCorrelatedColumns(table.GetQuery(), tables);
                    using (ItemEnumerator<BoundColumn> enumerator = correlated.Iterator()) {
                        while (enumerator.MoveNext()) {
                            BoundColumn bound = enumerator.Current;
                            BoundarySpec column = bound.GetColumn();
                            bound.SetParent(null);
                            BindColumnToTable(column, tables);
                        }
                    }
                    sink.RegisterPivot(table.GetQuery(), new ConditionBatch(correlated));
                }
            }
        }

        /// <summary>
        /// Recursively binds the ON condition of each nested join against just the two tables it
        /// joins. Inner nested joins come first, so their conditions come before the outer ones.
        /// Bound results that are not IJoinCondition are dropped, and the list stays null when
        /// nothing is found.
        /// </summary>
        protected virtual ItemList2<IJoinCondition> CollectNestedJoinConditions(ItemList2<SqlTable> tables, ItemList2<IJoinCondition> conditions) {
            using (ItemEnumerator<SqlTable> enumerator = tables.Iterator()) {
                while (enumerator.MoveNext()) {
                    SqlTable table = enumerator.Current;
                    if (table.IsNestedJoinTable()) {
                        ItemList2<SqlTable> joinTables = new ItemList2<SqlTable>();
                        SqlTable nested = table.GetNestedJoin();
                        SqlJoin join = nested.GetJoin();
                        joinTables.Add(nested);
                        joinTables.Add(join.GetTable());
                        conditions = CollectNestedJoinConditions(joinTables, conditions);
                        BoundaryEvaluator node = BindExpression(join.GetCondition(), null, null, join, false, joinTables);
                        if (node is IJoinCondition) {
                            if (conditions == null) {
                                conditions = new ItemList2<IJoinCondition>();
                            }
                            conditions.Add((IJoinCondition) node);
                        }
                    }
                }
            }
            return conditions;
        }

        /// <summary>
        /// When the first table has no explicit join and the FROM list has several tables, copies
        /// of the tables are chained into inner joins, built from right to left. The WHERE criteria
        /// become the condition of the first join built. Example: FROM a, b, c WHERE p gives b JOIN
        /// c ON p, then a JOIN that chain with no condition.
        /// </summary>
        internal static SqlTable ApplyImplicitCrossJoin(SqlTable table, SqlSelectStatement select) {
            SqlConditionNode criteria = select.GetCriteria();
            SqlCollection<SqlTable> tables = select.GetTables();
            if (table.GetJoin() == null && tables.Size() > 1) {
                SqlTable joined = tables.Get(tables.Size() - 1);
                for (int index = tables.Size() - 2; index >= 0; index--) {
                    SqlJoin join = new SqlJoin(JoinType.INNER, joined, criteria);
                    SqlTable current = tables.Get(index);
                    current = new SqlTable(current.GetCatalog(), current.GetSchema(), current.GetName(), current.GetAlias(), join, null, current.GetQuery(), null, current.GetCrossApply(), current.GetPivot());
                    joined = current;
                    criteria = null;
                }
                table = joined;
            }
            return table;
        }

        protected virtual SqlTable ResolveSourceTable(SqlStatement statement, SqlTable table) {
            return ApplyImplicitCrossJoin(table, (SqlSelectStatement) statement);
        }

        /// <summary>
        /// Index keyed case-insensitively by "tableAlias.columnAlias". Each key holds every bound
        /// node with that name, together with a depth and a slot that orders it. A table-grouped
        /// view is cached and dropped only when a column is removed.
        /// </summary>
        public sealed class ColumnIndex : GroupedDictionary<string, ExpressionCollection> {
            private GroupedDictionary<string, IRowCounter> groupedCache;
            /// <summary>
            /// Slots handed out automatically grow by 10000 from -1, so the first is 9999 and the
            /// second 19999.
            /// </summary>
            private int nextSlot = -1;

            public ColumnIndex() :
                base(new CaseInsensitiveComparer())
            {
            }

            /// <summary>
            /// Criteria, group key and ORDER BY nodes are always placed at int.MaxValue. Any other
            /// node keeps a non-negative requested slot or takes the next automatic slot.
            /// </summary>
            private int GetSlot(int requested, CompositeNode node) {
                if (node != null) {
                    if (node.IsInCriteria() || node.IsGroupKey() || node.IsPartOfOrderBy()) {
                        return int.MaxValue;
                    }
                }
                if (requested >= 0) {
                    return requested;
                }
                nextSlot += 10000;
                return nextSlot;
            }

            /// <summary>
            /// Example: table alias o and column alias id give "o.id". A null table alias gives
            /// ".id", because C# concatenation treats null as empty.
            /// </summary>
            private string MakeKey(string columnAlias, string tableAlias) {
                return tableAlias + "." + columnAlias;
            }

            /// <summary>
            /// Adds the column to the collection for its key, creating the collection on first use.
            /// The slot comes from GetSlot, so a node's clause flags can override the requested
            /// slot.
            /// </summary>
            public void AddColumn(int depth, int slot, BoundarySpec column) {
                ExpressionCollection collection;
                string key = MakeKey(column.GetColumnAlias(), column.GetTableAlias());
                if (ContainsKey(key)) {
                    collection = Get(key);
                } else {
                    collection = new ExpressionCollection();
                    Put(key, collection);
                }
                collection.AddNode(depth, GetSlot(slot, column), column);
            }

            /// <summary>
            /// Removes the column from the collection it is linked to, which must exist. The key is
            /// dropped once its last node is gone, and the cached grouping is cleared.
            /// </summary>
            public void RemoveColumn(BoundarySpec column) {
                ExpressionCollection collection = column.GetExpressionSet();
                string key = MakeKey(column.GetColumnAlias(), column.GetTableAlias());
                AssertHelper.AssertWithMessage(collection != null, "Associated node is not assigned");
                collection.GetNodes().Remove(column);
                if (collection.GetNodes().Size() == 0) {
                    Remove(key);
                }
                groupedCache = null;
            }

            /// <summary>
            /// Regroups every indexed column by its table's full name, with case-insensitive keys.
            /// Each column must already have a table. The result is cached until RemoveColumn
            /// clears it.
            /// </summary>
            public GroupedDictionary<string, IRowCounter> GroupByFullName() {
                if (groupedCache != null) {
                    return groupedCache;
                }
                GroupedDictionary<string, IRowCounter> grouped = new GroupedDictionary<string, IRowCounter>(new CaseInsensitiveComparer());
                foreach (ExpressionCollection collection in Values) {
                    using (ItemEnumerator<BoundarySpec> enumerator = collection.GetNodes().Iterator()) {
                        while (enumerator.MoveNext()) {
                            BoundarySpec column = enumerator.Current;
                            IRowCounter group;
                            string fullName = column.GetTable2().GetFullName();
                            if (grouped.ContainsKey(fullName)) {
                                group = grouped.Get(fullName);
                            } else {
                                group = new SelectBinder.ColumnGroup();
                                grouped.Put(fullName, group);
                            }
                            group.AddRow(column);
                        }
                    }
                }
                groupedCache = grouped;
                return grouped;
            }
        }

        /// <summary>
        /// A list of the columns read from one table. It is its own row list, and its count stays
        /// -1 until SetCount assigns one.
        /// </summary>
        public sealed class ColumnGroup : ItemList2<BoundarySpec>, IRowCounter {
            private int count;

            public ColumnGroup() {
                count = -1;
            }

            public int CountRows() {
                return count;
            }

            public void SetCount(int value) {
                count = value;
            }

            public ItemList2<BoundarySpec> GetRows() {
                return this;
            }

            public void AddRow(BoundarySpec column) {
                Add(column);
            }
        }

        /// <summary>
        /// Stands in for a wildcard column that reads row and value index 0. Its value expression
        /// is an UNKNOWN-typed value holding the column name.
        /// </summary>
        internal sealed class WildcardColumn : AliasedColumn {
            private bool loading;

            public WildcardColumn(int index, string name, SqlTable table) :
                base(new SqlValueExpression(new SqlValue(SqlValueType.UNKNOWN, name)), null, name, name)
            {
                SetRowIndex(index);
                SetValueIndex(index);
                SetTable(table);
            }

            /// <summary>
            /// Intentionally does nothing: the column has no reference to resolve.
            /// </summary>
            public override void Resolve(IQueryContext context) {
            }

            /// <summary>
            /// While the base load runs, HasValueExpression reports false. The finally block
            /// restores it to true even when loading throws.
            /// </summary>
            public override IRowItem LoadValue(IRowList rows) {
                try {
                    loading = true;
                    return base.LoadValue(rows);
                } finally {
                    loading = false;
                }
            }

            public override bool HasValueExpression() {
                return !loading;
            }

            /// <summary>
            /// Copies keep the row index, name and table, so a cloned wildcard reads the same
            /// position.
            /// </summary>
            protected override QueryExpressionBase CreateInstance() {
                return new WildcardColumn(GetRowIndex(), GetColumnName(), GetTable2());
            }
        }
    }
}
