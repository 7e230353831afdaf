/*
 * Scans a statement for EXISTS conditions, IN (SELECT ...) conditions and DISTINCT, setting flags
 * that are never cleared, so each instance serves one scan. Derived tables are re-entered with
 * this same visitor, so flags found at any depth are merged into one result.
 */
using EvdeFen.Sql;

using System;

namespace SqlFunctions
{
	internal sealed class SubqueryDetectorVisitor : ISqlQueryVisitor
	{
		private bool hasExists;

		private bool hasInSelect;

		private bool hasDistinct;

		public void Visit(SqlTable table)
		{
			if (table == null)
			{
				return;
			}
			if (table.IsNestedQueryTable())
			{
				try
				{
					table.GetQuery().Accept((ISqlQueryVisitor)this);
				}
				catch (Exception x)
				{
					// A failure inside a derived table is rethrown wrapped in a ProviderException.
					throw new ProviderException(null, null, x);
				}
			}
			if (table.IsNestedJoinTable())
			{
				Visit(table.GetNestedJoin());
			}
			// Walks the join chain, visiting each joined table so its own derived queries and
			// nested joins are scanned.
			for (; table.HasJoin(); table = table.GetJoin().GetTable())
			{
				SqlJoin sqlJoin = table.GetJoin();
				Visit(sqlJoin.GetTable());
			}
		}

		public void Visit(SqlStatement statement)
		{
			if (statement is SqlQueryStatement && ((SqlQueryStatement)statement).IsDistinct())
			{
				hasDistinct = true;
			}
		}

		public void Visit(SqlColumn column)
		{
		}

		public void Visit(SqlConditionNode condition)
		{
			if (condition is SqlConditionExists)
			{
				hasExists = true;
			}
			if (condition is SqlConditionInSelect)
			{
				hasInSelect = true;
			}
		}

		public bool HasExists()
		{
			return hasExists;
		}

		public bool HasInSelect()
		{
			return hasInSelect;
		}

		public bool HasDistinct()
		{
			return hasDistinct;
		}
	}
}
