/*
 * Window column named TumblingWindow that allows at most three parameters and otherwise works as
 * WindowColumn.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    sealed class TumblingWindowColumn : WindowColumn
    {
        public TumblingWindowColumn(SqlFormulaColumn column, ICondition condition) : base(column, condition, 3, "TumblingWindow") {
        }

        protected override ColumnInfo ResolveColumnInfo(IQueryContext context) {
            return base.ResolveColumnInfo(context);
        }
    }
}
