/*
 * For a select whose joins are all INNER, moves parts of the join conditions into the WHERE
 * clause, rebuilds the join chain and passes the columns to a TableQualifier set to the base
 * table's alias. Rewrite checks the join types and calls FlattenJoins with one-element arrays that
 * serve as in-out slots for the table and the WHERE condition. FlattenJoins walks the chain and
 * calls ExtractConditions on each join condition for which ExpressionRewriter.H returns false. The
 * extracted parts are ANDed after the original WHERE, then columns, criteria and table are written
 * back.
 */
using System.Collections.Generic;

using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// 「テーブルの別名」が付いているクエリを「別名」を取り除いて実行し、取得した結果にさらに「別名」を付い直す翻訳処理。
    /// </summary>
    internal sealed class InnerJoinFlattener2 : SqlRewriterBase {
        /// <summary>
        /// One TableQualifier per instance, reused across calls; its table is replaced at the start
        /// of each column pass.
        /// </summary>
        private TableQualifier qualifier = new TableQualifier();

        public InnerJoinFlattener2(SqlRewriterBase parent, IList<System.Exception> exceptions) : base(parent, exceptions) {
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
            SqlCollection<SqlColumn> cols = stmt.GetColumns();
            SqlConditionNode node = stmt.GetCriteria();
            SqlTable st = stmt.GetTable();
            if (st == null) return;
            SqlCollection<SqlJoin> SqlJoins = stmt.GetJoins();
            // Any join in stmt.GetJoins() that is not INNER leaves the statement unchanged.
            bool isSupported = true;
            if (SqlJoins != null) {
                foreach (SqlJoin sj in SqlJoins) {
                    if (JoinType.INNER != sj.GetJoinType()) {
                        isSupported = false;
                        break;
                    }
                }
            }
            if (isSupported == false) {
                return;
            }
            // The statement is also left unchanged when CollectionUtils.g holds for the base
            // table's join.
            if (CollectionUtils.g(st.GetJoin())) {
                return;
            }
            // One-element arrays let FlattenJoins replace the table and the WHERE condition in
            // place.
            SqlTable[] newTable = new[] { st };
            SqlConditionNode[] newWhere = new[] { node };
            FlattenJoins(newTable, newWhere);
            // The reference table carries only the base table's alias as its name.
            SqlTable referenceTable = SqlTable.CreateBuilder(st.GetAlias()).Build();
            this.qualifier.SetTable(referenceTable);
            for (int i = 0; i < cols.Size(); i++) {
                SqlColumn c = cols.Get(i);
                SqlColumn nc = (SqlColumn)ExpressionRewriter.H(c, null, this.qualifier);
                if (c != nc) {
                    cols.Set(i, nc);
                }
            }
            // Columns, criteria and table are written back only after flattening, so the columns
            // are handled against the same alias either way.
            stmt.SetColumns(cols);
            stmt.SetCriteria(newWhere[0]);
            stmt.SetTable(newTable[0]);
        }

        /// <summary>
        /// Builds a copy of each table in the chain whose join condition has been reduced by
        /// ExtractConditions, then relinks the copies from last to first. The original WHERE is
        /// ANDed in front of everything pulled out of the joins.
        /// </summary>
        private static void FlattenJoins(SqlTable[] tables, SqlConditionNode[] where) {
            SqlTable p1 = tables[0];
            SqlTable p2 = tables[0];
            SqlConditionNode j1 = where[0];
            where[0] = null;
            SqlTable m = p1;
            ItemList<SqlTable> tels = new ItemList<SqlTable>();
            SqlJoin join = m.GetJoin();
            while (join != null) {
                SqlConditionNode mm = join.GetCondition();
                // A condition for which ExpressionRewriter.H returns true stays on its join;
                // otherwise the join is rebuilt with what remains, which may be null.
                if (ExpressionRewriter.H(mm) == false) {
                    SqlConditionNode[] a0 = new[] { mm };
                    ExtractConditions(a0, where);
                    join = new SqlJoin(join.GetJoinType(), join.GetTable(), a0[0], join.IsEach(), join.HasOuter());
                }
                // The copy keeps every property of the table except its join, which is replaced by
                // the rebuilt one.
                m = SqlTable.CreateBuilder(m.GetCatalog(), m.GetSchema(), m.GetName()).SetAlias(m.GetAlias()).SetJoin(join).SetNestedJoin(m.GetNestedJoin()).SetQuery(m.GetQuery()).SetTableValueFunction(m.GetTableValueFunction()).SetCrossApply(m.GetCrossApply()).SetPivot(m.GetPivot()).Build();
                tels.Add(m);
                // Move along the chain to the joined table; the loop ends at a table with no join.
                m = join.GetTable();
                join = m.GetJoin();
            }
            // Each copy still joins the original next table, so they are relinked. For T1 join T2
            // join T3, tels holds [T1', T2'], where T2' already joins T3. The single pass (i = 1)
            // rebuilds T1' so that it joins T2'. With one join, no relinking is needed and p2 is
            // T1'.
            if (tels.y() > 0) {
                p2 = tels.C(tels.y() - 1);
                for (int i = tels.y() - 1; i >= 1; i--) {
                    SqlTable p3 = p2;
                    SqlTable p2_ = tels.C(i - 1);
                    SqlJoin j = p2_.GetJoin();
                    p2 = SqlTable.CreateBuilder(p2_.GetCatalog(), p2_.GetSchema(), p2_.GetName()).SetAlias(p2_.GetAlias()).SetJoin(new SqlJoin(j.GetJoinType(), p3, j.GetCondition(), j.IsEach(), j.HasOuter())).SetNestedJoin(p2_.GetNestedJoin()).SetQuery(p2_.GetQuery()).SetTableValueFunction(p2_.GetTableValueFunction()).SetCrossApply(p2_.GetCrossApply()).SetPivot(p2_.GetPivot()).Build();
                }
            }
            tables[0] = p2;
            // Original WHERE a = 1 and extracted b = 2 give a = 1 AND b = 2. With no original
            // WHERE, the extracted part is used alone; with neither, the slot stays null.
            if (j1 != null) {
                if (where[0] != null) {
                    where[0] = new SqlCondition(j1, SqlLogicalOperator.And, where[0]);
                } else {
                    where[0] = j1;
                }
            }
        }

        /// <summary>
        /// Leaves that fail ExpressionRewriter.H are moved from the condition into where, joined
        /// with AND. A condition that is not an AND moves whole, so its meaning is kept. A side left
        /// empty collapses its SqlCondition into the other side, and node[0] becomes null when
        /// nothing is left.
        /// </summary>
        private static void ExtractConditions(SqlConditionNode[] node, SqlConditionNode[] where) {
            // j1 and k1 hold the incoming condition and WHERE, and j2 and k2 the results; a node
            // that falls into no branch keeps both unchanged.
            SqlConditionNode j1 = node[0];
            SqlConditionNode j2 = node[0];
            SqlConditionNode k1 = where[0];
            SqlConditionNode k2 = where[0];
            // This branch does not consult ExpressionRewriter.H: for example, an OR join condition
            // is appended to the WHERE in full, and the join keeps nothing.
            if (j1 is SqlCondition && ((SqlCondition)j1).GetLogicOp() != SqlLogicalOperator.And) {
                j2 = null;
                if (k2 != null) {
                    k2 = new SqlCondition(k1, SqlLogicalOperator.And, j1);
                } else {
                    k2 = j1;
                }
            } else if (j1 is SqlCondition) {
                // Each side of the AND is recursed into only when ExpressionRewriter.H returns
                // false for it. Both recursions write to the same where slot, so parts from the
                // left side come before parts from the right side.
                SqlCondition sc = (SqlCondition)node[0];
                SqlConditionNode left = (SqlConditionNode)sc.GetLeft();
                SqlConditionNode[] left_ = new[] { left };
                bool isUpdatedLeft = false;
                bool isUpdatedLRight = false;
                if (!ExpressionRewriter.H(left)) {
                    ExtractConditions(left_, where);
                    isUpdatedLeft = true;
                }
                SqlConditionNode right = (SqlConditionNode)sc.GetRight();
                SqlConditionNode[] right_ = new[] { right };
                if (!ExpressionRewriter.H(right)) {
                    ExtractConditions(right_, where);
                    isUpdatedLRight = true;
                }
                // When neither side was recursed into, j2 and k2 keep the incoming values.
                if (isUpdatedLeft || isUpdatedLRight) {
                    if ((left_[0] != null) && (right_[0] != null)) {
                        j2 = new SqlCondition(left_[0], sc.GetLogicOp(), right_[0]);
                        // where[0] is read again here because the recursive calls have already
                        // written their extractions into it.
                        k2 = where[0];
                    } else if (left_[0] != null) {
                        j2 = left_[0];
                        k2 = where[0];
                    } else if (right_[0] != null) {
                        j2 = right_[0];
                        k2 = where[0];
                    } else {
                        // Both sides emptied, so this condition disappears; FlattenJoins then
                        // builds the join with a null condition.
                        j2 = null;
                        k2 = where[0];
                    }
                }
            } else if (j1 is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)j1;
                // A single comparison is either moved in full or left in place; there is nothing
                // to split.
                if (!ExpressionRewriter.H(criteria)) {
                    j2 = null;
                    if (k2 != null) {
                        k2 = new SqlCondition(k1, SqlLogicalOperator.And, criteria);
                    } else {
                        k2 = criteria;
                    }
                }
            }
            // Both slots are always written, even when nothing changed.
            node[0] = j2;
            where[0] = k2;
        }
    }
}
