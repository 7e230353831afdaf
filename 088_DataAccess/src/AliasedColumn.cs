/*
 * Column expression that can exist without a real source table. The base is given one shared
 * placeholder table, and a real table can be attached later through SetTable2, which then supplies
 * the alias.
 */
namespace DataAccess
{
	using EvdeFen.Sql;
	using System.Diagnostics.CodeAnalysis;

	internal class AliasedColumn : ColumnExpression, gz, BoundarySpec, CompositeNode, BoundaryEvaluator, IValueStore, IRowItem
	{
		private SqlTable table;

		private static SqlTable placeholderTable = new SqlTable(QueryExpressionBase.ConstantMarker);

		/// <summary>
		/// The name is used as its own alias.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062", MessageId="1", Justification="This is a valid use case")]
		internal AliasedColumn(SqlValueExpression expression, BoundaryEvaluator parent, string name) : this(expression, parent, name, name)
		{
		}

		/// <summary>
		/// The same expression fills both expression arguments of the base, and the shared
		/// placeholderTable stands in for the table.
		/// </summary>
		protected AliasedColumn(SqlExpression expression, BoundaryEvaluator parent, string name, string alias) : base(expression, expression, name, AliasedColumn.placeholderTable, alias, QueryExpressionBase.ConstantMarker, parent)
		{
		}

		protected AliasedColumn(AliasedColumn other) : base(other)
		{
			this.table = other.table;
		}

		protected override QueryExpressionBase CreateInstance()
		{
			return new AliasedColumn(this);
		}

		/// <summary>
		/// Uses the alias of a table attached with SetTable2 when there is one; otherwise it falls
		/// back to the base GetTableAlias.
		/// </summary>
		protected string GetAliasOrName()
		{
			if (this.table != null)
			{
				return this.table.GetAlias();
			}
			return this.GetTableAlias();
		}

		public void SetTable2(SqlTable table)
		{
			this.table = table;
		}
	}
}
