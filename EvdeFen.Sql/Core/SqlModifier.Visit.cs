namespace EvdeFen.Sql
{
	public abstract partial class SqlModifier
	{
		/// <summary>One item of a list visited as its own kind (a table, a join, an ORDER BY item, a column definition, an
		/// expression, column or condition), what the kind's Visit gives back taking its place: 088's WildcardExpander visits each
		/// item of the list it is given with _visit and keeps the list when no item changed.</summary>
		protected T _visit<T>(T item)
		{
			object visited;
			if (item is SqlTable)
			{
				visited = Visit((SqlTable)(object)item);
			}
			else if (item is SqlJoin)
			{
				visited = Visit((SqlJoin)(object)item);
			}
			else if (item is SqlOrderSpec)
			{
				visited = Visit((SqlOrderSpec)(object)item);
			}
			else if (item is SqlColumnDefinition)
			{
				visited = Visit((SqlColumnDefinition)(object)item);
			}
			else if (item is SqlExpression)
			{
				visited = Visit((SqlExpression)(object)item);
			}
			else
			{
				visited = item;
			}
			return (T)visited;
		}
	}
}
