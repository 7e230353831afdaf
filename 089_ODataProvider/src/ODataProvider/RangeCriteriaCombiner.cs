/*
 * Reduces repeated range comparisons on one column within a WHERE tree that uses only AND or only
 * OR. After splitting unions and visiting subqueries, Rewrite runs two passes: first over > and >=
 * with GreaterRangeMatcher, then over < and <= with LessRangeMatcher. Each pass collects the
 * surviving comparisons as CriteriaEntry items in their original order and rebuilds the tree with
 * SqlUtilities.JoinConditions. Each new column-versus-literal comparison is tested by the matcher
 * against the newest earlier comparison on the same column in the same pass. When the matcher
 * returns false, the new comparison is left out. Column types are read from metadata for the table
 * of the statement given to the constructor.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// AND や　OR を用いて期間を絞り込む場合のパフォーマンス向上のため、
    /// 期間を表すWHERE条件を、BigThan　と SmallThanのみに変形するModifier。
    /// 
    /// </summary>
    internal sealed class RangeCriteriaCombiner : SqlRewriterBase {

        /// <summary>
        /// Source of the table whose column metadata supplies data types, whichever statement
        /// Rewrite is currently handling.
        /// </summary>
        private readonly SqlStatement statement;
        /// <summary>
        /// クエリオブジェクトを初期化する。
        /// </summary>
        public RangeCriteriaCombiner(SqlRewriterBase parent, IList<Exception> exceptions, SqlStatement stmt) : base(parent, exceptions) {
            statement = stmt;
        }
        public override void Rewrite(SqlStatement o, IDataMetadata meta) {
            if (o is SqlQueryStatement == false) {
                return;
            }
            if (o is SqlSelectUnionStatement) {
                Rewrite(((SqlSelectUnionStatement)o).GetLeft(), meta);
                Rewrite(((SqlSelectUnionStatement)o).GetRight(), meta);
                return;
            }
            SqlSelectStatement stmt = (SqlSelectStatement)o;
            SubQueryTraverser qc = new SubQueryTraverser(this, jiw, meta);
            stmt.Accept(qc);
            SqlConditionNode node = stmt.GetCriteria();
            // A missing condition or a single comparison has nothing to combine with.
            if ((node == null) || (node is SqlCriteria)) {
                return;
            }
            SqlLogicalOperator op = SqlLogicalOperator.Unknown;
            // AND is tested first; a tree mixing AND and OR stays Unknown and is not rewritten.
            if (HasOnlyOperator(node, SqlLogicalOperator.And)) {
                op = SqlLogicalOperator.And;
            } else if (HasOnlyOperator(node, SqlLogicalOperator.Or)) {
                op = SqlLogicalOperator.Or;
            }
            if (op != SqlLogicalOperator.Unknown) {
                ItemList2<CriteriaEntry> cs = new ItemList2<CriteriaEntry>();
                ItemList2<ComparisonType> filter = new ItemList2<ComparisonType>();
                filter.Add(ComparisonType.BIGGER);
                filter.Add(ComparisonType.BIGGER_EQUAL);
                bool combined = false;
                // For x > 3 AND x > 5 AND y < 2, the first pass compares x > 5 with x > 3, and the
                // second pass starts from the condition rebuilt by the first.
                if (CombineCriteria(node, filter, new GreaterRangeMatcher(), cs, op, meta)) {
                    node = BuildCondition(cs, op);
                    combined = true;
                }
                // Both lists are emptied so that the second pass starts fresh on the possibly
                // rebuilt node.
                cs.Clear(); filter.Clear();
                filter.Add(ComparisonType.SMALLER);
                filter.Add(ComparisonType.SMALLER_EQUAL);
                if (CombineCriteria(node, filter, new LessRangeMatcher(), cs, op, meta)) {
                    node = BuildCondition(cs, op);
                    combined = true;
                }
                // Criteria are written back only when a pass paired at least one comparison, so an
                // untouched statement keeps its original tree.
                if (combined) {
                    stmt.SetCriteria(node);
                }
            }
        }
        /// <summary>
        /// Any node that is not a logical condition returns true, so leaf comparisons satisfy both
        /// the AND and the OR test, and recursion enters only children that are condition nodes.
        /// </summary>
        private bool HasOnlyOperator(SqlConditionNode o, SqlLogicalOperator op) {
            if (o is SqlCondition) {
                SqlCondition con = (SqlCondition)o;
                if (op != con.GetLogicOp()) {
                    return false;
                }
                SqlExpression left = con.GetLeft();
                if ((left is SqlConditionNode) && (HasOnlyOperator((SqlConditionNode)left, op) == false)) {
                    return false;
                }
                SqlExpression right = con.GetRight();
                if ((right is SqlConditionNode) && (HasOnlyOperator((SqlConditionNode)right, op) == false)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Walks the tree from left to right and appends each comparison to cs unless the matcher
        /// rejects it. Comparisons outside the pass, or not of the form column-operator-literal,
        /// are added as non-combinable so that BuildCondition still keeps them. Returns true when
        /// any comparison met an earlier partner, whether the matcher accepted it or not.
        /// </summary>
        private bool CombineCriteria(SqlExpression node, ItemList2<ComparisonType> f, RangeMatcher rule, ItemList2<CriteriaEntry> cs, SqlLogicalOperator op, IDataMetadata meta) {
            if (node is SqlCriteria) {
                SqlCriteria cr = (SqlCriteria)node;
                ComparisonType c = cr.GetOperator();
                string name = null;
                bool shoud = true;
                bool combined = false;
                CriteriaEntry result = null;
                // The comparison must use an operator from this pass's filter, have a plain column
                // on the left, and have an evaluable literal on the right; 5 < x, for example, is
                // not considered.
                if (IsTargetOperator(c, f) && (cr.GetLeft() is SqlGeneralColumn)) {
                    name = ((SqlGeneralColumn)cr.GetLeft()).GetFullName();
                    SqlExpression right = cr.GetRight();
                    if ((right is SqlValueExpression) && right.IsEvaluatable()) {
                        result = new CriteriaEntry(cr, name, true);
                        // Searches from the newest entry back and stops at the first combinable
                        // entry with the same pass operator for which StringUtil.TL holds on the
                        // two names. When the matcher returns true, cs.l receives that entry's
                        // index and the new comparison is still added.
                        for (int i = cs.Ux() - 1; i >= 0; i--) {
                            CriteriaEntry item = cs.VI(i);
                            if (item.IsCombinable() && StringUtil.TL(name, item.ColumnName()) && IsTargetOperator(item.Criteria().GetOperator(), f)) {
                                try {
                                    if (rule.Matches(cr, item.Criteria(), this.GetColumnType(name, meta), op)) {
                                        cs.l(i);
                                    } else {
                                        shoud = false;
                                    }
                                    combined = true;
                                    break;
                                } catch (Exception) {
                                }
                            }
                        }
                    }
                }
                // shoud is false only when the matcher rejected the new comparison, which is then
                // not added.
                if (shoud) {
                    cs.Add((result != null) ? result : new CriteriaEntry(cr, name, false));
                }
                return combined;
            } else if (node is SqlCondition) {
                SqlCondition con = (SqlCondition)node;
                // Left is visited before right, so cs follows the original order of the
                // comparisons.
                bool combined = CombineCriteria(con.GetLeft(), f, rule, cs, op, meta);
                bool combined2 = CombineCriteria(con.GetRight(), f, rule, cs, op, meta);
                return (combined || combined2);
            }
            return false;
        }
        /// <summary>
        /// Searches the metadata columns of the constructor statement's table until StringUtil.TL
        /// holds; if none match, the exception it throws is absorbed by the caller's catch.
        /// </summary>
        private int GetColumnType(string name, IDataMetadata meta) {
            SqlTable table = statement.GetTable();
            foreach (ColumnInfo info in meta.GetColumnMetadata(table.GetCatalog(), table.GetSchema(), table.GetName())) {
                if (StringUtil.TL(name, info.GetColumnName())) {
                    return info.GetDataType();
                }
            }
            throw new ConnectorException("CombineCriteria", "The column meta is not found!");
        }
        private bool IsTargetOperator(ComparisonType a, ItemList2<ComparisonType> f) {
            for (int i = 0; i < f.Ux(); i++) {
                if (a == f.VI(i)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Rejoins the kept comparisons in order with the single operator found by Rewrite.
        /// </summary>
        private SqlConditionNode BuildCondition(ItemList2<CriteriaEntry> cs, SqlLogicalOperator op) {
            IList<SqlConditionNode> conditions = new ItemList2<SqlConditionNode>();
            for (int i = 0; i < cs.Ux(); i++) {
                conditions.Add((SqlConditionNode)cs.VI(i).Criteria());
            }
            return SqlUtilities.JoinConditions(conditions, op);
        }
        /// <summary>
        /// Holds one comparison and its column name; the name is null and combinable is false
        /// unless the comparison passed the filter, column and literal checks.
        /// </summary>
        internal sealed class CriteriaEntry {
            private SqlCriteria criteria;
            private string columnName;
            private bool combinable;
            public CriteriaEntry(SqlCriteria criteria, string columnName, bool combinable) {
                this.criteria = criteria;
                this.columnName = columnName;
                this.combinable = combinable;
            }
            public SqlCriteria Criteria() {
                return criteria;
            }
            public string ColumnName() {
                return columnName;
            }
            public bool IsCombinable() {
                return combinable;
            }
        }
        /// <summary>
        /// Matches returns true to keep the current comparison next to the call to cs.l for the
        /// existing one, and false to leave the current comparison out.
        /// </summary>
        internal abstract class RangeMatcher {
            public abstract bool Matches(SqlCriteria current, SqlCriteria existing, int dataType, SqlLogicalOperator op);
            /// <summary>
            /// Both sides must be evaluable literals with values that are not NULL. The dataType
            /// code selects the getter, and the result follows CompareTo, so a positive value means
            /// first is greater. An unknown code throws.
            /// </summary>
            protected int CompareValues(SqlExpression first, SqlExpression second, int dataType) {
                if ((!(first is SqlValueExpression)) || (!(second is SqlValueExpression))) {
                    throw new ConnectorException("Compare", "Not a SqlValueExpresion!");
                }
                SqlValueExpression left = (SqlValueExpression)first;
                SqlValueExpression right = (SqlValueExpression)second;
                if (!(left.IsEvaluatable() && right.IsEvaluatable())) {
                    throw new ConnectorException("Compare", "The value can't be evaluated!");
                }
                SqlValue a0 = left.Evaluate();
                SqlValue b0 = right.Evaluate();
                a0.GetValueType();
                if (a0.GetValueType() == SqlValueType.NULL || b0.GetValueType() == SqlValueType.NULL) {
                    throw new ConnectorException("Compare", "NULL value can't be evaluated!");
                }
                // Codes 11 and 10 read as int, 8 as double, 15 as float, 7 through
                // GetValueAsNumber, and 6, 5 and 17 through GetValueAsDate, whose results are
                // compared with c0.Z.
                if (dataType == 11 || dataType == 10) {
                    System.IComparable c0 = (System.IComparable)a0.GetValueAsInt(0);
                    System.IComparable c1 = (System.IComparable)b0.GetValueAsInt(0);

                    return c0.CompareTo(c1);
                } else if (dataType == 8) {
                    System.IComparable c0 = (System.IComparable)a0.GetValueAsDouble(0.0d);
                    System.IComparable c1 = (System.IComparable)b0.GetValueAsDouble(0.0d);

                    return c0.CompareTo(c1);
                } else if (dataType == 15) {
                    System.IComparable c0 = (System.IComparable)a0.GetValueAsFloat(0.0f);
                    System.IComparable c1 = (System.IComparable)b0.GetValueAsFloat(0.0f);

                    return c0.CompareTo(c1);
                } else if (dataType == 7) {
                    System.IComparable c0 = (System.IComparable)a0.GetValueAsNumber(0);
                    System.IComparable c1 = (System.IComparable)b0.GetValueAsNumber(0);

                    return c0.CompareTo(c1);
                } else if (dataType == 6 || dataType == 5 || dataType == 17) {
                    DateTimeParts c0 = a0.GetValueAsDate(null);
                    DateTimeParts c1 = b0.GetValueAsDate(null);

                    return c0.Z(c1);
                }
                throw new ConnectorException("Compare", "Not Supported!");
            }
        }
        /// <summary>
        /// Under AND, x &gt; 3 followed by x &gt; 5 returns true, while x &gt; 5 followed by x &gt;
        /// 3 returns false. At equal values, x &gt; 5 after x &gt;= 5 returns true. Under OR the
        /// logic is mirrored: x &gt; 3 after x &gt; 5 returns true, and x &gt;= 5 after x &gt; 5
        /// returns true. The same operator with the same value returns false.
        /// </summary>
        internal sealed class GreaterRangeMatcher : RangeMatcher {
            public override bool Matches(SqlCriteria current, SqlCriteria existing, int dataType, SqlLogicalOperator op) {
                int i = CompareValues(current.GetRight(), existing.GetRight(), dataType);
                if (op == SqlLogicalOperator.And) {
                    if (i > 0) {
                        return true;
                    } else if (i == 0) {
                        ComparisonType t1 = current.GetOperator();
                        ComparisonType t2 = existing.GetOperator();
                        if (t1 == ComparisonType.BIGGER && t2 == ComparisonType.BIGGER_EQUAL) {
                            return true;
                        }
                        return false;
                    }
                    return false;
                } else if (op == SqlLogicalOperator.Or) {
                    if (i > 0) {
                        return false;
                    } else if (i == 0) {
                        ComparisonType t1 = current.GetOperator();
                        ComparisonType t2 = existing.GetOperator();
                        if (t1 == ComparisonType.BIGGER && t2 == ComparisonType.BIGGER_EQUAL) {
                            return false;
                        } else if (t1 == ComparisonType.BIGGER_EQUAL && t2 == ComparisonType.BIGGER) {
                            return true;
                        }
                        return false;
                    }
                    return true;
                }
                throw new ConnectorException("Compare", "Not Supported!");
            }
        }
        /// <summary>
        /// Under AND, x &lt; 3 after x &lt; 5 returns true, and x &lt; 5 after x &lt; 3 returns
        /// false; at equal values, x &lt; 5 after x &lt;= 5 returns true. Under OR, x &lt; 5 after
        /// x &lt; 3 returns true, and x &lt;= 5 after x &lt; 5 returns true. The same operator with
        /// the same value returns false.
        /// </summary>
        internal sealed class LessRangeMatcher : RangeMatcher {
            public override bool Matches(SqlCriteria current, SqlCriteria existing, int dataType, SqlLogicalOperator op) {
                int i = CompareValues(current.GetRight(), existing.GetRight(), dataType);
                if (op == SqlLogicalOperator.And) {
                    if (i > 0) {
                        return false;
                    } else if (i == 0) {
                        ComparisonType t1 = current.GetOperator();
                        ComparisonType t2 = existing.GetOperator();
                        if (t1 == ComparisonType.SMALLER && t2 == ComparisonType.SMALLER_EQUAL) {
                            return true;
                        }
                        return false;
                    }
                    return true;
                } else if (op == SqlLogicalOperator.Or) {
                    if (i > 0) {
                        return true;
                    } else if (i == 0) {
                        ComparisonType t1 = current.GetOperator();
                        ComparisonType t2 = existing.GetOperator();
                        if (t1 == ComparisonType.SMALLER && t2 == ComparisonType.SMALLER_EQUAL) {
                            return false;
                        } else if (t1 == ComparisonType.SMALLER_EQUAL && t2 == ComparisonType.SMALLER) {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                throw new ConnectorException("Compare", "Not Supported!");
            }
        }
    }
}
