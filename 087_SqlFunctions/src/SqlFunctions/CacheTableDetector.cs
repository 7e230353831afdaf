/*
 * Walks a parsed statement through SqlModifier and records whether it names a cache or temp table,
 * or selects a formula column that SqlUtilities treats as a known aggregation. IsRewritable is
 * true only when neither was found; SqlStatementExecutor.ApplyRewrites checks it before adding a
 * MaxRows limit.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class CacheTableDetector : SqlModifier
	{
		private bool hasCacheTable;

		private bool hasAggregate;

		public bool IsRewritable()
		{
			if(!hasCacheTable && !hasAggregate)
			{
				return true;
			}
			return false;
		}

		protected override SqlTable Visit(SqlTable t)
		{
			// Nested query and join tables have no name to test, so they go straight to the base
			// visit and their contents are still walked.
			if(t != null && !t.IsNestedQueryTable() && !t.IsNestedJoinTable())
			{
				string name = t.GetName();
				if(SqlUtilities.IsCacheTable(name) || SqlUtilities.IsTempTable(name))
				{
					hasCacheTable = true;
					return t;
				}
			}
			return base.Visit(t);
		}

		protected override SqlColumn Visit(SqlColumn c)
		{
			if((c is SqlFormulaColumn) && SqlUtilities.IsKnownAggragation(((SqlFormulaColumn)c).GetColumnName()))
			{
				hasAggregate = true;
				return c;
			}
			return base.Visit(c);
		}
	}
}
