/*
 * Turns a parsed SELECT statement into a tree of column, condition and subquery nodes, and records
 * every referenced column in a ColumnMap keyed by table alias and column alias. GetTables runs the
 * resolution steps in a fixed order: joins, select list, WHERE, GROUP BY with ORDER BY, HAVING,
 * limit and offset, then cross-apply subqueries. Each step builds nodes with BuildNode and passes
 * the leaf columns to ResolveColumnTable, which assigns a table and registers the column.
 * ApplyAtDepth later merges this map into the planner returned by hM(), validates grouping and
 * binds the column groups to the query context. Correlated subqueries are planned by a separate
 * nested SelectPlanner so that their references to outer tables can be collected.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal partial class SelectPlanner : JoinSource<IQuerySettings>
    {
        /// <summary>
        /// Passed on to subquery nodes and to the nested planners built by GetCorrelatedColumns.
        /// </summary>
        private IDataSession session;
        /// <summary>
        /// Result of BuildGroupAndOrder, handed to BindOptions in ApplyAtDepth; true when ORDER BY
        /// could not be folded into GROUP BY.
        /// </summary>
        private bool hasExtraOrdering;
        /// <summary>
        /// Holds every column registered while this statement is resolved; ResetChildren clears it,
        /// and MergeColumnMaps reads it as the inner map.
        /// </summary>
        private ColumnMap columnMap = new ColumnMap();

        /// <summary>
        /// GetCorrelatedColumns passes a null parent here to plan a subquery on its own; the
        /// session is stored only after ResetSafely has run.
        /// </summary>
        internal SelectPlanner(IQuerySettings settings, IDataSession session, SqlStatement statement, JoinSource<IQuerySettings> parent) : base(settings, statement, parent)
        {
            this.ResetSafely();
            this.session = session;
        }

        /// <summary>
        /// Compares the name with eleven CountMarker values and the pivot aggregation marker;
        /// BuildColumnNode upper-cases the name before calling this.
        /// </summary>
        public static bool IsAggregateName(string name)
        {
            return StringUtil.NamesEqual(name, CountMarker.Y)
                || StringUtil.NamesEqual(name, CountMarker.i)
                || StringUtil.NamesEqual(name, CountMarker.S)
                || StringUtil.NamesEqual(name, CountMarker.u)
                || StringUtil.NamesEqual(name, CountMarker.K)
                || StringUtil.NamesEqual(name, CountMarker.B)
                || StringUtil.NamesEqual(name, CountMarker.J)
                || StringUtil.NamesEqual(name, CountMarker.n)
                || StringUtil.NamesEqual(name, CountMarker.v)
                || StringUtil.NamesEqual(name, CountMarker.e)
                || StringUtil.NamesEqual(name, CountMarker.t)
                || StringUtil.NamesEqual(name, "_@@@PIVOT_AGGREGATION@@@_");
        }

        /// <summary>
        /// BuildColumnNode uses this to send a formula to WindowFunctionBase.CreateWindowFunction
        /// instead of compiling it as an ordinary formula.
        /// </summary>
        public static bool IsWindowName(string name)
        {
            return StringUtil.NamesEqual(name, "TumblingWindow") || StringUtil.NamesEqual(name, "HoppingWindow") || StringUtil.NamesEqual(name, "_ROW_NUMBER_");
        }

        /// <summary>
        /// True only for a function-valued table whose name equals NativeQuery under
        /// StringUtil.NamesEqual.
        /// </summary>
        public static bool IsNativeQueryTable(SqlTable table)
        {
            return table.IsFunctionValueTable() && StringUtil.NamesEqual(table.GetName(), "NativeQuery");
        }

        /// <summary>
        /// Always throws; the " for '&lt;full name&gt;'" suffix is added only when a table is given
        /// and its full name is not null.
        /// </summary>
        public static void ThrowAmbiguousColumn(string name, SqlTable table)
        {
            throw new Exception("Ambiguous column name '" + name + "' " + (table == null || table.GetFullName() == null ? "" : " for '" + table.GetFullName() + "'"));
        }

        /// <summary>
        /// Climbs from the column's parent to the top of the condition tree so that the message
        /// names the clause through GetName2.
        /// </summary>
        private static void ThrowWildcardNotAllowed(ColumnNode column)
        {
            ICondition root = column == null ? null : ((ICondition)column).GetParent();
            if (root != null)
            {
                while (root.GetParent() != null)
                {
                    root = root.GetParent();
                }
            }
            throw new Exception("* cannot be put into clause " + root.GetName2());
        }

        /// <summary>
        /// Uses ".." as the name when there is no column; the clause name is added only when the
        /// column has a parent to climb from.
        /// </summary>
        private static void ThrowUnknownColumn(ColumnNode column, Exception inner)
        {
            string name = column == null ? ".." : column.GetColumnName();
            ICondition root = column == null ? null : ((ICondition)column).GetParent();
            if (root != null)
            {
                while (root.GetParent() != null)
                {
                    root = root.GetParent();
                }
                throw new Exception("Unknown column name '" + name + "'in " + root.GetName2(), inner);
            }
            throw new Exception("Unknown column name '" + name + "'", inner);
        }

        /// <summary>
        /// Builds one of two messages. When expression is empty the column itself is named;
        /// otherwise the enclosing expression is named. CheckGrouped passes "" when the ungrouped
        /// node is the term itself.
        /// </summary>
        private static void ThrowNotInGroupBy(string column, string expression, string clause)
        {
            TextBuilder message = new TextBuilder();
            if (expression.Length == 0)
            {
                message.oS("Column or expression '").oS(column);
            }
            else
            {
                message.oS("Expression '").oS(expression);
            }
            message.oS("' is invalid in the ").oS(clause).oS(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
            throw new Exception(message.ToString());
        }

        /// <summary>
        /// Merges this planner's map (inner) into the one returned by hM() (outer). Wildcard
        /// columns in outer are expanded into inner's columns, named columns found in inner copy
        /// from inner's non-aggregate node, and inner's aggregate nodes are appended to outer. When
        /// outer is null nothing happens.
        /// </summary>
        private void MergeColumnMaps(ColumnMap outer, ColumnMap inner, int depth)
        {
            if (outer == null)
            {
                return;
            }
            // Outer's nodes are first copied into a separate list, because the loop below removes
            // and adds entries in outer.
            ItemList<ColumnNode> columns = new ItemList<ColumnNode>();
            foreach (ColumnMap.ColumnEntry entry in outer.Values)
            {
                using (ItemEnumerator2<ColumnNode> nodes = entry.GetNodes().i())
                {
                    while (nodes.MoveNext())
                    {
                        columns.Add(nodes.Current);
                    }
                }
            }
            using (ItemEnumerator2<ColumnNode> columnEnumerator = columns.i())
            {
                while (columnEnumerator.MoveNext())
                {
                    ColumnNode column = columnEnumerator.Current;
                    string columnName = column.GetColumnName();
                    // A wildcard in outer is replaced with one column per inner entry, and each of
                    // those columns takes the next rank.
                    if (columnName.Equals("*"))
                    {
                        // The first expanded column takes the wildcard's result index. Example:
                        // with a rank of 5 and inner entries a and b, they are added with ranks 5
                        // and 6.
                        int rank = ((ICondition)column).GetResultIndex();
                        foreach (ColumnMap.ColumnEntry entry in inner.Values)
                        {
                            // An entry that holds more than one non-aggregate node cannot be given
                            // a single source, so the wildcard is reported as ambiguous.
                            if (entry.HasMultipleSources())
                            {
                                ThrowAmbiguousColumn(column.GetColumnName(), column.GetTable2());
                            }
                            outer.RemoveEntry(column);
                            using (ItemEnumerator2<ColumnNode> sources = entry.GetNodes().i())
                            {
                                while (sources.MoveNext())
                                {
                                    ColumnNode source = sources.Current;
                                    if (!source.IsAggregate())
                                    {
                                        // Only the first non-aggregate node of each entry is
                                        // added; rank advances only when a node is actually added.
                                        outer.AddEntry(source.GetNodeIndex(), rank++, source);
                                        break;
                                    }
                                }
                            }
                        }
                        continue;
                    }
                    // Builds the key in the same table-alias "." column shape as
                    // ColumnMap.MakeKey; lookup ignores case because of the map's comparer.
                    string key = string.Concat(column.GetAlias4(), ".", columnName);
                    if (inner.ContainsKey(key))
                    {
                        ColumnMap.ColumnEntry match = inner.hM(key);
                        if (match.HasMultipleSources())
                        {
                            ThrowAmbiguousColumn(column.GetColumnName(), column.GetTable2());
                        }
                        using (ItemEnumerator2<ColumnNode> sources = match.GetNodes().i())
                        {
                            while (sources.MoveNext())
                            {
                                ColumnNode source = sources.Current;
                                if (!source.IsAggregate())
                                {
                                    // The outer column takes over the state of each non-aggregate
                                    // inner node that shares its key.
                                    column.CopyFrom(source);
                                }
                            }
                        }
                    }
                }
            }
            // Aggregate nodes of inner are carried into outer with rank -1; GetRank turns that
            // into int.MaxValue for aggregates.
            foreach (ColumnMap.ColumnEntry entry in inner.Values)
            {
                using (ItemEnumerator2<ColumnNode> nodes = entry.GetNodes().i())
                {
                    while (nodes.MoveNext())
                    {
                        ColumnNode node = nodes.Current;
                        if (node.IsAggregate())
                        {
                            outer.AddEntry(node.GetNodeIndex(), -1, node);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires the table to be assigned already. A rank of -1 lets ColumnMap.GetRank assign
        /// the next automatic rank, and the index comes from CountDepth().
        /// </summary>
        private void RegisterColumn(ColumnNode column)
        {
            Assertions.Assert(column.GetTable2() != null);
            columnMap.AddEntry(CountDepth(), -1, column);
        }

        /// <summary>
        /// Gives a column its table and registers it. With no candidate tables it throws unknown
        /// column. With several tables and a column that is not pseudo, a wildcard is registered as
        /// one copy per source table, and any other name takes GetRoot().GetTable(), or is reported
        /// as ambiguous when that is null. With one table, or a pseudo column, the column takes the
        /// first table.
        /// </summary>
        protected void ResolveColumnTable(ColumnNode column, ItemList<SqlTable> tables)
        {
            Assertions.Assert(column != null);
            Assertions.Assert(((ICondition)column).HasExpression() || !StringUtil.IsBlank(column.GetColumnName()));
            SqlTable table = column.GetTable2();
            if (table == null)
            {
                string name = column.GetColumnName();
                if (tables.CM() == 0)
                {
                    ThrowUnknownColumn(column, null);
                }
                if (tables.CM() > 1 && !column.IsPseudo())
                {
                    // Wildcard branch: the original column is never registered; only the copies
                    // are, one per table returned by GetTableSources for each candidate.
                    if (StringHelper.n(name, "*"))
                    {
                        using (ItemEnumerator2<SqlTable> tableEnumerator = tables.i())
                        {
                            while (tableEnumerator.MoveNext())
                            {
                                using (ItemEnumerator2<SqlTable> sources = GetTableSources(tableEnumerator.Current).i())
                                {
                                    while (sources.MoveNext())
                                    {
                                        SqlTable source = sources.Current;
                                        ColumnNode copy = column.Duplicate();
                                        copy.SetTable(source);
                                        this.RegisterColumn(copy);
                                    }
                                }
                            }
                        }
                        // Returns early so that the unresolved wildcard itself is not registered
                        // below.
                        return;
                    }
                    table = GetRoot().GetTable();
                    if (table == null)
                    {
                        ThrowAmbiguousColumn(name, null);
                    }
                    column.SetTable(table);
                }
                else
                {
                    table = tables.hx(0);
                    column.SetTable(table);
                }
            }
            this.RegisterColumn(column);
        }

        /// <summary>
        /// Flattens a join chain by recursing into the joined table before adding the current one.
        /// Example: A joined to B joined to C, all plain, yields [C, B, A]. A table with a subquery
        /// is added whole, and a nested join is descended into instead of being added.
        /// </summary>
        private static void CollectJoinTables(ItemList<SqlTable> tables, SqlTable table)
        {
            if (table.HasJoin())
            {
                CollectJoinTables(tables, table.GetJoin().GetTable());
            }
            SqlTable nested = table.GetNestedJoin();
            SqlQueryStatement query = table.GetQuery();
            if (nested == null && query == null)
            {
                tables.Add(table);
                return;
            }
            // When a table has both a nested join and a query, the nested join is followed.
            if (nested != null)
            {
                table = nested;
            }
            else if (query != null)
            {
                tables.Add(table);
                return;
            }
            CollectJoinTables(tables, table);
        }

        /// <summary>
        /// Returns the flattened tables of a nested join, or the table itself, followed by the
        /// pseudo table of each cross apply in chain order.
        /// </summary>
        public static ItemList<SqlTable> GetTableSources(SqlTable table)
        {
            ItemList<SqlTable> sources = new ItemList<SqlTable>();
            if (table.GetNestedJoin() != null)
            {
                CollectJoinTables(sources, table.GetNestedJoin());
            }
            else
            {
                sources.Add(table);
            }
            for (SqlCrossApply crossApply = table.GetCrossApply(); crossApply != null; crossApply = crossApply.GetCrossApply())
            {
                sources.Add(crossApply.GetPseudoTable());
            }
            return sources;
        }

        /// <summary>
        /// Builds the node for one select-list or expression column. A formula column is dispatched
        /// on its upper-cased name: aggregates, pivot and unpivot markers, DISTINCT, row values,
        /// cross apply, then resolved functions. Its parameters are then built and linked as
        /// children. Other columns delegate to their expression or become column nodes.
        /// </summary>
        private ChildNode BuildColumnNode(SqlColumn column, ICondition parent, bool inHaving, ItemList<SqlTable> tables)
        {
            SqlExpression expression;
            if (column is SqlFormulaColumn)
            {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;
                ChildNode node = null;
                string name = formula.GetColumnName();
                if (name != null)
                {
                    name = name.ToUpper();
                }
                // Set only for the ValueList case; argument nodes are then built without a parent
                // but are still linked below.
                bool detached = false;
                if (IsAggregateName(name))
                {
                    // A parent with HasWhere set makes this error, so nesting one aggregate inside
                    // another is rejected here.
                    if (parent != null && parent.HasWhere())
                    {
                        throw new Exception("Cannot perform an aggregate function on an expression containing an aggregate");
                    }
                    node = name.StartsWith("_@@@PIVOT_AGGREGATION@@@_") ? (ChildNode)new PivotAggregateColumn(formula, parent) : new AggregateNode(formula, parent);
                }
                else if (StringUtil.NamesEqual(name, "_@@@UNPIVOT@@@_"))
                {
                    node = new UnpivotColumnBuilder(formula, parent, tables);
                }
                else if (StringUtil.NamesEqual(name, "_@@@PIVOT@@@_"))
                {
                    node = new PivotFormulaColumn(formula, parent, tables);
                }
                else if (StringUtil.NamesEqual(name, "DISTINCT"))
                {
                    node = new DistinctOperator(formula, parent);
                }
                else if (StringUtil.NamesEqual(name, RowValue.RowValueTag))
                {
                    node = new RowValue(name, parent, GetRoot());
                }
                else if (StringUtil.NamesEqual(name, CrossApplyFunction.FunctionName))
                {
                    node = new CrossApplyFunction(name, parent, GetRoot());
                }
                else
                {
                    // Resolves the function through the connection's resolver for this statement;
                    // the assertion requires a result.
                    IDataContext context = GetRoot().GetConnection();
                    IFunctionResolver resolver = context.GetFunctionResolver(GetStatement());
                    IFunction function = resolver.ResolveFunction(formula);
                    Assertions.Assert(function != null);
                    bool evaluate = false;
                    if (function != null && function.IsServerSideFunction())
                    {
                        // For a server-side function the argument nodes are built here only to
                        // gather the table aliases they touch; they are not linked into the tree.
                        TypedHashtable<string, SqlTable> aliases = new TypedHashtable<string, SqlTable>();
                        IFunction localFunction;
                        int argumentCount;
                        foreach (SqlExpression argument in formula.GetParameters())
                        {
                            ChildNode argumentNode = BuildNode(argument, formula.GetAlias(), null, null, inHaving, tables);
                            CollectTableAliases(argumentNode, aliases);
                        }
                        // Aliases are stored upper-cased, so "t" and "T" count as one table. With
                        // exactly one alias, the whole formula is bound to that table and returned
                        // without children.
                        if (aliases.GetCount() == 1)
                        {
                            SqlTable aliasTable = null;
                            foreach (SqlTable candidate in aliases.GetValueList())
                            {
                                aliasTable = candidate;
                                break;
                            }
                            return new FormulaColumnNode(formula, parent, aliasTable);
                        }
                        // With no aliases and a single candidate table, the formula is bound to
                        // that table.
                        if (aliases.GetCount() == 0 && tables.CM() == 1)
                        {
                            SqlTable onlyTable = tables.hx(0);
                            return new FormulaColumnNode(formula, parent, onlyTable);
                        }
                        localFunction = null;
                        try
                        {
                            // Any exception from Lookup is swallowed, so a failing lookup is
                            // handled like a missing local function.
                            localFunction = resolver.Lookup(name, 1, null);
                        }
                        catch (Exception)
                        {
                        }
                        argumentCount = formula.GetParameters().Size();
                        // Throws unless a local function accepts the argument count. Example:
                        // minimum 1, maximum 2 and three parameters throws.
                        if (localFunction == null || localFunction.GetMinArgs() > argumentCount || localFunction.GetMaxArgs() < argumentCount)
                        {
                            throw new Exception("Statement clause with server-side function is not supported: " + SqlBuilder.CreateBuilder().BuildExpr(formula));
                        }
                        evaluate = true;
                    }
                    else if (IsWindowName(name))
                    {
                        node = WindowFunctionBase.CreateWindowFunction(formula, parent);
                        // The formula is replaced by the window function's own formula column, so
                        // the argument loop below walks its parameters.
                        formula = ((WindowFunctionBase)node).GetFormulaColumn();
                    }
                    if (!evaluate)
                    {
                        // A formula is evaluated locally when its parent is a RowValue or has any
                        // of the HasWhere, IsAggregate, IsJoined or HasOuterJoin flags.
                        evaluate = parent != null && (parent is RowValue || parent.HasWhere() || parent.IsAggregate() || parent.IsJoined() || parent.HasOuterJoin());
                    }
                    if (evaluate)
                    {
                        if (IsWindowName(name))
                        {
                            // A window function is created here only when the earlier branch did
                            // not create it, which happens when the function is server-side.
                            if (node == null)
                            {
                                node = WindowFunctionBase.CreateWindowFunction(formula, parent);
                                formula = ((WindowFunctionBase)node).GetFormulaColumn();
                            }
                        }
                        else
                        {
                            IFormula compiled = FormulaBuilder2.Instance.Build(formula);
                            FormulaEvaluationContext evaluationContext = context.GetFormulaContext();
                            node = new FormulaColumn(formula, compiled, name, parent, evaluationContext);
                        }
                    }
                    else if (node == null)
                    {
                        // A formula that is neither evaluated nor a window function becomes a
                        // ValueList, and its arguments are built detached.
                        node = new ValueList(name, parent);
                        detached = true;
                    }
                }
                foreach (SqlExpression argument in formula.GetParameters())
                {
                    ChildNode argumentNode = BuildNode(argument, formula.GetAlias(), detached ? null : node, null, inHaving, tables);
                    node.Link(null, argumentNode);
                }
                return node;
            }
            // A non-formula column with an expression is built from that expression, under the
            // same parent and with the column's alias.
            expression = column.GetExpr();
            if (expression != null)
            {
                return BuildNode(expression, column.GetAlias(), parent, null, inHaving, tables);
            }
            if (column is SqlGeneralColumn)
            {
                // A wildcard on a table whose alias starts with this prefix becomes a
                // WildcardExpression fixed at index 0.
                if (column is SqlWildcardColumn && column.GetTable() != null && column.GetTable().GetAlias() != null && column.GetTable().GetAlias().StartsWith("mq1234567890"))
                {
                    return new WildcardExpression(0, column.GetColumnName(), column.GetTable());
                }
                return new ColumnNode2(column, parent, column.GetTable());
            }
            // Columns that are neither formulas, expression-backed nor general columns are
            // rejected.
            throw new Exception("Not supported clause: " + column.GetColumnName());
        }

        /// <summary>
        /// Walks the node tree children first, collecting the table of each column node into
        /// aliases under the upper-cased alias. Aliases that pass StringHelper.n against
        /// QueryNode.ConstantPrefix are skipped, and a repeated alias overwrites the earlier entry.
        /// </summary>
        private void CollectTableAliases(ICondition node, TypedHashtable<string, SqlTable> aliases)
        {
            if (node.GetLinks() != null)
            {
                using (ItemEnumerator2<ChildNode> children = node.GetLinks().i())
                {
                    while (children.MoveNext())
                    {
                        ICondition child = children.Current;
                        CollectTableAliases(child, aliases);
                    }
                }
            }
            if (node is ColumnNode)
            {
                SqlTable table = ((ColumnNode)node).GetTable2();
                if (table != null)
                {
                    string alias = table.GetAlias();
                    if (alias != null && !StringHelper.n(alias, QueryNode.ConstantPrefix))
                    {
                        aliases.Put(alias.ToUpper(), table);
                    }
                }
            }
        }

        /// <summary>
        /// Builds AND/OR, comparison, NOT and EXISTS nodes. Children of AND/OR and of comparisons
        /// get a null join, while NOT forwards its join to its operand.
        /// </summary>
        private ChildNode BuildConditionNode(SqlConditionNode condition, string alias, ICondition parent, SqlJoin join, bool inHaving, ItemList<SqlTable> tables)
        {
            if (condition is SqlCondition)
            {
                SqlCondition logical = (SqlCondition)condition;
                LogicalCondition node = new LogicalCondition(logical, parent, join, inHaving);
                node.SetLeft(BuildNode(logical.GetLeft(), null, node, null, inHaving, tables));
                node.SetRight(BuildNode(logical.GetRight(), null, node, null, inHaving, tables));
                return node;
            }
            if (condition is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)condition;
                ComparisonCondition node = new ComparisonCondition(criteria, parent, join, inHaving);
                SqlExpression left = criteria.GetLeft();
                SqlExpression right = criteria.GetRight();
                // A comparison with only one side is padded with a boolean true literal on the
                // other side. If both sides are null they stay null, and BuildNode turns each into
                // a NULL value.
                if (left == null && right != null)
                {
                    left = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
                }
                if (right == null && left != null)
                {
                    right = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
                }
                ChildNode leftNode = BuildNode(left, null, node, null, inHaving, tables);
                ChildNode rightNode = BuildNode(right, null, node, null, inHaving, tables);
                ((BinaryNode)node).SetLeft(leftNode);
                node.SetRight(rightNode);
                return node;
            }
            if (condition is SqlConditionNot)
            {
                SqlConditionNot negation = (SqlConditionNot)condition;
                NotConditionNode node = new NotConditionNode(negation, parent, join, inHaving);
                node.ReplaceTerm(null, BuildNode(negation.GetCondition(), null, node, join, inHaving, tables));
                return node;
            }
            if (condition is SqlConditionExists)
            {
                // EXISTS is planned as a subquery node that carries the outer columns the subquery
                // refers to.
                SqlQueryStatement subQuery = ((SqlConditionExists)condition).GetSubQuery();
                ItemList<ColumnWrapper> correlated = GetCorrelatedColumns(subQuery, tables);
                SqlSubQueryExpression subQueryExpression = new SqlSubQueryExpression(subQuery);
                return new SubQueryNode2(correlated, subQueryExpression, alias, parent, inHaving, session, GetRoot());
            }
            throw new Exception("Expression is not supported by condition clause: " + condition.ToString());
        }

        /// <summary>
        /// Plans the subquery with a standalone SelectPlanner and a QueryPlanner context, then
        /// gathers the subquery's own table aliases, lower-cased, along its join chain. For each
        /// outer table whose alias is not shadowed by an inner table of the same name, every column
        /// that context.GetAliases reports for that alias is wrapped and returned.
        /// </summary>
        private ItemList<ColumnWrapper> GetCorrelatedColumns(SqlQueryStatement query, ItemList<SqlTable> tables)
        {
            SelectPlanner planner = new SelectPlanner(GetRoot(), session, query, null);
            IQueryContext context = new QueryPlanner(GetRoot());
            planner.ApplyTo(context);
            TypedHashtable<string, SqlTable> innerTables = new TypedHashtable<string, SqlTable>();
            SqlTable table = query.GetTable();
            ItemList<ColumnWrapper> result;
            SqlTable next;
            for (; table != null; table = next)
            {
                if (!StringUtil.IsBlank(table.GetAlias()))
                {
                    // Blank aliases are not recorded, so only named inner tables can shadow an
                    // outer one.
                    innerTables.Put(table.GetAlias().ToLower(), table);
                }
                SqlJoin join = table.GetJoin();
                next = join == null ? null : join.GetTable();
            }
            result = new ItemList<ColumnWrapper>();
            using (ItemEnumerator2<SqlTable> outerTables = tables.i())
            {
                while (outerTables.MoveNext())
                {
                    SqlTable outer = outerTables.Current;
                    string alias = outer.GetAlias();
                    if (!StringUtil.IsBlank(alias))
                    {
                        alias = alias.ToLower();
                    }
                    // Example: outer "o" over orders and inner "o" over orders is skipped, while
                    // inner "o" over customers leaves the outer "o" columns collected.
                    if (innerTables.ContainsKey(alias))
                    {
                        table = innerTables.Get(alias);
                        if (StringUtil.NamesEqual(outer.GetName(), table.GetName()))
                        {
                            continue;
                        }
                    }
                    using (ItemEnumerator2<ColumnNode> columns = context.GetAliases(outer.GetAlias()).i())
                    {
                        while (columns.MoveNext())
                        {
                            ColumnNode column = columns.Current;
                            result.Add(new ColumnWrapper(column));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Central dispatcher used by every builder here. A null expression becomes a SQL NULL
        /// value, and a subquery that is not a select or union statement falls through to the list
        /// check and then the final error.
        /// </summary>
        private ChildNode BuildNode(SqlExpression expression, string alias, ICondition parent, SqlJoin join, bool inHaving, ItemList<SqlTable> tables)
        {
            if (expression == null)
            {
                expression = new SqlValueExpression(SqlValue.GetNullValueInstance());
            }
            if (expression is SqlColumn)
            {
                return BuildColumnNode((SqlColumn)expression, parent, inHaving, tables);
            }
            if (expression is SqlConditionNode)
            {
                return BuildConditionNode((SqlConditionNode)expression, alias, parent, join, inHaving, tables);
            }
            if (expression is SqlValueExpression)
            {
                return new ValueColumnNode((SqlValueExpression)expression, parent, alias);
            }
            if (expression is SqlSubQueryExpression)
            {
                SqlSubQueryExpression subQuery = (SqlSubQueryExpression)expression;
                SqlQueryStatement query = subQuery.GetQuery();
                if (query is SqlSelectStatement || query is SqlSelectUnionStatement)
                {
                    ItemList<ColumnWrapper> correlated;
                    // A subquery on the list side of a comparison with IsInSelect set becomes an
                    // in-list node; when it selects more than one column, RowValueInList also
                    // receives the column count.
                    if (parent is ComparisonCondition && ((ComparisonCondition)parent).IsInSelect())
                    {
                        int columnCount = query.GetColumns().Size();
                        if (columnCount != 1)
                        {
                            return new RowValueInList(subQuery, alias, parent, inHaving, session, GetRoot(), columnCount);
                        }
                        return new InListSubquery(subQuery, alias, parent, inHaving, session, GetRoot());
                    }
                    // Other subqueries are scalar; ScalarSubQueryNode is used only when the
                    // subquery refers to outer columns, and its first argument says whether there
                    // is a parent.
                    correlated = GetCorrelatedColumns(query, tables);
                    if (correlated == null || correlated.CM() == 0)
                    {
                        return new ScalarSubQuery(subQuery, alias, parent, inHaving, session, GetRoot());
                    }
                    return new ScalarSubQueryNode(parent != null, correlated, subQuery, alias, parent, inHaving, session, GetRoot());
                }
            }
            if (expression is SqlExpressionList)
            {
                return BuildListNode((SqlExpressionList)expression, alias, parent, join, inHaving, tables);
            }
            throw new Exception("Expression is not supported: " + expression.ToString());
        }

        /// <summary>
        /// Builds each item with the list node as parent and adds it through Replace(null, ...).
        /// </summary>
        private ChildNode BuildListNode(SqlExpressionList list, string alias, ICondition parent, SqlJoin join, bool inHaving, ItemList<SqlTable> tables)
        {
            SqlExpression[] items = list.GetExprList();
            InTargetsExpression node = new InTargetsExpression(parent);
            foreach (SqlExpression item in items)
            {
                node.Replace(null, BuildNode(item, alias, node, join, inHaving, tables));
            }
            return node;
        }

        /// <summary>
        /// Returns the leaf column nodes under node, children first. When columns is given, a leaf
        /// that names a select-list item is replaced in place by a node built from that item, and
        /// the leaves of the replacement are returned instead. Callers that pass a null columns
        /// only collect leaves.
        /// </summary>
        protected ItemList<ColumnNode> ResolveOrderColumns(ICondition node, SqlCollection<SqlColumn> columns, SqlJoin join, bool inHaving, ItemList<SqlTable> tables)
        {
            ItemList<ColumnNode> result = new ItemList<ColumnNode>();
            if (node == null)
            {
                return result;
            }
            ItemList<ChildNode> children = node.GetLinks();
            if (children != null)
            {
                foreach (ChildNode child in children.f(typeof(ChildNode)))
                {
                    result.H(ResolveOrderColumns(child, columns, join, inHaving, tables));
                }
            }
            // Subquery column nodes are not treated as leaves here.
            if (node is ColumnNode && !(node is SubQueryNode2))
            {
                ColumnNode column = (ColumnNode)node;
                int position = -1;
                // A positional reference is read only for a column that has HasOuterJoin set, has
                // an expression and sits directly under the top of its tree, and only when its
                // evaluated expression is a number.
                if (columns != null && column.HasOuterJoin() && ((ICondition)column).HasExpression())
                {
                    ICondition parent = ((ICondition)column).GetParent();
                    if (parent != null && parent.GetParent() == null)
                    {
                        SqlExpression evaluated = column.GetEvaluatedExpression();
                        if (evaluated != null && evaluated.IsEvaluatable())
                        {
                            SqlValue value = evaluated.Evaluate();
                            if (value != null && value.GetValueType() == SqlValueType.NUMBER)
                            {
                                position = value.GetValueAsInt(-1);
                            }
                        }
                    }
                    // ORDER BY positions are 1-based. Example: with three select items, 2 becomes
                    // index 1, while 0 or 4 throws.
                    if (position >= 0)
                    {
                        if (position == 0 || position > columns.Size())
                        {
                            throw new Exception("The ORDER BY position number " + position + " is out of range of the number of items in the select list.");
                        }
                        position--;
                    }
                }
                if (position < 0)
                {
                    // Without a valid position, columns flagged HasOuterJoin, IsJoined or
                    // HasCorrelation are matched to select items by alias.
                    if (column.HasOuterJoin() || column.IsJoined() || column.HasCorrelation())
                    {
                        position = FindSelectColumnIndex(column, columns);
                    }
                }
                if (position >= 0)
                {
                    // columns cannot be null here, because both the positional branch and
                    // FindSelectColumnIndex give -1 without it.
                    SqlColumn selected = columns.Get(position);
                    ICondition owner = node.GetParent();
                    ChildNode replacement = BuildNode(selected, selected.GetAlias(), owner, join, inHaving, tables);
                    if (owner != null)
                    {
                        // The replacement is linked in place of the column only when the column
                        // has an owner.
                        owner.Link(column, replacement);
                    }
                    // The recursion passes null columns so that the replacement is not rewritten a
                    // second time.
                    return ResolveOrderColumns(replacement, null, join, inHaving, tables);
                }
                result.Add(column);
            }
            return result;
        }

        private SqlTable JoinTables(SqlStatement statement, SqlTable table)
        {
            return this.ApplyImplicitJoins(statement, table);
        }

        /// <summary>
        /// Records whether ORDER BY still has to be applied after grouping.
        /// </summary>
        private void ResolveGrouping(SqlStatement statement, ItemList<SqlTable> tables, IQueryContext context)
        {
            hasExtraOrdering = BuildGroupAndOrder(GetGroupBy(statement), GetOrderBy(statement), tables, GetSelectColumns(statement), context);
        }

        private SqlCollection<SqlExpression> GetGroupBy(SqlStatement statement)
        {
            return GetGroupByList(statement);
        }

        private SqlCollection<SqlOrderSpec> GetOrderBy(SqlStatement statement)
        {
            return this.GetOrderByList(statement);
        }

        private SqlCollection<SqlColumn> GetSelectColumns(SqlStatement statement)
        {
            return this.GetColumnList(statement);
        }

        private void ResolveHaving(SqlStatement statement, ItemList<SqlTable> tables)
        {
            this.ApplyHavingClause(statement, tables);
        }

        private void ResolveLimit(SqlStatement statement, IQueryContext context)
        {
            this.ApplyLimitOffsetClause(statement, context);
        }

        /// <summary>
        /// ExpandJoinChain asserts exactly one starting table, so it is called only for a non-empty
        /// list.
        /// </summary>
        private void ResolveJoins(ItemList<SqlTable> tables)
        {
            if (tables.CM() > 0)
            {
                this.ExpandJoinChain(tables);
            }
        }

        private void ResolveSubQueries(IQueryContext context, ItemList<SqlTable> tables)
        {
            ResolveSubQueryRows(context, tables);
        }

        private void ResolveColumns(SqlStatement statement, ItemList<SqlTable> tables)
        {
            this.ResolveSelectColumns(statement.GetColumns(), tables);
        }

        /// <summary>
        /// Finds the select item whose alias equals the column's alias. When the column has a table
        /// alias and the item has a non-blank table alias, equal aliases return at once and
        /// different ones are skipped. Other matches are candidates, and a second candidate throws
        /// ambiguous. Example: ORDER BY x over "a.x, b.x" with table alias b returns 1, while with
        /// no table alias it throws.
        /// </summary>
        private int FindSelectColumnIndex(ColumnNode column, SqlCollection<SqlColumn> columns)
        {
            if (columns == null)
            {
                return -1;
            }
            string name = ((ICondition)column).GetColumnAlias();
            SqlTable table = column.GetTable2();
            string tableAlias = table == null ? null : table.GetAlias();
            int position = -1;
            int found = -1;
            foreach (SqlColumn selected in columns)
            {
                position++;
                if (StringUtil.NamesEqual(name, selected.GetAlias()))
                {
                    if (tableAlias != null)
                    {
                        SqlTable selectedTable = selected.GetTable();
                        if (selectedTable != null)
                        {
                            string selectedAlias = selectedTable.GetAlias();
                            if (!StringUtil.IsBlank(selectedAlias))
                            {
                                if (!StringUtil.NamesEqual(selectedAlias, tableAlias))
                                {
                                    continue;
                                }
                                return position;
                            }
                        }
                    }
                    if (found >= 0)
                    {
                        ThrowAmbiguousColumn(name, table);
                    }
                    found = position;
                }
            }
            return found;
        }

        /// <summary>
        /// Builds the ORDER BY and GROUP BY clauses and returns whether ORDER BY must run
        /// separately; it returns false at once when both lists are empty. An ORDER BY column with
        /// HasWhere set forces separate ordering. Otherwise each ORDER BY term must match a GROUP
        /// BY term, and the group terms are reordered to follow it.
        /// </summary>
        private bool BuildGroupAndOrder(SqlCollection<SqlExpression> groupBy, SqlCollection<SqlOrderSpec> orderBy, ItemList<SqlTable> tables, SqlCollection<SqlColumn> columns, IQueryContext context)
        {
            if (groupBy == null || groupBy.Size() == 0)
            {
                if (orderBy == null || orderBy.Size() == 0)
                {
                    return false;
                }
            }
            ItemList<ColumnNode> orderColumns = null;
            SortGroupClause orderClause = null;
            TypedHashtable<ICondition, SqlOrderSpec> orderLookup = null;
            bool separate = false;
            ItemList<ColumnNode> groupColumns;
            SortGroupClause groupClause;
            if (orderBy != null && orderBy.Size() > 0)
            {
                orderLookup = new TypedHashtable<ICondition, SqlOrderSpec>();
                orderClause = new SortGroupClause(null, orderBy);
                orderClause.SetOrderLookup(orderLookup);
                foreach (SqlOrderSpec spec in orderBy)
                {
                    // orderLookup maps each built term back to its ORDER BY spec for the clause to
                    // use.
                    ChildNode node = BuildNode(spec.GetExpr(), null, orderClause, null, false, tables);
                    orderClause.ReplaceTerm(null, node);
                    orderLookup.Put(node, spec);
                }
                // The first pass rewrites aliases and positions against the select list and
                // registers the leaves; the second pass, without the select list, collects the
                // leaves of the rewritten terms.
                orderColumns = ResolveOrderColumns(orderClause, columns, null, false, tables);
                using (ItemEnumerator2<ColumnNode> orderEnumerator = orderColumns.i())
                {
                    while (orderEnumerator.MoveNext())
                    {
                        ResolveColumnTable(orderEnumerator.Current, tables);
                    }
                }
                orderColumns = ResolveOrderColumns(orderClause, null, null, false, tables);
                using (ItemEnumerator2<ColumnNode> orderEnumerator = orderColumns.i())
                {
                    while (orderEnumerator.MoveNext())
                    {
                        if (orderEnumerator.Current.HasWhere())
                        {
                            separate = true;
                            break;
                        }
                    }
                }
            }
            groupColumns = null;
            groupClause = null;
            if (groupBy != null && groupBy.Size() > 0)
            {
                // The GROUP BY clause receives the ORDER BY list only when ordering can be folded
                // into grouping.
                groupClause = new SortGroupClause(groupBy, separate ? null : orderBy);
                foreach (SqlExpression expression in groupBy)
                {
                    ChildNode node = BuildNode(expression, null, groupClause, null, false, tables);
                    groupClause.ReplaceTerm(null, node);
                }
                groupColumns = ResolveOrderColumns(groupClause, columns, null, false, tables);
                using (ItemEnumerator2<ColumnNode> groupEnumerator = groupColumns.i())
                {
                    while (groupEnumerator.MoveNext())
                    {
                        ResolveColumnTable(groupEnumerator.Current, tables);
                    }
                }
                groupColumns = ResolveOrderColumns(groupClause, null, null, false, tables);
            }
            // Walks the ORDER BY terms from last to first, moving each matched group term to the
            // front and dropping the order term and its registered columns. Example: GROUP BY a, b
            // ORDER BY b, a becomes group order b, a with no separate ordering, while ORDER BY c
            // stops the walk and sets separate.
            if (!separate && orderColumns != null && groupColumns != null)
            {
                ItemList<ChildNode> orderTerms = orderClause.GetTerms();
                ItemList<ChildNode> groupTerms = groupClause.GetTerms();
                for (int i = orderTerms.CM() - 1; i >= 0; i--)
                {
                    ChildNode orderTerm = orderTerms.hx(i);
                    bool matched = false;
                    for (int j = 0; j < groupTerms.CM(); j++)
                    {
                        ChildNode groupTerm = groupTerms.hx(j);
                        if (orderTerm.IsEquivalent(groupTerm, context))
                        {
                            groupClause.MoveToFront(groupTerm);
                            using (ItemEnumerator2<ColumnNode> removed = ResolveOrderColumns(orderTerm, null, null, false, tables).i())
                            {
                                while (removed.MoveNext())
                                {
                                    columnMap.RemoveEntry(removed.Current);
                                }
                            }
                            orderClause.RemoveOrder(orderTerm);
                            matched = true;
                            break;
                        }
                    }
                    if (!matched)
                    {
                        separate = true;
                        break;
                    }
                }
            }
            return separate;
        }

        /// <summary>
        /// Builds a WHERE, ON or HAVING condition with no parent and registers its leaf columns. A
        /// null condition does nothing, and the select list is passed only where aliases and
        /// positions may be rewritten.
        /// </summary>
        private void ResolveCondition(SqlConditionNode condition, ItemList<SqlTable> tables, SqlJoin join, bool inHaving, SqlCollection<SqlColumn> columns)
        {
            if (condition == null)
            {
                return;
            }
            ICondition node = BuildNode(condition, null, null, join, inHaving, tables);
            using (ItemEnumerator2<ColumnNode> resolved = ResolveOrderColumns(node, columns, join, inHaving, tables).i())
            {
                while (resolved.MoveNext())
                {
                    ResolveColumnTable(resolved.Current, tables);
                }
            }
        }

        /// <summary>
        /// Checks the registered columns grouped by table. HasWhere on any column records that an
        /// aggregate is present. Wildcards are rejected where the flags show they are not allowed.
        /// Each column's top term is then classed, in this priority, as a GROUP BY term (IsJoined),
        /// an ORDER BY term (HasOuterJoin) or a HAVING term (plain column with HasCorrelation).
        /// ORDER BY terms are checked only when there is an aggregate or a GROUP BY; HAVING terms
        /// are always checked.
        /// </summary>
        private static void ValidateGrouping(FunctionTable<string, SourceNode> groups, IQueryContext context)
        {
            bool hasAggregate = false;
            HashSet<ChildNode> groupNodes = new HashSet<ChildNode>();
            HashSet<ChildNode> orderNodes = new HashSet<ChildNode>();
            HashSet<ChildNode> havingNodes = new HashSet<ChildNode>();
            foreach (SourceNode source in groups.Values)
            {
                using (ItemEnumerator2<ColumnNode> columns = source.AsNodeList().i())
                {
                    while (columns.MoveNext())
                    {
                        ColumnNode column = columns.Current;
                        if (column.HasWhere())
                        {
                            hasAggregate = true;
                        }
                        if (StringUtil.NamesEqual(column.GetColumnName(), "*"))
                        {
                            if (column.IsAggregate() || column.IsJoined())
                            {
                                ThrowWildcardNotAllowed(column);
                            }
                            if (column.HasWhere())
                            {
                                ICondition root = column;
                                while (root.GetParent() != null)
                                {
                                    root = root.GetParent();
                                }
                                // A wildcard with HasWhere set is rejected only when the top of
                                // its tree also has HasWhere and reports no pending work through
                                // IResultHandler.
                                if (root.HasWhere() && !((IResultHandler)root).HasPending())
                                {
                                    ThrowWildcardNotAllowed(column);
                                }
                            }
                        }
                        if (column.IsJoined())
                        {
                            if (column.HasWhere())
                            {
                                throw new Exception("Cannot use an aggregate in GROUP BY clause");
                            }
                            AddRootNode(column, groupNodes);
                        }
                        else if (column.HasOuterJoin())
                        {
                            AddRootNode(column, orderNodes);
                        }
                        else if (!column.HasWhere() && !((ICondition)column).HasExpression() && column.HasCorrelation())
                        {
                            AddRootNode(column, havingNodes);
                        }
                    }
                }
            }
            if (hasAggregate || groupNodes.Count > 0)
            {
                CheckGrouped(orderNodes, groupNodes, "ORDER BY", context);
            }
            CheckGrouped(havingNodes, groupNodes, "HAVING", context);
        }

        /// <summary>
        /// Climbs while the node is a ChildNode with a parent, so the result is the term directly
        /// under the top node. Example: clause C, expression E, column X yields E. The set keeps
        /// one entry per term.
        /// </summary>
        private static void AddRootNode(ColumnNode column, HashSet<ChildNode> nodes)
        {
            ChildNode root = column;
            for (ICondition node = root; node is ChildNode && node.GetParent() != null; node = node.GetParent())
            {
                root = (ChildNode)node;
            }
            nodes.Add(root);
        }

        /// <summary>
        /// Terms flagged HasWhere are skipped. For the others, the first ungrouped part is
        /// reported, and the whole term is named only when it differs from that part.
        /// </summary>
        private static void CheckGrouped(HashSet<ChildNode> nodes, HashSet<ChildNode> groupNodes, string clause, IQueryContext context)
        {
            foreach (ChildNode node in nodes)
            {
                if (!node.HasWhere())
                {
                    ICondition ungrouped = FindUngroupedNode(node, groupNodes, context);
                    if (ungrouped != null)
                    {
                        ThrowNotInGroupBy(ungrouped.GetName2(), (object)node == (object)ungrouped ? "" : node.GetName2(), clause);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when node is equivalent to any GROUP BY term or its parent is a
        /// SubQueryNode. Otherwise it recurses into children that have neither an expression nor
        /// HasWhere and returns the first ungrouped one. A node with a null child list is itself
        /// ungrouped, while a non-null but empty list yields null.
        /// </summary>
        internal static ICondition FindUngroupedNode(ICondition node, HashSet<ChildNode> groupNodes, IQueryContext context)
        {
            ItemList<ChildNode> children;
            foreach (ICondition group in groupNodes)
            {
                if (node.IsEquivalent(group, context))
                {
                    return null;
                }
            }
            if (node.GetParent() != null && node.GetParent() is SubQueryNode)
            {
                return null;
            }
            children = node.GetLinks();
            if (children != null)
            {
                using (ItemEnumerator2<ChildNode> childEnumerator = children.i())
                {
                    while (childEnumerator.MoveNext())
                    {
                        ICondition child = childEnumerator.Current;
                        if (!child.HasExpression() && !child.HasWhere())
                        {
                            ICondition found = FindUngroupedNode(child, groupNodes, context);
                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                }
                return null;
            }
            return node;
        }

        /// <summary>
        /// Returns the map's cached grouping, which is rebuilt after any RemoveEntry.
        /// </summary>
        private FunctionTable<string, SourceNode> GetColumnGroups()
        {
            return columnMap.GetColumnGroups();
        }

        protected override ItemList<SqlTable> GetTables(IQueryContext context, SqlStatement statement)
        {
            // Each step depends on the earlier ones. Join expansion fills tables before any column
            // is resolved, and cross-apply rows are resolved last, against the full table list.
            ItemList<SqlTable> tables = base.GetTables(context, statement);
            this.ResolveJoins(tables);
            ResolveColumns(statement, tables);
            ResolveCondition(statement.GetCriteria(), tables, null, false, null);
            ResolveGrouping(statement, tables, context);
            this.ResolveHaving(statement, tables);
            ResolveLimit(statement, context);
            ResolveSubQueries(context, tables);
            return tables;
        }

        /// <summary>
        /// columnMap is cleared along with the base children so that a reset planner starts with no
        /// registered columns.
        /// </summary>
        protected override void ResetChildren(ItemList<IChainLink<IQuerySettings>> children)
        {
            base.ResetChildren(children);
            columnMap.Clear();
        }

        /// <summary>
        /// Merges this planner's columns into the planner returned by hM(), which the cast requires
        /// to be a SelectPlanner. It then validates grouping and binds the groups with
        /// hasExtraOrdering.
        /// </summary>
        protected override void ApplyAtDepth(int depth, IQueryContext context)
        {
            this.MergeColumnMaps(hM() == null ? null : ((SelectPlanner)hM()).columnMap, columnMap, depth);
            ValidateGrouping(GetColumnGroups(), context);
            context.BindOptions(GetColumnGroups(), hasExtraOrdering);
        }

        /// <summary>
        /// Comma-separated FROM tables are folded into a join chain before the base class uses the
        /// table.
        /// </summary>
        protected override SqlTable GetTableOf(SqlStatement statement)
        {
            SqlTable table = base.GetTableOf(statement);
            return this.JoinTables(statement, table);
        }

        /// <summary>
        /// Each select item is built without a parent under its own alias, and its leaf columns are
        /// registered in order.
        /// </summary>
        protected virtual void ResolveSelectColumns(SqlCollection<SqlColumn> columns, ItemList<SqlTable> tables)
        {
            foreach (SqlColumn column in columns)
            {
                ChildNode node = BuildNode(column, column.GetAlias(), null, null, false, tables);
                using (ItemEnumerator2<ColumnNode> resolved = ResolveOrderColumns(node, null, null, false, tables).i())
                {
                    while (resolved.MoveNext())
                    {
                        ResolveColumnTable(resolved.Current, tables);
                    }
                }
            }
        }

        protected virtual SqlCollection<SqlExpression> GetGroupByList(SqlStatement statement)
        {
            // The cast throws InvalidCastException for statements that are not SqlSelectStatement.
            return ((SqlSelectStatement)statement).GetGroupBy();
        }

        protected virtual SqlCollection<SqlOrderSpec> GetOrderByList(SqlStatement statement)
        {
            return ((SqlSelectStatement)statement).GetOrderBy();
        }

        protected virtual SqlCollection<SqlColumn> GetColumnList(SqlStatement statement)
        {
            return statement.GetColumns();
        }

        /// <summary>
        /// HAVING is resolved with inHaving set and with the select list, so aliases and positions
        /// in it can be rewritten to select items.
        /// </summary>
        protected virtual void ApplyHavingClause(SqlStatement statement, ItemList<SqlTable> tables)
        {
            SqlSelectStatement select = (SqlSelectStatement)statement;
            ResolveCondition(select.GetHavingClause(), tables, null, true, statement.GetColumns());
        }

        /// <summary>
        /// LIMIT goes to SetDepth and OFFSET to Skip on the context.
        /// </summary>
        protected virtual void ApplyLimitOffsetClause(SqlStatement statement, IQueryContext context)
        {
            SqlSelectStatement select = (SqlSelectStatement)statement;
            context.SetDepth(select.GetLimit());
            context.Skip(select.GetOffset());
        }

        /// <summary>
        /// Follows the join chain from the single starting table, adding each joined table before
        /// its ON condition is resolved. Example: for A join B join C, B's condition sees [A, B]
        /// and C's sees [A, B, C].
        /// </summary>
        protected virtual void ExpandJoinChain(ItemList<SqlTable> tables)
        {
            Assertions.Assert(tables.CM() == 1);
            SqlTable table = tables.hx(0);
            SqlJoin join = table.GetJoin();
            while (join != null)
            {
                table = join.GetTable();
                tables.Add(table);
                ResolveCondition(join.GetCondition(), tables, join, false, null);
                join = table.GetJoin();
            }
        }

        /// <summary>
        /// Starts at index 1, so the first table is never treated as cross apply. For each
        /// cross-apply table, its outer columns are detached from their wrappers and registered,
        /// then the subquery is emitted with a ConditionProcessor over those wrappers.
        /// </summary>
        protected virtual void ResolveSubQueryRows(IQueryContext context, ItemList<SqlTable> tables)
        {
            for (int i = 1; i < tables.CM(); i++)
            {
                SqlTable table = tables.hx(i);
                if (CrossApplyRewriter.IsCrossApplyTable(table))
                {
                    ItemList<ColumnWrapper> wrappers = GetCorrelatedColumns(table.GetQuery(), tables);
                    using (ItemEnumerator2<ColumnWrapper> wrapperEnumerator = wrappers.i())
                    {
                        while (wrapperEnumerator.MoveNext())
                        {
                            ColumnWrapper wrapper = wrapperEnumerator.Current;
                            ColumnNode column = wrapper.GetColumn();
                            wrapper.SetParent(null);
                            ResolveColumnTable(column, tables);
                        }
                    }
                    context.Emit(table.GetQuery(), new ConditionProcessor(wrappers));
                }
            }
        }

        /// <summary>
        /// When the first table has no explicit join and FROM lists several tables, they are
        /// rebuilt from last to first into a chain of INNER joins. The WHERE criteria go only on
        /// the join built first, the one to the last table. Example: FROM A, B, C gives A inner B
        /// inner C, with the criteria on the B-to-C join.
        /// </summary>
        protected virtual SqlTable ApplyImplicitJoins(SqlStatement statement, SqlTable table)
        {
            SqlSelectStatement select = (SqlSelectStatement)statement;
            SqlConditionNode criteria = statement.GetCriteria();
            SqlCollection<SqlTable> tables = select.GetTables();
            if (table.GetJoin() == null && tables.Size() > 1)
            {
                SqlTable joined = tables.Get(tables.Size() - 1);
                for (int i = tables.Size() - 2; i >= 0; i--)
                {
                    SqlJoin join = new SqlJoin(JoinType.INNER, joined, criteria);
                    SqlTable current = tables.Get(i);
                    // Each table is rebuilt with its catalog, schema, name, alias, query, cross
                    // apply and pivot, the new join, and null for the other two arguments.
                    current = new SqlTable(current.GetCatalog(), current.GetSchema(), current.GetName(), current.GetAlias(), join, (SqlTable)null, current.GetQuery(), (SqlTableValues)null, current.GetCrossApply(), current.GetPivot());
                    joined = current;
                    criteria = null;
                }
                table = joined;
            }
            return table;
        }

        public sealed partial class ColumnMap : FunctionTable<string, ColumnMap.ColumnEntry>
        {
            /// <summary>
            /// Cached result of GetColumnGroups; RemoveEntry resets it to null.
            /// </summary>
            private FunctionTable<string, SourceNode> groups;
            /// <summary>
            /// Automatic ranks advance by 10000 from -1, giving 9999, then 19999, and so on.
            /// </summary>
            private int nextRank = -1;

            /// <summary>
            /// Keys are compared case-insensitively, so "T.ID" and "t.id" share one entry.
            /// </summary>
            public ColumnMap() : base((IComparer<string>)new CaseInsensitiveComparer())
            {
            }

            /// <summary>
            /// Columns flagged IsAggregate, IsJoined or HasOuterJoin always rank int.MaxValue.
            /// Otherwise an explicit rank of 0 or more is kept, and a negative rank takes the next
            /// automatic value.
            /// </summary>
            private int GetRank(int rank, ChildNode node)
            {
                if (node != null)
                {
                    if (node.IsAggregate() || node.IsJoined() || node.HasOuterJoin())
                    {
                        return int.MaxValue;
                    }
                }
                if (rank >= 0)
                {
                    return rank;
                }
                nextRank += 10000;
                return nextRank;
            }

            private string MakeKey(string column, string table)
            {
                return table + "." + column;
            }

            /// <summary>
            /// Entries are keyed by column alias and GetAlias4, one entry per key; the node stored
            /// is a clone made by ColumnEntry.AddNode.
            /// </summary>
            public void AddEntry(int index, int rank, ColumnNode column)
            {
                ColumnEntry entry;
                string key = MakeKey(((ICondition)column).GetColumnAlias(), column.GetAlias4());
                if (ContainsKey(key))
                {
                    entry = hM(key);
                }
                else
                {
                    entry = new ColumnEntry();
                    this.Jy(key, entry);
                }
                entry.AddNode(index, GetRank(rank, column), column);
            }

            /// <summary>
            /// Finds the entry through the column's scope, which only clones made by AddNode carry;
            /// the Check fails otherwise. An entry left empty is removed from the map.
            /// </summary>
            public void RemoveEntry(ColumnNode column)
            {
                ColumnEntry entry = column.GetScope();
                string key = MakeKey(((ICondition)column).GetColumnAlias(), column.GetAlias4());
                Assertions.Check(entry != null, "Associated node is not assigned");
                entry.GetNodes().Remove(column);
                if (entry.GetNodes().CM() == 0)
                {
                    Remove(key);
                }
                this.groups = null;
            }

            /// <summary>
            /// Groups every node by its table's full name, case-insensitively, into ColumnSource
            /// lists, and caches the result.
            /// </summary>
            public FunctionTable<string, SourceNode> GetColumnGroups()
            {
                if (this.groups != null)
                {
                    return this.groups;
                }
                FunctionTable<string, SourceNode> result = new FunctionTable<string, SourceNode>((IComparer<string>)new CaseInsensitiveComparer());
                foreach (ColumnEntry entry in Values)
                {
                    using (ItemEnumerator2<ColumnNode> nodes = entry.GetNodes().i())
                    {
                        while (nodes.MoveNext())
                        {
                            ColumnNode column = nodes.Current;
                            SourceNode source;
                            string tableName = column.GetTable2().GetFullName();
                            if (result.ContainsKey(tableName))
                            {
                                source = result.hM(tableName);
                            }
                            else
                            {
                                source = new ColumnSource();
                                result.Jy(tableName, source);
                            }
                            source.AddColumnNode(column);
                        }
                    }
                }
                this.groups = result;
                return result;
            }

            /// <summary>
            /// Holds every node registered under one key; a key can collect several nodes, for
            /// example from different clauses.
            /// </summary>
            public sealed class ColumnEntry
            {
                private ItemList<ColumnNode> nodes = new ItemList<ColumnNode>();

                /// <summary>
                /// Stores a clone bound to this entry with the rank as its result index, and puts
                /// the clone in the original's place under its parent. From then on the tree refers
                /// to the clone, and the argument is no longer linked there.
                /// </summary>
                public void AddNode(int index, int rank, ColumnNode column)
                {
                    Assertions.Assert(column != null);
                    ICondition parent = ((ICondition)column).GetParent();
                    ColumnNode copy = column.CloneWith(index, this);
                    ((ICondition)copy).SetResultIndex(rank);
                    if (parent != null)
                    {
                        parent.Link(column, copy);
                    }
                    this.nodes.Add(copy);
                }

                /// <summary>
                /// Counts only non-aggregate nodes. Example: two plain nodes and an aggregate give
                /// true, while one plain node with any number of aggregates gives false.
                /// </summary>
                public bool HasMultipleSources()
                {
                    int count = 0;
                    using (ItemEnumerator2<ColumnNode> nodeEnumerator = this.nodes.i())
                    {
                        while (nodeEnumerator.MoveNext())
                        {
                            if (!nodeEnumerator.Current.IsAggregate())
                            {
                                count++;
                            }
                        }
                    }
                    return count > 1;
                }

                public ItemList<ColumnNode> GetNodes()
                {
                    return this.nodes;
                }
            }
        }

        /// <summary>
        /// A table's column group that is its own node list; the index stays -1 until SetIndex is
        /// called.
        /// </summary>
        public sealed class ColumnSource : ItemList<ColumnNode>, SourceNode
        {
            private int index;

            public ColumnSource()
            {
                this.index = -1;
            }

            public int GetIndex()
            {
                return this.index;
            }

            public void SetIndex(int index)
            {
                this.index = index;
            }

            public ItemList<ColumnNode> AsNodeList()
            {
                return this;
            }

            public void AddColumnNode(ColumnNode column)
            {
                Add(column);
            }
        }

        /// <summary>
        /// A value node for a wildcard, fixed to a column and source index and bound to its table.
        /// BindTo does nothing, so nothing is bound to the context.
        /// </summary>
        internal sealed class WildcardExpression : ValueColumnNode
        {
            /// <summary>
            /// True only while ResolveValue runs the base resolution.
            /// </summary>
            private bool resolving;

            public WildcardExpression(int index, string name, SqlTable table) : base(new SqlValueExpression(new SqlValue(SqlValueType.UNKNOWN, name)), (ICondition)null, name, name)
            {
                this.SetColumnIndex(index);
                this.SetSourceIndex(index);
                this.SetTable(table);
            }

            public override void BindTo(IQueryContext context)
            {
            }

            public override IComparableValue ResolveValue(IRow row)
            {
                try
                {
                    resolving = true;
                    return base.ResolveValue(row);
                }
                finally
                {
                    resolving = false;
                }
            }

            /// <summary>
            /// Reports an expression except while resolving, so the base ResolveValue sees no
            /// expression during that call; the finally block restores the flag even when
            /// resolution throws.
            /// </summary>
            public override bool HasExpression()
            {
                return !resolving;
            }

            /// <summary>
            /// Copies keep the index, name and table of this node.
            /// </summary>
            protected override QueryNode CreateCopy()
            {
                return new WildcardExpression(this.GetColumnIndex(), this.GetColumnName(), this.GetTable2());
            }
        }
    }
}
