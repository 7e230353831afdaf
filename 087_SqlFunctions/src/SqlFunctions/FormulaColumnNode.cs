/*
 * Column node for a formula column: copied and cloned like ColumnNode2, but rendered as the
 * formula's own SQL.
 */
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class FormulaColumnNode : ColumnNode2, ColumnNode, ChildNode, ICondition, IAliasable, IComparableValue
	{
		public FormulaColumnNode(SqlFormulaColumn column, ICondition parent, SqlTable table) : base(column, parent, table)
		{
		}

		protected FormulaColumnNode(FormulaColumnNode other) : base(other)
		{
		}

		protected override QueryNode CreateCopy()
		{
			return new FormulaColumnNode(this);
		}

		public override TextBuilder WriteSql(TextBuilder builder)
		{
			// Renders the original SqlFormulaColumn through SqlBuilder.BuildColumns as a one-item
			// column list, so no bracketed alias is written. The cast holds because the public
			// constructor only accepts a SqlFormulaColumn.
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			SqlCollection<SqlColumn> sqlCollections = new SqlCollection<SqlColumn>();
			sqlCollections.Add((SqlFormulaColumn)this.GetOriginalExpression());
			return builder.Append(sqlBuilder.BuildColumns(sqlCollections));
		}

		public override bool IsFormulaColumn()
		{
			return true;
		}
	}
}
