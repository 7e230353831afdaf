/*
 * Holds the expression-rewriting machinery used during normalization. NormalizationRegistry fills
 * two static rule lists; RuleListModifier walks a statement and offers each column or formula to
 * such a list, passing the current clause to context-aware rules. OperationFormulaModifier finds
 * arithmetic operation nodes in columns, conditions and nested or joined tables, turns them into
 * EXPR formula calls through OperationToFormulaRewriter, and moves a NEGATE out of an aggregate.
 * ExpressionRewriter is the shared recursive walker: it dispatches by node type and rebuilds a
 * parent only when a child comes back as a different object.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The static constructor fills both lists once, with the same five rule kinds in the same
    /// order. Because they are public static fields, every user shares the same list objects.
    /// </summary>
    sealed class NormalizationRegistry
    {
        public static ItemList<RewriteRule> PrimaryRules;
        public static ItemList<RewriteRule> SecondaryRules;
        static NormalizationRegistry()
        {
            PrimaryRules = new ItemList<RewriteRule>();
            SecondaryRules = new ItemList<RewriteRule>();

            PrimaryRules.Add(new NullIfRewriteRule());
            PrimaryRules.Add(new CoalesceRewriteRule());
            PrimaryRules.Add(new SystemVariableRewriteRule());
            PrimaryRules.Add(new IifRewriteRule());
            PrimaryRules.Add(new IfRewriteRule());

            SecondaryRules.Add(new NullIfRewriteRule());
            SecondaryRules.Add(new CoalesceRewriteRule());
            SecondaryRules.Add(new SystemVariableRewriteRule());
            SecondaryRules.Add(new IifRewriteRule());
            SecondaryRules.Add(new IfRewriteRule());
        }
        private NormalizationRegistry()
        {
        }
    }
    /// <summary>
    /// Applies an externally supplied rule list to the statement being walked; the list object is
    /// stored, not copied by this class.
    /// </summary>
    sealed class RuleListModifier : SqlModifier
    {
        private readonly IList<RewriteRule> rules;
        public RuleListModifier(IList<RewriteRule> rules)
        {
            this.rules = rules;
        }
        /// <summary>
        /// Only formula columns are tried here, and only against contextual rules. The first rule
        /// that accepts the column in the current clause returns its rewrite at once, and the base
        /// visit of the formula's children is skipped.
        /// </summary>
        protected override SqlExpression Visit(SqlExpression sql)
        {
            if (sql is SqlFormulaColumn)
            {
                foreach (RewriteRule rule in rules)
                {
                    if (rule is ContextualRewriteRule)
                    {
                        ContextualRewriteRule contextualRule = (ContextualRewriteRule)rule;
                        // A new context is created for each rule and carries the clause being
                        // visited, so rules do not share context objects.
                        ClauseContext context = new ClauseContext();
                        context.Clause = _clause;
                        if (contextualRule.CanRewriteWithContext((SqlColumn)sql, context))
                        {
                            return contextualRule.RewriteWithContext((SqlColumn)sql, context);
                        }
                    }
                }
            }
            return base.Visit(sql);
        }
        /// <summary>
        /// Rules run in list order. A contextual rule that accepts ends the loop and returns
        /// without the base visit. Plain rules instead chain, with each later rule seeing the
        /// column produced by the earlier one, and the final column still goes to the base visitor.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn outcol)
        {
            foreach (RewriteRule rule in rules)
            {
                if (rule is ContextualRewriteRule)
                {
                    ContextualRewriteRule contextualRule = (ContextualRewriteRule)rule;
                    ClauseContext context = new ClauseContext();
                    context.Clause = _clause;
                    if (contextualRule.CanRewriteWithContext(outcol, context))
                    {
                        return (SqlColumn)contextualRule.RewriteWithContext(outcol, context);
                    }
                }
                else if (rule.CanRewrite(outcol))
                {
                    outcol = (SqlColumn)rule.Rewrite(outcol);
                }
            }
            return base.Visit(outcol);
        }
    }
    sealed class OperationFormulaModifier : SqlModifier
    {
        /// <summary>
        /// Recursively tests for an operation anywhere below. Formula parameters are scanned until
        /// the first hit and null parameters are skipped. Conditions are handed to
        /// ConditionContainsOperation, and any other node type counts as having no operation.
        /// </summary>
        private static bool ContainsOperation(SqlExpression sql)
        {
            bool found = false;
            if (sql is SqlOperationColumn)
            {
                found = true;
            }
            else if (sql is SqlOperationExpression)
            {
                found = true;
            }
            else if (sql is SqlFormulaColumn)
            {
                foreach (SqlExpression parm in ((SqlFormulaColumn)sql).GetParameters())
                {
                    if (parm != null)
                    {
                        found = ContainsOperation(parm);
                        if (found)
                        {
                            break;
                        }
                    }
                }
            }
            else if (sql is SqlConditionNode)
            {
                found = ConditionContainsOperation((SqlConditionNode)sql);
            }
            return found;
        }
        /// <summary>
        /// Criteria test both operands. A combined condition tests each side only if that side is a
        /// condition or a formula, checking left before right and stopping at the first find. A NOT
        /// node or any other condition kind yields false.
        /// </summary>
        private static bool ConditionContainsOperation(SqlConditionNode condition)
        {
            bool found = false;
            if (condition is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)condition;
                SqlExpression left = criteria.GetLeft();
                SqlExpression right = criteria.GetRight();
                if (ContainsOperation(left) || ContainsOperation(right))
                {
                    found = true;
                }
            }
            else if (condition is SqlCondition)
            {
                SqlCondition combined = (SqlCondition)condition;
                if (combined.GetLeft() is SqlConditionNode)
                {
                    found = ConditionContainsOperation((SqlConditionNode)combined.GetLeft());
                }
                if ((!found) && combined.GetLeft() is SqlFormulaColumn)
                {
                    found = ContainsOperation(combined.GetLeft());
                }
                if ((!found) && combined.GetRight() is SqlConditionNode)
                {
                    found = ConditionContainsOperation((SqlConditionNode)combined.GetRight());
                }
                if ((!found) && combined.GetRight() is SqlFormulaColumn)
                {
                    found = ContainsOperation(combined.GetRight());
                }
            }

            return found;
        }
        /// <summary>
        /// A subquery table is handled by a new instance working on a parser over the subquery, and
        /// its return value marks the table as changed. Nested and joined tables are visited
        /// recursively. The table is rebuilt with its original catalog, schema, name, alias,
        /// table-valued function, cross apply and pivot only when something changed, so unchanged
        /// tables keep their object identity.
        /// </summary>
        protected override SqlTable Visit(SqlTable table)
        {
            SqlQueryStatement query = table.GetQuery();
            SqlTable nested = table.GetNestedJoin();
            SqlJoin join = table.GetJoin();
            bool modified = false;
            if (query != null)
            {
                modified = new OperationFormulaModifier().Modify(new SqlParser(query));
            }
            if (nested != null)
            {
                SqlTable result = this.Visit(nested);
                if (result != nested)
                {
                    nested = result;
                    modified = true;
                }
            }
            if (join != null)
            {
                SqlTable joinedTable = this.Visit(join.GetTable());
                SqlConditionNode joinCondition = this.Visit(join.GetCondition());
                if ((joinedTable != join.GetTable()) || (joinCondition != join.GetCondition()))
                {
                    // The join is rebuilt only when its table or condition came back as a
                    // different object, and it keeps its join type and flags.
                    join = new SqlJoin(join.GetJoinType(), joinedTable, joinCondition, join.IsEach(), join.HasOuter());
                    modified = true;
                }
            }
            if (modified)
            {
                table = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(),
                    table.GetAlias(), join, nested, query,
                    table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
            }
            return table;
        }
        /// <summary>
        /// Three cases are tried in order. An operation column is converted whole. A column whose
        /// value expression holds an operation is rebuilt as a general column with the original
        /// name around the converted expression. Otherwise, an aggregate whose single parameter is
        /// a NEGATE formula has the negation moved outward.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn col)
        {
            if (ContainsOperation(col))
            {
                OperationToFormulaRewriter rewriter = new OperationToFormulaRewriter();
                rewriter.TryRewrite(col);
                return (SqlColumn)rewriter.GetResult();
            }
            else if (col.GetValueExpr() != null && ContainsOperation(col.GetValueExpr()))
            {
                OperationToFormulaRewriter rewriter = new OperationToFormulaRewriter();
                rewriter.TryRewrite(col.GetValueExpr());
                return new SqlGeneralColumn(col.GetColumnName(), rewriter.GetResult());
            }
            else if (QueryAnalyzer.IsAggregateExpression(col))
            {
                // MIN(NEGATE(x)) becomes NEGATE(MAX(x)) and MAX(NEGATE(x)) becomes NEGATE(MIN(x)),
                // because the minimum of negated values is the negation of the maximum. Any other
                // aggregate, such as SUM(NEGATE(x)), becomes NEGATE(SUM(x)).
                SqlFormulaColumn parent = (SqlFormulaColumn)col;
                if (1 == parent.GetParameters().Size() && parent.GetParameters().Get(0) is
                    SqlFormulaColumn)
                {
                    SqlFormulaColumn negate = (SqlFormulaColumn)parent.GetParameters().Get(0);
                    if (StringUtil2.ch("NEGATE", negate.GetColumnName()))
                    {
                        SqlExpression child = negate.GetParameters().Get(0);
                        if (StringUtil2.ch("MIN", parent.GetColumnName()))
                        {
                            parent = new SqlFormulaColumn("MAX", parent.GetAlias(), parent.GetParameters());
                            // The new MIN or MAX formula is built on the same parameter
                            // collection, so Set replaces the NEGATE in that collection with its
                            // argument x.
                            parent.GetParameters().Set(0, child);
                        }
                        else if (StringUtil2.ch("MAX", parent.GetColumnName()))
                        {
                            parent = new SqlFormulaColumn("MIN", parent.GetAlias(), parent.GetParameters());
                            parent.GetParameters().Set(0, child);
                        }
                        else
                        {
                            parent.GetParameters().Set(0, child);
                        }
                        // The NEGATE's own parameter list is reused: its first slot now holds the
                        // aggregate. The new NEGATE formula takes the aggregate's alias, so the
                        // output column name is kept.
                        negate.GetParameters().Set(0, parent);
                        negate = new SqlFormulaColumn("NEGATE", parent.GetAlias(), negate.GetParameters());
                        return negate;

                    }
                    else
                    {
                        // Only this branch reaches the base visitor. An aggregate with a different
                        // parameter shape, and any non-aggregate column without operations, is
                        // returned unchanged with its children unvisited.
                        return base.Visit(col);
                    }
                }
            }

            return col;

        }
        /// <summary>
        /// A bare operation expression met outside a column is converted to an EXPR formula; other
        /// expressions go to the base visitor.
        /// </summary>
        protected override SqlExpression Visit(SqlExpression sql)
        {
            if (sql is SqlOperationExpression)
            {
                OperationToFormulaRewriter rewriter = new OperationToFormulaRewriter();
                rewriter.TryRewrite(sql);
                return rewriter.GetResult();
            }
            return base.Visit(sql);
        }
    }
    abstract partial class ExpressionRewriter
    {
        /// <summary>
        /// Current holds the expression last passed to TryRewrite. State records the role of the
        /// node being rewritten and is shared across the recursive calls of one instance.
        /// </summary>
        protected internal SqlExpression Current;
        protected internal RewriteState State;
        private SqlExpression result;
        protected internal ExpressionRewriter()
        {
            // State starts at None, and the first top-level column or condition sets it to Column
            // or Condition. Nothing here resets it between TryRewrite calls, and the callers in
            // this file create a new rewriter for each expression.
            State = RewriteState.None;
        }
        /// <summary>
        /// A change is detected by reference. A rewrite that returns the same object reports false,
        /// and one that builds a new node reports true even if the content is equal.
        /// </summary>
        protected internal bool TryRewrite(SqlExpression expression)
        {
            this.Current = expression;
            result = Rewrite(this.Current);
            return result != this.Current;
        }
        protected internal SqlExpression GetResult()
        {
            return result;
        }
        /// <summary>
        /// Expressions that are neither columns nor conditions, such as plain values or null, are
        /// returned unchanged.
        /// </summary>
        protected internal virtual SqlExpression Rewrite(SqlExpression sql)
        {
            SqlExpression e = sql;

            if (sql is SqlColumn)
            {
                if (State == RewriteState.None)
                {
                    State = RewriteState.Column;
                }
                e = Rewrite((SqlColumn)sql);
            }
            else if (sql is SqlConditionNode)
            {
                if (State == RewriteState.None)
                {
                    State = RewriteState.Condition;
                }
                e = Rewrite((SqlConditionNode)sql);
            }
            return e;
        }
        /// <summary>
        /// Column kinds not listed below are returned unchanged.
        /// </summary>
        protected internal virtual SqlColumn Rewrite(SqlColumn column)
        {
            SqlColumn e = column;
            if (column is SqlGeneralColumn)
            {
                e = Rewrite((SqlGeneralColumn)column);
            }
            else if (column is SqlFormulaColumn)
            {
                e = Rewrite((SqlFormulaColumn)column);
            }
            else if (column is SqlOperationColumn)
            {
                e = Rewrite((SqlOperationColumn)column);
            }
            else if (column is SqlConstantColumn)
            {
                e = Rewrite((SqlConstantColumn)column);
            }
            else if (column is SqlSubQueryColumn)
            {
                e = Rewrite((SqlSubQueryColumn)column);
            }
            return e;
        }
        protected internal virtual SqlColumn Rewrite(SqlGeneralColumn column)
        {
            return column;
        }
        /// <summary>
        /// Parameters are rewritten with State set to Parameter and restored afterwards, so nested
        /// rewrites can tell they are inside a formula. A new formula is built only if at least one
        /// parameter came back as a different object.
        /// </summary>
        protected internal virtual SqlColumn Rewrite(SqlFormulaColumn column)
        {
            SqlCollection<SqlExpression> c = new SqlCollection<SqlExpression>();
            RewriteState previousState = State;
            bool changed = false;
            State = RewriteState.Parameter;
            foreach (SqlExpression parm in column.GetParameters())
            {
                SqlExpression rewritten = Rewrite(parm);
                if (rewritten != parm)
                {
                    changed = true;
                }
                c.Add(rewritten);
            }
            State = previousState;
            if (!changed)
            {
                return column;
            }
            // The rebuilt formula keeps the original over clause.
            return new SqlFormulaColumn(column.GetColumnName(), column.GetAlias(), c, column.HasAlias(), column.GetOverClause());
        }
        /// <summary>
        /// Both operands are rewritten. A new operation column with the same alias is built only if
        /// either operand changed; otherwise the original column object is returned.
        /// </summary>
        protected internal virtual SqlColumn Rewrite(SqlOperationColumn column)
        {
            SqlOperationExpression oper = (SqlOperationExpression)column.GetExpr();
            SqlOperationExpression pOper = oper;
            SqlExpression l = oper.GetLeft();
            SqlExpression r = oper.GetRight();
            SqlExpression newLeft = Rewrite(l);
            SqlExpression newRight = Rewrite(r);
            if (newLeft != l || newRight != r)
            {
                pOper = new SqlOperationExpression(oper.GetOperator(),
                    newLeft, newRight);
            }
            if (pOper != oper)
            {
                return new SqlOperationColumn(column.GetAlias(), pOper);
            }
            return column;
        }
        protected internal virtual SqlColumn Rewrite(SqlSubQueryColumn column)
        {
            return column;
        }
        protected internal virtual SqlColumn Rewrite(SqlConstantColumn column)
        {
            return column;
        }
        /// <summary>
        /// A condition is rebuilt only when a child changed. Combined conditions keep their logic
        /// operator, criteria keep their operator, custom operator and escape, and NOT wraps the
        /// rewritten inner condition. Other condition kinds are returned as they are.
        /// </summary>
        protected internal virtual SqlConditionNode Rewrite(SqlConditionNode condition)
        {
            if (condition is SqlCondition)
            {
                SqlCondition procon = (SqlCondition)condition;
                SqlExpression left = procon.GetLeft();
                SqlExpression newLeft = Rewrite(left);
                SqlExpression right = procon.GetRight();
                SqlExpression newRight = Rewrite(right);
                if (newLeft != left || newRight != right)
                {
                    condition = new SqlCondition(newLeft, procon.GetLogicOp(), newRight);
                    return condition;
                }
            }
            else if (condition is SqlCriteria)
            {
                SqlCriteria procri = (SqlCriteria)condition;
                SqlExpression left = procri.GetLeft();
                SqlExpression newLeft = Rewrite(left);
                SqlExpression right = procri.GetRight();
                SqlExpression newRight = Rewrite(right);
                if (newLeft != left || newRight != right)
                {
                    condition = new SqlCriteria(newLeft, procri.GetOperator(),
                        procri.GetCustomOp(), newRight, procri.GetEscape());
                    return condition;
                }
            }
            else if (condition is SqlConditionNot)
            {
                SqlConditionNot procni = (SqlConditionNot)condition;
                SqlExpression cont = Rewrite(procni.GetCondition());
                if (cont != procni.GetCondition())
                {
                    return new SqlConditionNot(cont);
                }
            }
            return condition;
        }
    }
    /// <summary>
    /// Turns bare operands of combined conditions into explicit predicates. A side that is not a
    /// condition becomes an IS criteria against a TRUE value with custom operator text PREDICT
    /// TRUE, so flag AND (a = b) becomes (flag IS TRUE) AND (a = b). A NOT over a non-condition is
    /// wrapped the same way, condition children are processed recursively, and other nodes defer to
    /// the base.
    /// </summary>
    sealed class PredicateRewriter : ExpressionRewriter
    {
        protected internal override SqlConditionNode Rewrite(SqlConditionNode condition)
        {
            if (condition is SqlCondition)
            {
                SqlCondition procon = (SqlCondition)condition;
                SqlExpression left = procon.GetLeft();
                if (left is SqlConditionNode)
                {
                    left = Rewrite((SqlConditionNode)left);
                }
                else
                {
                    left = new SqlCriteria(left, ComparisonType.IS,
                    "PREDICT TRUE",
                    new SqlValueExpression(
                        SqlValue.GetTrueValueInstance()));
                }
                SqlExpression right = procon.GetRight();
                if (right is SqlConditionNode)
                {
                    right = Rewrite((SqlConditionNode)right);
                }
                else
                {
                    right = new SqlCriteria(right, ComparisonType.IS,
                        "PREDICT TRUE",
                        new SqlValueExpression(
                            SqlValue.GetTrueValueInstance()));
                }
                // Because a non-condition side is always wrapped, the combined condition is
                // rebuilt whenever either side was not already a condition.
                if (left != procon.GetLeft() || right != procon.GetRight())
                {
                    condition = new SqlCondition(left, procon.GetLogicOp(), right);
                    return condition;
                }
            }
            else if (condition is SqlConditionNot)
            {
                SqlConditionNot procni = (SqlConditionNot)condition;
                SqlExpression cont = procni.GetCondition();
                if (!(cont is SqlConditionNode))
                {
                    // This branch builds its TRUE value from a BOOLEAN SqlValue, while the
                    // combined-condition branch uses the shared true instance.
                    SqlValue trueValue = new SqlValue(SqlValueType.BOOLEAN, "TRUE");
                    return new SqlConditionNot(new SqlCriteria(cont, ComparisonType.IS,
                    "PREDICT TRUE",
                    new SqlValueExpression(trueValue)));
                }
                else
                {
                    SqlExpression rewrittenCont = Rewrite((SqlConditionNode)cont);
                    if (rewrittenCont != cont)
                    {
                        return new SqlConditionNot(rewrittenCont);
                    }
                }
            }
            else
            {
                return base.Rewrite(condition);
            }
            return condition;
        }
    }
    /// <summary>
    /// Rewrites each operation expression into an EXPR formula. Its first parameter is the operator
    /// as a string value and the next two are the rewritten operands. An addition whose right
    /// operand is b * c therefore becomes EXPR('+', a, EXPR('*', b, c)).
    /// </summary>
    sealed class OperationToFormulaRewriter : ExpressionRewriter
    {
        protected internal override SqlExpression Rewrite(SqlExpression sql)
        {
            if (sql is SqlOperationExpression)
            {
                SqlOperationExpression oper = (SqlOperationExpression)sql;
                SqlExpression l = oper.GetLeft();
                SqlExpression r = oper.GetRight();
                SqlCollection<SqlExpression> pl = new SqlCollection<SqlExpression>();
                pl.Add(new SqlValueExpression(SqlValueType.STRING, oper.GetOperatorAsString()));
                pl.Add(Rewrite(l));
                pl.Add(Rewrite(r));
                return new SqlFormulaColumn("EXPR", pl);
            }
            return base.Rewrite(sql);
        }
        /// <summary>
        /// The operation column is replaced by a formula built from the converted expression,
        /// keeping the column's alias when it has one.
        /// </summary>
        protected internal override SqlColumn Rewrite(SqlOperationColumn column)
        {
            SqlOperationExpression oper = (SqlOperationExpression)column.GetExpr();
            SqlFormulaColumn expr = (SqlFormulaColumn)Rewrite((SqlExpression)oper);
            if (column.HasAlias())
            {
                return new SqlFormulaColumn(expr.GetColumnName(), column.GetAlias(), expr.GetParameters(), expr.GetOverClause());
            }
            return new SqlFormulaColumn(expr.GetColumnName(), expr.GetParameters(), expr.GetOverClause());
        }
        /// <summary>
        /// An EXPR formula whose only parameter is still an operation expression is flattened. The
        /// operation is converted, and its three parameters become the formula's own, while the
        /// outer name, alias and over clause are kept. All other formulas take the base path, which
        /// rewrites their parameters.
        /// </summary>
        protected internal override SqlColumn Rewrite(SqlFormulaColumn column)
        {
            if (StringUtil2.ch("EXPR", column.GetColumnName()) && column.GetParameters().Size() == 1 && column.GetParameters().Get(0) is SqlOperationExpression)
            {
                SqlFormulaColumn operation = (SqlFormulaColumn)Rewrite(column.GetParameters().Get(0));
                return new SqlFormulaColumn(column.GetColumnName(), column.GetAlias(), operation.GetParameters(), column.GetOverClause());
            }
            return base.Rewrite(column);
        }
    }
}
