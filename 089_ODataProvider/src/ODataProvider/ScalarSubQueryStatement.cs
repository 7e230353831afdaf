/*
 * A subquery that yields a single value. ReadValue takes the first column of the first row,
 * returns the null constant when there are no rows, and throws when a second row follows. The
 * first column's info is kept after the first read. A non-root node that still lacks this info
 * runs the subquery through GetValue(false) with depth set to 2, then resets depth in a finally
 * block. ExecuteSubQuery always runs with the stored depth, not the requested one.
 */
using System;
using EvdeFen.Sql;
namespace ODataProvider {
    internal sealed class ScalarSubQueryStatement : SubQueryStatement {
        private bool root;
        private EvdeFen.Sql.ColumnInfo columnInfo;
        private int depth;
        public ScalarSubQueryStatement(bool rootFlag, ItemList2<ColumnWrapper> wrappers, EvdeFen.Sql.SqlSubQueryExpression expression, string name, IRowNode parent, bool flag, ExecutionScope executionScope, IQueryContext context) : base(wrappers, expression, name, parent, flag, executionScope, context) {
            root = rootFlag;
            depth = context.GetDepth();
        }

        protected override QueryExpressionBase CreateNode(EvdeFen.Sql.SqlSubQueryExpression expression, string name, IRowNode parent, bool flag, ExecutionScope executionScope, IQueryContext context) {
            return new ScalarSubQueryStatement(root, GetAliasOrName(), expression, name, parent, flag, executionScope, context);
        }

        protected override IRowValue ReadValue(EvdeFen.Sql.IResultSet resultSet) {
            EvdeFen.Sql.ColumnInfo column = resultSet.GetMetadata()[0];
            ValueHolder value = resultSet.Next() ? new ValueHolder(resultSet.GetValue(0), column.GetDataType(), ((SubQueryExpressionBase) this).GetAliasOrName().HasAggregates()) : ConstantValue.NullValue;
            // A second row makes the statement fail, with the subquery's condition written as SQL
            // in the message.
            if (resultSet.Next()) {
                throw new System.Exception("Sub-query result cannot be a set of rows: " + EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildExpr(GetCondition()));
            }
            if (columnInfo == null) {
                columnInfo = WrapInfo(-1, column);
            }
            return value;
        }

        public override bool IsRoot() {
            return root;
        }

        protected override ColumnInfo MakeColumnInfo(int index, int level) {
            if (IsRoot()) {
                return base.MakeColumnInfo(index, level);
            }
            // Only ReadValue fills columnInfo. The finally block resets depth even when the run
            // throws.
            if (columnInfo == null) {
                try {
                    depth = 2;
                    GetValue(false);
                } finally {
                    depth = ((SubQueryExpressionBase) this).GetAliasOrName().GetDepth();
                }
            }
            return WrapInfo(index, columnInfo);
        }

        protected override EvdeFen.Sql.IResultSet ExecuteSubQuery(bool flag, int requestedDepth) {
            return base.ExecuteSubQuery(flag, depth);
        }
    }
}
