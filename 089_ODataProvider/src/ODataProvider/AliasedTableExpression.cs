/*
 * Represents an aliased expression as a column reference that can also serve as a table node. The
 * expression goes to the base as both value and condition, together with ConstantMarker and the
 * shared DefaultTable. A SqlTable set later through SetTable2 takes over the alias that
 * GetAliasOrName reports, and copies made by CloneNode keep that table.
 */
using EvdeFen.Sql;
namespace ODataProvider {
    internal class AliasedTableExpression : ColumnReference, ITableNode, IRowSource2, IJoinNode, IRowNode, IValueSink, IRowValue {
        private SqlTable table;
        /// <summary>
        /// The single alias is used as both the name and the alias.
        /// </summary>
        internal AliasedTableExpression(SqlValueExpression expression, IRowNode parent, string alias) : this((SqlExpression) expression, parent, alias, alias) {}

        protected AliasedTableExpression(SqlExpression expression, IRowNode parent, string name, string alias) : base(expression, expression, name, DefaultTable, alias, QueryExpressionBase.ConstantMarker, parent) {}

        protected AliasedTableExpression(AliasedTableExpression other) : base((IRowSource2) other) {
            table = other.table;
        }

        protected override QueryExpressionBase CloneNode() {
            return new AliasedTableExpression(this);
        }

        /// <summary>
        /// Uses the alias of a table given through SetTable2 when there is one, and falls back to
        /// GetAlias2 otherwise.
        /// </summary>
        protected string GetAliasOrName() {
            if (table != null) {
                return table.GetAlias();
            }
            return GetAlias2();
        }

        public void SetTable2(SqlTable value) {
            table = value;
        }

        // aliased "@Const@": ColumnResolver.CollectReferencedTables tells a constant's table by an alias starting with ConstantMarker; with a null alias it matched an unaliased table (SqlQueryRewriter's NameComparer.K(null, null))
        private static SqlTable DefaultTable = new SqlTable(QueryExpressionBase.ConstantMarker, QueryExpressionBase.ConstantMarker);
    }
}
