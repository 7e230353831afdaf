// ColumnResolver's instance side, the planner of one SELECT that PagedResultSet2 builds (new ColumnResolver(context, scope,
// statement, parent), a StatementNode<IQueryContext>), whose twins are 088's SelectBinder and 087's SelectPlanner (the
// same order of steps): the tables of the statement and of its joins registered (CollectTables), each expression of the select
// list, the conditions, GROUP BY/ORDER BY and HAVING made into the driver's row nodes and each column bound to its table
// (unqualified: the one table, else the context's table; a star over several tables once per source table), the limit and
// offset, the correlated columns of the CROSS APPLY sub-queries and the conditions of the nested joins handed to the join
// context; then (ApplyAtDepth) the columns merged into the enclosing query's, the grouping rules checked and the columns, per
// table, handed to the join context (SqlQueryRewriter.SetSourceEntries, 088's SetSources). The node questions are 089's names
// of 088's, read from 089's own overrides: IsRoot a node in a condition (CriteriaNode, LogicalConditionNode and the
// sub-queries answer true; NodeCollection.HasMultipleActive counts the others, as 088's ExpressionCollection does), IsEmpty in
// HAVING (the conditions' forceEmpty flag), IsSelected a grouping key and IsExpanded part of an ORDER BY
// (OrderOrPartitionClause: partitioned, order specs), HasChildren under a window (ExpandableTerm: a WindowFunction child),
// HasParent an aggregate (GroupedFormulaColumn), IsLeaf a value, IsExternal a pseudo column (Bind sets it from
// IsPseudoColumn), Matches 088's IsEquivalentTo; of a column: GetTableName its name, GetName2 its alias, GetAlias2 its table's
// alias, GetParentRow/SetParent 088's CloneForCurrent/Assign, GetSize/GetLevel/GetMode the depth, position and collection
// that NodeCollection.AddNode gives it; SetJoin(null, child) adds an argument. The nodes are 089's: ColumnReference,
// AliasedTableExpression, FormulaColumn (a server-side function of one table), FunctionFormulaColumn, SimpleTerm (088's
// TableList), RowValueTerm, CrossApplyTableFunction, InValuesExpression, PivotColumn, WindowFunction.Create, the condition
// nodes, the sub-query nodes and OrderOrPartitionClause; the aggregates are GroupedFormulaColumn (with OVER, 088's
// AggregatedColumn), AggregateColumn (the pivot aggregation, 088's FormulaColumn) and their base Ar (088's FunctionColumn).
// 089 holds no node of 088's DISTINCT and UNPIVOT columns: those names go to the function resolver as any other.
// UnionQueryCursor, the planner of a UNION's outer SELECT (088's UnionSelectBuilder, 087's UnionColumnBuilder): one wildcard
// over the first table, the union's ORDER BY, LIMIT and OFFSET, no grouping, HAVING or joins.
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial class ColumnResolver : StatementNode<IQueryContext> {
        private ExecutionScope scope;
        private bool separateOrdering;
        private ColumnIndex columnIndex = new ColumnIndex();

        internal ColumnResolver(IQueryContext context, ExecutionScope scope, SqlStatement statement, IChainNode<IQueryContext> parent) : base(context, statement, parent) {
            TryFlush();
            this.scope = scope;
        }

        private static bool IsWindowTableFunction(string name) {
            return NameComparer.K(name, "TumblingWindow") || NameComparer.K(name, "HoppingWindow") || NameComparer.K(name, "_ROW_NUMBER_");
        }

        private static IRowNode RootOf(IRowNode node) {
            while (node.GetParent() != null) {
                node = node.GetParent();
            }
            return node;
        }

        private static void ThrowStarNotAllowed(IRowSource2 column) {
            IRowNode root = column == null ? null : column.GetParent();
            throw new Exception("* cannot be put into clause " + (root == null ? null : RootOf(root).GetName2()));
        }

        private static void ThrowUnknownColumn(IRowSource2 column, Exception inner) {
            string name = column == null ? ".." : column.GetTableName();
            IRowNode root = column == null ? null : column.GetParent();
            if (root != null) {
                throw new Exception("Unknown column name '" + name + "'in " + RootOf(root).GetName2(), inner);
            }
            throw new Exception("Unknown column name '" + name + "'", inner);
        }

        private static void ThrowNotInGroupBy(string column, string expression, string clause) {
            string start = expression.Length == 0 ? "Column or expression '" + column : "Expression '" + expression;
            throw new Exception(start + "' is invalid in the " + clause + " clause because it is not contained in either an aggregate function or the GROUP BY clause.");
        }

        /// <summary>The enclosing query's columns take this query's: a star becomes this query's columns at its position, another
        /// column the one of the same table alias and name; the columns of this query's conditions join the enclosing index.</summary>
        private void MergeIntoParent(ColumnIndex parentColumns, ColumnIndex ownColumns, int depth) {
            if (parentColumns == null) {
                return;
            }
            ItemList2<IRowSource2> columns = new ItemList2<IRowSource2>();
            foreach (NodeCollection collection in parentColumns.Values) {
                columns.AddRange(collection.GetNodes());
            }
            foreach (IRowSource2 column in columns) {
                if (column.GetTableName().Equals("*")) {
                    int position = column.GetLevel();
                    foreach (NodeCollection collection in ownColumns.Values) {
                        if (collection.HasMultipleActive()) {
                            Ox(column.GetTableName(), column.GetTable());
                        }
                        parentColumns.RemoveColumn(column);
                        foreach (IRowSource2 candidate in collection.GetNodes()) {
                            if (!candidate.IsRoot()) {
                                parentColumns.AddColumn(candidate.GetSize(), position++, candidate);
                                break;
                            }
                        }
                    }
                    continue;
                }
                string key = column.GetAlias2() + "." + column.GetTableName();
                if (ownColumns.ContainsKey(key)) {
                    NodeCollection collection = ownColumns.Get(key);
                    if (collection.HasMultipleActive()) {
                        Ox(column.GetTableName(), column.GetTable());
                    }
                    foreach (IRowSource2 match in collection.GetNodes()) {
                        if (!match.IsRoot()) {
                            column.SetParent(match);
                        }
                    }
                }
            }
            foreach (NodeCollection collection in ownColumns.Values) {
                foreach (IRowSource2 column in collection.GetNodes()) {
                    if (column.IsRoot()) {
                        parentColumns.AddColumn(column.GetSize(), -1, column);
                    }
                }
            }
        }

        private void RegisterColumn(IRowSource2 column) {
            Assertions.Check(column.GetTable() != null);
            columnIndex.AddColumn(CountDepth(), -1, column);
        }

        protected void BindColumnToTable(IRowSource2 column, ItemList2<SqlTable> tables) {
            SqlTable table = column.GetTable();
            if (table == null) {
                string name = column.GetTableName();
                if (tables.Count == 0) {
                    ThrowUnknownColumn(column, null);
                }
                if (tables.Count > 1 && !column.IsExternal()) {
                    if (name != null && name.StartsWith("*")) {
                        foreach (SqlTable each in tables) {
                            foreach (SqlTable source in g(each)) {
                                IRowSource2 copy = column.GetParentRow();
                                copy.SetTable(source);
                                RegisterColumn(copy);
                            }
                        }
                        return;
                    }
                    table = GetValue().GetTable();
                    if (table == null) {
                        Ox(name, null);
                    }
                    column.SetTable(table);
                } else {
                    column.SetTable(tables[0]);
                }
            }
            RegisterColumn(column);
        }

        private IJoinNode BindColumn(SqlColumn column, IRowNode parent, bool isHaving, ItemList2<SqlTable> tables) {
            if (column is SqlFormulaColumn) {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;
                IJoinNode node = null;
                string name = formula.GetColumnName();
                if (name != null) {
                    name = name.ToUpper();
                }
                bool detached = false;
                if (B(name)) {
                    if (parent != null && parent.HasParent()) {
                        throw new Exception("Cannot perform an aggregate function on an expression containing an aggregate");
                    }
                    SqlOverClause over = formula.GetOverClause();
                    if (over != null) {
                        if (parent != null && (!parent.IsExpanded() || parent.IsSelected() || parent.HasParent() || parent.IsEmpty())) {
                            throw new Exception("Function with the OVER window is valid only in the SELECT list or in the ORDER BY clause.");
                        }
                        if (over.GetFrameClause() != null) {
                            throw new Exception("Frame in the OVER window is not supported.");
                        }
                        node = new GroupedFormulaColumn(formula, parent);
                    } else {
                        node = name.StartsWith("_@@@PIVOT_AGGREGATION@@@_") ? (IJoinNode)new AggregateColumn(formula, parent) : new Ar(formula, parent);
                    }
                } else if (NameComparer.K(name, "_@@@PIVOT@@@_")) {
                    node = new PivotColumn(formula, parent, tables);
                } else if (NameComparer.K(name, RowValueTerm.RowValueTag)) {
                    node = new RowValueTerm(name, parent, GetValue());
                } else if (NameComparer.K(name, CrossApplyTableFunction.ProviderTag)) {
                    node = new CrossApplyTableFunction(name, parent, GetValue());
                } else {
                    IDataConnection2 host = GetValue().GetFromClause();
                    IFunctionResolver resolver = host.GetFunctionResolver(GetStatement());
                    IFunction function = resolver.ResolveFunction(formula);
                    bool evaluateLocally = false;
                    // A server-side function goes to the source when its arguments name one table, or there is one table and
                    // they name none; else it runs here if a local function of its name takes as many arguments.
                    if (function != null && function.IsServerSideFunction()) {
                        KeyValueMap<string, SqlTable> referenced = new KeyValueMap<string, SqlTable>();
                        foreach (SqlExpression argument in formula.GetParameters()) {
                            CollectReferencedTables(BindExpression(argument, formula.GetAlias(), null, null, isHaving, tables), referenced);
                        }
                        if (referenced.Count == 1) {
                            foreach (SqlTable only in referenced.Values) {
                                return new FormulaColumn(formula, parent, only);
                            }
                        }
                        if (referenced.Count == 0 && tables.Count == 1) {
                            return new FormulaColumn(formula, parent, tables[0]);
                        }
                        IFunction local = null;
                        try {
                            local = resolver.Lookup(name, 1, null);
                        } catch (Exception) {
                        }
                        int count = formula.GetParameters().Size();
                        if (local == null || local.GetMinArgs() > count || local.GetMaxArgs() < count) {
                            throw new Exception("Statement clause with server-side function is not supported: " + SqlBuilder.CreateBuilder().BuildExpr(formula));
                        }
                        evaluateLocally = true;
                    } else if (IsWindowTableFunction(name)) {
                        node = WindowFunction.Create(formula, parent);
                        formula = ((WindowFunction)node).GetFormulaColumn();
                    }
                    if (!evaluateLocally) {
                        evaluateLocally = parent != null && (parent is RowValueTerm || parent.HasParent() || parent.IsRoot() || parent.IsSelected() || parent.IsExpanded() || parent.HasChildren());
                    }
                    if (evaluateLocally) {
                        if (IsWindowTableFunction(name)) {
                            if (node == null) {
                                node = WindowFunction.Create(formula, parent);
                                formula = ((WindowFunction)node).GetFormulaColumn();
                            }
                        } else {
                            node = new FunctionFormulaColumn(formula, host.GetFormulaBuilder().Build(formula), name, parent, host.GetFormulaContext());
                        }
                    } else if (node == null) {
                        // Otherwise the function is sent as it stands; its arguments are bound without it as their parent.
                        node = new SimpleTerm(name, parent);
                        detached = true;
                    }
                }
                foreach (SqlExpression argument in formula.GetParameters()) {
                    node.SetJoin(null, BindExpression(argument, formula.GetAlias(), detached ? null : node, null, isHaving, tables));
                }
                if (formula.GetOverClause() != null && node is GroupedFormulaColumn) {
                    BindOverClause(formula.GetOverClause(), node, tables);
                }
                return node;
            }
            SqlExpression expression = column.GetExpr();
            if (expression != null) {
                return BindExpression(expression, column.GetAlias(), parent, null, isHaving, tables);
            }
            if (column is SqlGeneralColumn) {
                if (column is SqlWildcardColumn && column.GetTable() != null && column.GetTable().GetAlias() != null && column.GetTable().GetAlias().StartsWith("mq1234567890")) {
                    return new WildcardColumn(column.GetColumnName(), column.GetTable());
                }
                return new ColumnReference(column, parent, column.GetTable());
            }
            throw new Exception("Not supported clause: " + column.GetColumnName());
        }

        /// <summary>A window's PARTITION BY bound as a GROUP BY and its ORDER BY as an ORDER BY of the windowed aggregate; an ORDER BY
        /// that repeats the partition's plain columns is dropped, else the partition is put before it.</summary>
        private void BindOverClause(SqlOverClause over, IJoinNode target, ItemList2<SqlTable> tables) {
            SqlCollection<SqlExpression> partition = over.GetPartitionClause();
            SqlCollection<SqlOrderSpec> order = over.GetOrderClause();
            if (order != null && order.Size() > 0 && partition != null && partition.Size() == order.Size()) {
                bool same = true;
                for (int i = 0; i < order.Size() && same; i++) {
                    SqlOrderSpec spec = order.Get(i);
                    SqlColumn left = partition.Get(i) as SqlColumn;
                    SqlColumn right = spec.GetExpr() as SqlColumn;
                    // The engine's SortOrder holds no unwritten direction (088's Unspecified): ASC, the parser's default, reads as it.
                    same = spec.GetOrder() == SortOrder.Asc && left != null && right != null
                        && NameComparer.K(left.GetColumnName(), right.GetColumnName()) && NameComparer.K(left.GetTableName(), right.GetTableName());
                }
                if (same) {
                    order = null;
                }
            }
            if (order != null && order.Size() > 0 && partition != null) {
                for (int i = partition.Size() - 1; i >= 0; i--) {
                    order.Add(0, new SqlOrderSpec(partition.Get(i), SortOrder.Asc, true, true));
                }
            }
            BindGroupByOrderBy(partition, order, tables, null, target);
        }

        private void CollectReferencedTables(IRowNode node, KeyValueMap<string, SqlTable> referenced) {
            if (node.GetChildren() != null) {
                foreach (IJoinNode child in node.GetChildren()) {
                    CollectReferencedTables(child, referenced);
                }
            }
            if (node is IRowSource2) {
                SqlTable table = ((IRowSource2)node).GetTable();
                string alias = table == null ? null : table.GetAlias();
                if (alias != null && !alias.StartsWith(QueryExpressionBase.ConstantMarker)) {
                    referenced.Put(alias.ToUpper(), table);
                }
            }
        }

        private IJoinNode BindCondition(SqlConditionNode condition, string alias, IRowNode parent, SqlJoin join, bool isHaving, ItemList2<SqlTable> tables) {
            if (condition is SqlCondition) {
                SqlCondition logical = (SqlCondition)condition;
                LogicalConditionNode node = new LogicalConditionNode(logical, parent, join, isHaving);
                node.SetLeft(BindExpression(logical.GetLeft(), null, node, null, isHaving, tables));
                node.SetRight(BindExpression(logical.GetRight(), null, node, null, isHaving, tables));
                return node;
            }
            if (condition is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)condition;
                CriteriaNode node = new CriteriaNode(criteria, parent, join, isHaving);
                SqlExpression left = criteria.GetLeft();
                SqlExpression right = criteria.GetRight();
                if (left == null && right != null) {
                    left = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
                }
                if (right == null && left != null) {
                    right = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
                }
                node.SetLeft(BindExpression(left, null, node, null, isHaving, tables));
                node.SetRight(BindExpression(right, null, node, null, isHaving, tables));
                return node;
            }
            if (condition is SqlConditionNot) {
                ParenthesizedCondition node = new ParenthesizedCondition((SqlConditionNot)condition, parent, join);
                node.SetJoin(null, BindExpression(((SqlConditionNot)condition).GetCondition(), null, node, join, isHaving, tables));
                return node;
            }
            if (condition is SqlConditionExists) {
                SqlQueryStatement query = ((SqlConditionExists)condition).GetSubQuery();
                return new SubQueryStatement(BindCorrelatedColumns(query, tables), new SqlSubQueryExpression(query), alias, parent, isHaving, scope, GetValue());
            }
            throw new Exception("Expression is not supported by condition clause: " + condition.ToString());
        }

        /// <summary>The outer columns a sub-query names: the sub-query planned alone, then its columns of each outer table that it
        /// does not declare itself (same alias and name).</summary>
        private ItemList2<ColumnWrapper> BindCorrelatedColumns(SqlQueryStatement query, ItemList2<SqlTable> tables) {
            ColumnResolver planner = new ColumnResolver(GetValue(), scope, query, null);
            JoinContext2 context = new SqlQueryRewriter(GetValue());
            planner.ExecuteVisit(context);
            KeyValueMap<string, SqlTable> aliases = new KeyValueMap<string, SqlTable>();
            for (SqlTable table = query.GetTable(); table != null; table = table.GetJoin() == null ? null : table.GetJoin().GetTable()) {
                if (!NameComparer.P(table.GetAlias())) {
                    aliases.Put(table.GetAlias().ToLower(), table);
                }
            }
            ItemList2<ColumnWrapper> result = new ItemList2<ColumnWrapper>();
            foreach (SqlTable outer in tables) {
                string alias = outer.GetAlias();
                if (!NameComparer.P(alias)) {
                    alias = alias.ToLower();
                }
                if (alias != null && aliases.ContainsKey(alias) && NameComparer.K(outer.GetName(), aliases.Get(alias).GetName())) {
                    continue;
                }
                foreach (IRowSource2 column in context.CollectResultColumns(outer.GetAlias())) {
                    result.Add(new ColumnWrapper(column));
                }
            }
            return result;
        }

        private IJoinNode BindExpression(SqlExpression expression, string alias, IRowNode parent, SqlJoin join, bool isHaving, ItemList2<SqlTable> tables) {
            if (expression == null) {
                expression = new SqlValueExpression(SqlValue.GetNullValueInstance());
            }
            if (expression is SqlColumn) {
                return BindColumn((SqlColumn)expression, parent, isHaving, tables);
            }
            if (expression is SqlConditionNode) {
                return BindCondition((SqlConditionNode)expression, alias, parent, join, isHaving, tables);
            }
            if (expression is SqlValueExpression) {
                return new AliasedTableExpression((SqlValueExpression)expression, parent, alias);
            }
            if (expression is SqlOperationExpression) {
                // An operator is the driver's EXPR function (FunctionRegistry): its text, then the two operands.
                SqlOperationExpression operation = (SqlOperationExpression)expression;
                SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                parameters.Add(new SqlValueExpression(SqlValueType.STRING, operation.GetOperatorAsString()));
                parameters.Add(operation.GetLeft());
                parameters.Add(operation.GetRight());
                return BindColumn(new SqlFormulaColumn("EXPR", parameters), parent, isHaving, tables);
            }
            if (expression is SqlSubQueryExpression) {
                SqlSubQueryExpression subQuery = (SqlSubQueryExpression)expression;
                SqlQueryStatement query = subQuery.GetQuery();
                if (query is SqlSelectStatement || query is SqlSelectUnionStatement) {
                    if (parent is CriteriaNode && ((CriteriaNode)parent).IsSubquery()) {
                        int columnCount = query.GetColumns().Size();
                        if (columnCount != 1) {
                            return new MultiColumnSubQuerySet(subQuery, alias, parent, isHaving, scope, GetValue(), columnCount);
                        }
                        return new SubQueryValueSet(subQuery, alias, parent, isHaving, scope, GetValue());
                    }
                    ItemList2<ColumnWrapper> correlated = BindCorrelatedColumns(query, tables);
                    if (correlated == null || correlated.Count == 0) {
                        return new SingleValueSubQuery(subQuery, alias, parent, isHaving, scope, GetValue());
                    }
                    return new ScalarSubQueryStatement(parent != null, correlated, subQuery, alias, parent, isHaving, scope, GetValue());
                }
            }
            if (expression is SqlExpressionList) {
                InValuesExpression list = new InValuesExpression(parent);
                foreach (SqlExpression item in ((SqlExpressionList)expression).GetExprList()) {
                    list.SetJoin(null, BindExpression(item, alias, list, join, isHaving, tables));
                }
                return list;
            }
            throw new Exception("Expression is not supported: " + expression.ToString());
        }

        /// <summary>The column references under a node (a sub-query node is not one); with the select list, a reference of ORDER
        /// BY, GROUP BY or HAVING to a select position (a number under ORDER BY) or alias is replaced by that select expression.</summary>
        protected ItemList2<IRowSource2> ExpandColumnRefs(IRowNode node, SqlCollection<SqlColumn> selectColumns, SqlJoin join, bool isHaving, ItemList2<SqlTable> tables) {
            ItemList2<IRowSource2> result = new ItemList2<IRowSource2>();
            if (node == null) {
                return result;
            }
            ItemList2<IJoinNode> children = node.GetChildren();
            if (children != null) {
                foreach (IJoinNode child in new ItemList2<IJoinNode>(children)) {
                    result.AddRange(ExpandColumnRefs(child, selectColumns, join, isHaving, tables));
                }
            }
            if (node is IRowSource2 && !(node is SubQueryStatement)) {
                IRowSource2 column = (IRowSource2)node;
                int position = -1;
                if (selectColumns != null && column.IsExpanded() && column.IsLeaf()) {
                    IRowNode parent = column.GetParent();
                    if (parent != null && parent.GetParent() == null) {
                        SqlExpression value = column.GetExpression();
                        if (value != null && value.IsEvaluatable()) {
                            SqlValue evaluated = value.Evaluate();
                            if (evaluated != null && evaluated.GetValueType() == SqlValueType.NUMBER) {
                                position = evaluated.GetValueAsInt(-1);
                            }
                        }
                    }
                    if (position >= 0) {
                        if (position == 0 || position > selectColumns.Size()) {
                            throw new Exception("The ORDER BY position number " + position + " is out of range of the number of items in the select list.");
                        }
                        position--;
                    }
                }
                if (position < 0 && (column.IsExpanded() || column.IsSelected() || column.IsEmpty())) {
                    position = FindSelectColumnIndex(column, selectColumns);
                }
                if (position >= 0) {
                    SqlColumn selected = selectColumns.Get(position);
                    IRowNode owner = node.GetParent();
                    IJoinNode replacement = BindExpression(selected, selected.GetAlias(), owner, join, isHaving, tables);
                    if (owner != null) {
                        owner.SetJoin(column, replacement);
                    }
                    return ExpandColumnRefs(replacement, null, join, isHaving, tables);
                }
                result.Add(column);
            }
            return result;
        }

        private int FindSelectColumnIndex(IRowSource2 column, SqlCollection<SqlColumn> selectColumns) {
            if (selectColumns == null) {
                return -1;
            }
            string alias = column.GetName2();
            SqlTable table = column.GetTable();
            string tableAlias = table == null ? null : table.GetAlias();
            int index = -1;
            int found = -1;
            foreach (SqlColumn selected in selectColumns) {
                index++;
                if (!NameComparer.K(alias, selected.GetAlias())) {
                    continue;
                }
                if (tableAlias != null && selected.GetTable() != null && !NameComparer.P(selected.GetTable().GetAlias())) {
                    if (!NameComparer.K(selected.GetTable().GetAlias(), tableAlias)) {
                        continue;
                    }
                    return index;
                }
                if (found >= 0) {
                    Ox(alias, table);
                }
                found = index;
            }
            return found;
        }

        /// <summary>Binds ORDER BY and GROUP BY; true when the ordering is a step of its own after the grouping (an aggregate or
        /// window in it, or a term that is no grouping key), else the grouping keys take the ordering's sequence.</summary>
        private bool BindGroupByOrderBy(SqlCollection<SqlExpression> groupBy, SqlCollection<SqlOrderSpec> orderBy, ItemList2<SqlTable> tables, SqlCollection<SqlColumn> selectColumns, IJoinNode target) {
            if ((groupBy == null || groupBy.Size() == 0) && (orderBy == null || orderBy.Size() == 0)) {
                return false;
            }
            ItemList2<IRowSource2> orderColumns = null;
            OrderOrPartitionClause orderClause = null;
            bool separate = false;
            if (orderBy != null && orderBy.Size() > 0) {
                KeyValueMap<IRowNode, SqlOrderSpec> lookup = new KeyValueMap<IRowNode, SqlOrderSpec>();
                orderClause = new OrderOrPartitionClause(null, orderBy, target);
                orderClause.SetSpecMap(lookup);
                foreach (SqlOrderSpec spec in orderBy) {
                    IJoinNode node = BindExpression(spec.GetExpr(), null, orderClause, null, false, tables);
                    orderClause.SetJoin(null, node);
                    lookup.Put(node, spec);
                }
                foreach (IRowSource2 column in ExpandColumnRefs(orderClause, selectColumns, null, false, tables)) {
                    BindColumnToTable(column, tables);
                }
                orderColumns = ExpandColumnRefs(orderClause, null, null, false, tables);
                foreach (IRowSource2 column in orderColumns) {
                    if (column.HasParent() || column.HasChildren()) {
                        separate = true;
                        break;
                    }
                }
            }
            ItemList2<IRowSource2> groupColumns = null;
            OrderOrPartitionClause groupClause = null;
            if (groupBy != null && groupBy.Size() > 0) {
                groupClause = new OrderOrPartitionClause(groupBy, separate ? null : orderBy, target);
                foreach (SqlExpression expression in groupBy) {
                    groupClause.SetJoin(null, BindExpression(expression, null, groupClause, null, false, tables));
                }
                foreach (IRowSource2 column in ExpandColumnRefs(groupClause, selectColumns, null, false, tables)) {
                    BindColumnToTable(column, tables);
                }
                groupColumns = ExpandColumnRefs(groupClause, null, null, false, tables);
            }
            if (target == null && !separate && orderColumns != null && groupColumns != null) {
                ItemList2<IJoinNode> orderNodes = orderClause.GetChildren();
                ItemList2<IJoinNode> groupNodes = groupClause.GetChildren();
                for (int i = orderNodes.Count - 1; i >= 0; i--) {
                    IJoinNode orderNode = orderNodes[i];
                    bool matched = false;
                    foreach (IJoinNode groupNode in groupNodes) {
                        if (orderNode.Matches(groupNode, GetValue())) {
                            groupClause.MoveToFront(groupNode);
                            foreach (IRowSource2 column in ExpandColumnRefs(orderNode, null, null, false, tables)) {
                                columnIndex.RemoveColumn(column);
                            }
                            orderClause.RemoveSpec(orderNode);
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
            if (target != null) {
                if (groupClause != null) {
                    target.SetJoin(null, groupClause);
                }
                if (orderClause != null) {
                    target.SetJoin(null, orderClause);
                }
            }
            return separate;
        }

        private void BindConditionNode(SqlConditionNode condition, ItemList2<SqlTable> tables, SqlJoin join, bool isHaving, SqlCollection<SqlColumn> selectColumns) {
            if (condition == null) {
                return;
            }
            IRowNode node = BindExpression(condition, null, null, join, isHaving, tables);
            foreach (IRowSource2 column in ExpandColumnRefs(node, selectColumns, join, isHaving, tables)) {
                BindColumnToTable(column, tables);
            }
        }

        /// <summary>No star in a condition, a grouping key or an aggregate other than COUNT, no aggregate as a grouping key; ORDER
        /// BY checked against the grouping keys when the query groups or aggregates, HAVING always.</summary>
        private static void ValidateGrouping(FunctionMap<string, IRowBuffer> columnsByTable, IQueryContext context) {
            bool hasAggregate = false;
            HashSet<IJoinNode> groupKeys = new HashSet<IJoinNode>();
            HashSet<IJoinNode> orderNodes = new HashSet<IJoinNode>();
            HashSet<IJoinNode> havingNodes = new HashSet<IJoinNode>();
            foreach (IRowBuffer group in columnsByTable.Values) {
                foreach (IRowSource2 column in group.GetRows()) {
                    if (column.HasParent()) {
                        hasAggregate = true;
                    }
                    if (NameComparer.K(column.GetTableName(), "*")) {
                        if (column.IsRoot() || column.IsSelected()) {
                            ThrowStarNotAllowed(column);
                        }
                        // A star under an aggregate only in COUNT (the aggregate's name, ColumnConstants.F).
                        if (column.HasParent()) {
                            IRowNode root = RootOf(column);
                            if (root.HasParent() && !NameComparer.K(root.GetText(), ColumnConstants.F)) {
                                ThrowStarNotAllowed(column);
                            }
                        }
                    }
                    if (column.IsSelected()) {
                        if (column.HasParent()) {
                            throw new Exception("Cannot use an aggregate in GROUP BY clause");
                        }
                        if (!column.HasChildren()) {
                            AddRootNode(column, groupKeys);
                        }
                        continue;
                    }
                    if (column.IsExpanded()) {
                        if (!column.HasChildren()) {
                            AddRootNode(column, orderNodes);
                        }
                        continue;
                    }
                    if (column.HasParent() || column.IsLeaf() || !column.IsEmpty()) {
                        continue;
                    }
                    AddRootNode(column, havingNodes);
                }
            }
            if (hasAggregate || groupKeys.Count > 0) {
                CheckGrouped(orderNodes, groupKeys, "ORDER BY", context);
            }
            CheckGrouped(havingNodes, groupKeys, "HAVING", context);
        }

        private static void AddRootNode(IRowSource2 column, HashSet<IJoinNode> roots) {
            IJoinNode root = column;
            for (IRowNode node = root; node is IJoinNode && node.GetParent() != null; node = node.GetParent()) {
                root = (IJoinNode)node;
            }
            roots.Add(root);
        }

        private static void CheckGrouped(HashSet<IJoinNode> nodes, HashSet<IJoinNode> groupKeys, string clause, IQueryContext context) {
            foreach (IJoinNode node in nodes) {
                if (!node.HasParent() && !node.HasChildren()) {
                    IRowNode ungrouped = l(node, groupKeys, context);
                    if (ungrouped != null) {
                        ThrowNotInGroupBy(ungrouped.GetName2(), (object)node == (object)ungrouped ? "" : node.GetName2(), clause);
                    }
                }
            }
        }

        /// <summary>The plan's steps in order: the joins first (every table seen), the select list, WHERE, GROUP BY/ORDER BY, HAVING,
        /// then the limit and offset, the CROSS APPLY sub-queries and the nested joins' conditions.</summary>
        protected override ItemList2<SqlTable> CollectTables(JoinContext2 context, SqlStatement statement) {
            ItemList2<SqlTable> tables = base.CollectTables(context, statement);
            if (tables.Count > 0) {
                BuildJoinChain(tables);
            }
            BindColumnList(statement.GetColumns(), tables);
            BindConditionNode(statement.GetCriteria(), tables, null, false, null);
            separateOrdering = BindGroupByOrderBy(GetGroupByClause(statement), GetOrderByClause(statement), tables, GetSelectColumns(statement), null);
            BindHavingClause(statement, tables);
            ApplyLimitOffset(statement, context);
            for (int i = 1; i < tables.Count; i++) {
                SqlTable table = tables[i];
                if (TableChecker.u(table)) {
                    ItemList2<ColumnWrapper> correlated = BindCorrelatedColumns(table.GetQuery(), tables);
                    foreach (ColumnWrapper wrapper in correlated) {
                        // Detached from the sub-query and bound to the outer tables.
                        wrapper.AddChild(null);
                        BindColumnToTable(wrapper.GetColumn(), tables);
                    }
                    context.RegisterSubqueryContext(table.GetQuery(), new ConditionVisitor(correlated));
                }
            }
            context.SetExtraNodes(CollectNestedJoinConditions(tables, null));
            return tables;
        }

        protected override void ClearChildren(ItemList2<IChainNode<IQueryContext>> children) {
            base.ClearChildren(children);
            columnIndex.Clear();
        }

        protected override void ApplyAtDepth(int depth, JoinContext2 context) {
            MergeIntoParent(Vw() == null ? null : ((ColumnResolver)Vw()).columnIndex, columnIndex, depth);
            ValidateGrouping(columnIndex.GroupByFullName(), GetValue());
            context.SetSourceEntries(columnIndex.GroupByFullName(), separateOrdering);
        }

        protected override SqlTable GetTableOf(SqlStatement statement) {
            return ResolveSourceTable(statement, base.GetTableOf(statement));
        }

        protected virtual void BindColumnList(SqlCollection<SqlColumn> columns, ItemList2<SqlTable> tables) {
            foreach (SqlColumn column in columns) {
                IJoinNode node = BindExpression(column, column.GetAlias(), null, null, false, tables);
                foreach (IRowSource2 reference in ExpandColumnRefs(node, null, null, false, tables)) {
                    BindColumnToTable(reference, tables);
                }
            }
        }

        protected virtual SqlCollection<SqlExpression> GetGroupByClause(SqlStatement statement) {
            return ((SqlSelectStatement)statement).GetGroupBy();
        }

        protected virtual SqlCollection<SqlOrderSpec> GetOrderByClause(SqlStatement statement) {
            return ((SqlSelectStatement)statement).GetOrderBy();
        }

        protected virtual SqlCollection<SqlColumn> GetSelectColumns(SqlStatement statement) {
            return statement.GetColumns();
        }

        protected virtual void BindHavingClause(SqlStatement statement, ItemList2<SqlTable> tables) {
            BindConditionNode(((SqlSelectStatement)statement).GetHavingClause(), tables, null, true, statement.GetColumns());
        }

        protected virtual void ApplyLimitOffset(SqlStatement statement, JoinContext2 context) {
            SqlSelectStatement select = (SqlSelectStatement)statement;
            context.SetDepth(select.GetLimit());
            context.SetMaxDepth(select.GetOffset());
        }

        /// <summary>The join chain from the one FROM table, each table added before its ON condition is bound.</summary>
        protected virtual void BuildJoinChain(ItemList2<SqlTable> tables) {
            SqlTable table = tables[0];
            for (SqlJoin join = table.GetJoin(); join != null; join = table.GetJoin()) {
                table = join.GetTable();
                tables.Add(table);
                BindConditionNode(join.GetCondition(), tables, join, false, null);
            }
        }

        private ItemList2<JoinedTableCondition> CollectNestedJoinConditions(ItemList2<SqlTable> tables, ItemList2<JoinedTableCondition> conditions) {
            foreach (SqlTable table in tables) {
                if (table.IsNestedJoinTable()) {
                    SqlTable nested = table.GetNestedJoin();
                    SqlJoin join = nested.GetJoin();
                    ItemList2<SqlTable> joined = new ItemList2<SqlTable>();
                    joined.Add(nested);
                    joined.Add(join.GetTable());
                    conditions = CollectNestedJoinConditions(joined, conditions);
                    IRowNode node = BindExpression(join.GetCondition(), null, null, join, false, joined);
                    if (node is JoinedTableCondition) {
                        if (conditions == null) {
                            conditions = new ItemList2<JoinedTableCondition>();
                        }
                        conditions.Add((JoinedTableCondition)node);
                    }
                }
            }
            return conditions;
        }

        /// <summary>FROM a, b, c (no explicit join): a JOIN (b JOIN c ON where) as new tables, the WHERE on the innermost join.</summary>
        protected virtual SqlTable ResolveSourceTable(SqlStatement statement, SqlTable table) {
            SqlSelectStatement select = (SqlSelectStatement)statement;
            SqlConditionNode criteria = select.GetCriteria();
            SqlCollection<SqlTable> tables = select.GetTables();
            if (table.GetJoin() == null && tables.Size() > 1) {
                SqlTable joined = tables.Get(tables.Size() - 1);
                for (int i = tables.Size() - 2; i >= 0; i--) {
                    SqlJoin join = new SqlJoin(JoinType.INNER, joined, criteria);
                    SqlTable current = tables.Get(i);
                    joined = new SqlTable(current.GetCatalog(), current.GetSchema(), current.GetName(), current.GetAlias(), join, null, current.GetQuery(), null, current.GetCrossApply(), current.GetPivot());
                    criteria = null;
                }
                table = joined;
            }
            return table;
        }

        /// <summary>The columns of a query by "table alias.column alias" (case ignored); a column of a condition, a grouping key or
        /// an ORDER BY placed after every selected one, the others 10,000 apart unless a position is given.</summary>
        internal sealed class ColumnIndex : FunctionMap<string, NodeCollection> {
            private FunctionMap<string, IRowBuffer> grouped;
            private int nextSlot = -1;

            public ColumnIndex() : base(StringComparer.OrdinalIgnoreCase) {
            }

            private int GetSlot(int requested, IRowNode node) {
                if (node != null && (node.IsRoot() || node.IsSelected() || node.IsExpanded())) {
                    return int.MaxValue;
                }
                if (requested >= 0) {
                    return requested;
                }
                nextSlot += 10000;
                return nextSlot;
            }

            public void AddColumn(int depth, int slot, IRowSource2 column) {
                string key = column.GetAlias2() + "." + column.GetName2();
                NodeCollection collection = Get(key);
                if (collection == null) {
                    collection = new NodeCollection();
                    Put(key, collection);
                }
                collection.AddNode(depth, GetSlot(slot, column), column);
                grouped = null;
            }

            public void RemoveColumn(IRowSource2 column) {
                NodeCollection collection = column.GetMode();
                collection.GetNodes().Remove(column);
                if (collection.GetNodes().Count == 0) {
                    Remove(column.GetAlias2() + "." + column.GetName2());
                }
                grouped = null;
            }

            /// <summary>The columns by their table's full name (case ignored), kept until a column is added or removed.</summary>
            public FunctionMap<string, IRowBuffer> GroupByFullName() {
                if (grouped != null) {
                    return grouped;
                }
                FunctionMap<string, IRowBuffer> result = new FunctionMap<string, IRowBuffer>(StringComparer.OrdinalIgnoreCase);
                foreach (NodeCollection collection in Values) {
                    foreach (IRowSource2 column in collection.GetNodes()) {
                        string fullName = column.GetTable().GetFullName();
                        IRowBuffer group = result.Get(fullName);
                        if (group == null) {
                            group = new ColumnGroup();
                            result.Put(fullName, group);
                        }
                        group.AddRow(column);
                    }
                }
                grouped = result;
                return result;
            }
        }

        /// <summary>The columns of one table, with the count the join context sets (-1 until then).</summary>
        internal sealed class ColumnGroup : ItemList2<IRowSource2>, IRowBuffer {
            private int count = -1;

            public int GetRowCount() {
                return count;
            }

            public void SetRowCount(int value) {
                count = value;
            }

            public void AddRow(IRowSource2 column) {
                Add(column);
            }

            public ItemList2<IRowSource2> GetRows() {
                return this;
            }
        }

        /// <summary>A star over a generated table ("mq1234567890...", whose columns the source names): the row's values from the
        /// first on, named by the result's metadata (QueryExpressionBase.SetColumn reads the marker).</summary>
        internal sealed class WildcardColumn : AliasedTableExpression, ReferenceMarker {
            private bool loading;

            public WildcardColumn(string name, SqlTable table) : base(new SqlValueExpression(new SqlValue(SqlValueType.UNKNOWN, name)), null, name, name) {
                SetIndex(0);
                SetCount(0);
                SetTable(table);
            }

            public override void Bind(IQueryContext context) {
            }

            public override IRowValue FindRow(IRowCollection row) {
                try {
                    loading = true;
                    return base.FindRow(row);
                } finally {
                    loading = false;
                }
            }

            /// <summary>No value while a row is read, so the row's value at its index is taken, not the placeholder.</summary>
            public override bool IsLeaf() {
                return !loading;
            }

            protected override QueryExpressionBase CloneNode() {
                return new WildcardColumn(GetTableName(), GetTable());
            }
        }
    }

    internal class UnionQueryCursor : ColumnResolver {
        private SqlColumn wildcardColumn;

        internal UnionQueryCursor(IQueryContext context, ExecutionScope scope, SqlStatement statement, IChainNode<IQueryContext> parent) : base(context, scope, statement, parent) {
        }

        protected override void BindColumnList(SqlCollection<SqlColumn> columns, ItemList2<SqlTable> tables) {
            SqlSelectUnionStatement union = (SqlSelectUnionStatement)GetStatement();
            SqlCollection<SqlColumn> left = union.GetLeft().GetColumns();
            SqlCollection<SqlColumn> right = union.GetRight().GetColumns();
            if (left != null && right != null && left.Size() != right.Size()) {
                throw new Exception("Queries combined using a UNION operator must have an equal number of expressions in their target lists");
            }
            SqlTable table = tables[0];
            wildcardColumn = new SqlWildcardColumn(table);
            foreach (IRowSource2 column in ExpandColumnRefs(new WildcardColumn(wildcardColumn.GetColumnName(), table), null, null, false, tables)) {
                BindColumnToTable(column, tables);
            }
        }

        protected override SqlTable GetTableOf(SqlStatement statement) {
            SqlTable table = base.GetTableOf(statement);
            return table ?? ((SqlSelectUnionStatement)statement).GetRight().GetTable();
        }

        protected override SqlCollection<SqlExpression> GetGroupByClause(SqlStatement statement) {
            return null;
        }

        protected override SqlCollection<SqlOrderSpec> GetOrderByClause(SqlStatement statement) {
            return ((SqlSelectUnionStatement)statement).GetOrderBy();
        }

        protected override void BindHavingClause(SqlStatement statement, ItemList2<SqlTable> tables) {
        }

        protected override SqlCollection<SqlColumn> GetSelectColumns(SqlStatement statement) {
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            columns.Add(wildcardColumn ?? (wildcardColumn = new SqlWildcardColumn()));
            return columns;
        }

        protected override SqlTable ResolveSourceTable(SqlStatement statement, SqlTable table) {
            return table;
        }

        protected override void BuildJoinChain(ItemList2<SqlTable> tables) {
        }

        protected override void ApplyLimitOffset(SqlStatement statement, JoinContext2 context) {
            SqlSelectUnionStatement union = (SqlSelectUnionStatement)statement;
            context.SetDepth(union.GetLimit());
            context.SetMaxDepth(union.GetOffset());
        }
    }
}
