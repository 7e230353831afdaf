namespace EvdeFen.Sql
{
    /// <summary>
    /// Elements call the Visit overload for their own type through ISqlElement.Accept. A new
    /// element type needs a new overload here, which every visitor must then implement.
    /// </summary>
    public interface ISqlQueryVisitor
    {
        // Visits a SQLQuery table object.
        void Visit(SqlTable table);

        // Visits a SQL statement that can appear as a SQLQuery.  A statement consists of a SQL operator, plus children expressions.
        void Visit(SqlStatement stmt);

        // Visits a column in an Expression.
        void Visit(SqlColumn column);

        // Visits an criteria statement.
        void Visit(SqlConditionNode criteria);
        void Visit(SqlCommonTableExpression commonTableExpr);
    }
}
