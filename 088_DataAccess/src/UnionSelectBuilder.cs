/*
 * Binds a union statement as a select over one wildcard column on the union's table.
 * BindColumnList checks that both sides list the same number of columns. It then expands the
 * wildcard to every column of the first table and binds each one. The builder adds no GROUP BY,
 * HAVING or join chain. ORDER BY, LIMIT and OFFSET come from the union statement itself.
 */
using System;
using EvdeFen.Sql;
namespace DataAccess {


internal class UnionSelectBuilder : SelectBinder
{
	/// <summary>
	/// Stored by BindColumnList and returned again by GetSelectColumns, so both work with the same
	/// wildcard.
	/// </summary>
	private SqlColumn wildcardColumn;

	internal UnionSelectBuilder(IQueryContext context, QueryContext queryContext, SqlStatement statement, StatementNode<IQueryContext> node):base(context, queryContext, statement, node)
	{
	}

	protected override void BindColumnList(SqlCollection<SqlColumn> columns, ItemList2<SqlTable> tables)
	{
		SqlSelectUnionStatement union = (SqlSelectUnionStatement)GetStatement();
		SqlCollection<SqlColumn> leftColumns = union.GetLeft().GetColumns();
		SqlCollection<SqlColumn> rightColumns = union.GetRight().GetColumns();
		// The check runs only when both sides have column lists. Otherwise the count is checked
		// later, when the reader merges metadata.
		if (leftColumns != null && rightColumns != null && leftColumns.Size() != rightColumns.Size())
		{
			throw new System.Exception("Queries combined using a UNION operator must have an equal number of expressions in their target lists");
		}
		SqlTable table = tables.GetAt(0);
		// Only the first table in the list is used for the wildcard.
		SqlColumn wildcard = new SqlWildcardColumn(table);
		wildcardColumn = wildcard;
		CompositeNode node = new SelectBinder.WildcardColumn(0, wildcard.GetColumnName(), table);
		using (ItemEnumerator<BoundarySpec> enumerator = ExpandColumnRefs((BoundaryEvaluator)node, null, null, false, tables).Iterate())
		{
			while (enumerator.MoveNext())
			{
				BoundarySpec spec = enumerator.Current;
				BindColumnToTable(spec, tables);
			}
		}
	}

	protected override SqlTable GetTableOf(SqlStatement statement)
	{
		SqlTable table = base.GetTableOf(statement);
		// When the base finds no table, the right side's table is used.
		if (table == null)
		{
			table = ((SqlSelectUnionStatement)statement).GetRight().GetTable();
		}
		return table;
	}

	protected override SqlCollection<SqlExpression> GetGroupByClause(SqlStatement statement)
	{
		return null;
	}

	protected override SqlCollection<SqlOrderSpec> GetOrderByClause(SqlStatement statement)
	{
		return ((SqlSelectUnionStatement)statement).GetOrderBy();
	}

	protected override void BindHavingClause(SqlStatement statement, ItemList2<SqlTable> tables)
	{
	}

	protected override SqlCollection<SqlColumn> GetSelectColumns(SqlStatement statement)
	{
		SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
		// Called before BindColumnList, this creates a wildcard with no table, which
		// BindColumnList later replaces.
		if (wildcardColumn == null)
		{
			wildcardColumn = new SqlWildcardColumn();
		}
		columns.Add(wildcardColumn);
		return columns;
	}

	protected override SqlTable ResolveSourceTable(SqlStatement statement, SqlTable table)
	{
		return table;
	}

	protected override void BuildJoinChain(ItemList2<SqlTable> tables)
	{
	}

	protected override void ApplyLimitOffset(SqlStatement statement, JoinExecutionContext executionContext)
	{
		SqlSelectUnionStatement union = (SqlSelectUnionStatement)statement;
		executionContext.SetLimit(union.GetLimit());
		executionContext.SetOffset(union.GetOffset());
	}
}
}
