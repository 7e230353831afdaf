/*
 * Query statement made of an ordered list of child statements. Visitors go to each child in
 * insertion order, an order-by set on the group is ignored, and GetOrderBy returns null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class StatementGroup : SqlQueryStatement
	{
		private ItemList<SqlQueryStatement> statements = new ItemList<SqlQueryStatement>();

		protected StatementGroup() : base(null)
		{
		}

		public void AddStatement(SqlQueryStatement statement)
		{
			this.statements.Add(statement);
		}

		public override void Accept(ISqlQueryVisitor visitor)
		{
			using (ItemEnumerator2<SqlQueryStatement> enumerator = this.statements.GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.Accept(visitor);
				}
			}
		}

		public ItemList<SqlQueryStatement> GetStatements()
		{
			return this.statements;
		}

		public override void SetOrderBy(SqlCollection<SqlOrderSpec> orderBy)
		{
		}

		public override SqlCollection<SqlOrderSpec> GetOrderBy()
		{
			return null;
		}
	}
}
