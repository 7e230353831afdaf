/*
 * Walks the tables of a statement with the SqlModifier visitor and reports each visited SqlTable
 * to an ITableBinder before the base visit continues into it. Walk sets the clause type to TABLE
 * first. A SELECT visits its table collection, and other statements visit their single table when
 * one exists.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    internal sealed class TableWalker : SqlModifier
    {
        private ITableBinder binder;

        public TableWalker(ITableBinder tableBinder)
        {
            binder = tableBinder;
        }

        public void Walk(SqlStatement statement)
        {
            _clause = CLAUSE_TYPE.TABLE;
            if (statement is SqlSelectStatement)
            {
                SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
                Visit(sqlSelectStatement.GetTables());
            }
            else if (statement.GetTable() != null)
            {
                Visit(statement.GetTable());
            }
        }

        protected override SqlTable Visit(SqlTable table)
        {
            // The binder is called before the base visit, and its first argument is always null.
            binder.BindTable(null, table);
            return base.Visit(table);
        }
    }
}
