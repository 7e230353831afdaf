using EvdeFen.Sql;

namespace DataAccess
{
	internal static partial class NormalizationLog
	{
		/// <summary>
		/// Gives an alias to each unaliased formula column whose name occurs once among the formula columns of the list
		/// (its own name; a formula of the "UDF" schema keeps its alias); names that repeat are left alone
		/// (ColumnOrderingModifier's select list). It follows 087's Normalizer.AliasAmbiguousFormulas, which 087's twin
		/// of the modifier calls at the same place.
		/// </summary>
		public static void x(SqlCollection<SqlColumn> list)
		{
			ItemList<SqlFormulaColumn> formulas = new ItemList<SqlFormulaColumn>();
			for (int i = 0; i < list.Size(); i++)
			{
				if (list.Get(i) is SqlFormulaColumn)
					formulas.Add((SqlFormulaColumn)list.Get(i));
			}
			for (int j = 0; j < list.Size(); j++)
			{
				SqlFormulaColumn formula = list.Get(j) as SqlFormulaColumn;
				if (formula == null || formula.HasAlias())
					continue;
				int count = 0;
				foreach (SqlFormulaColumn other in formulas)
				{
					if (StringUtil.Iq(other.GetColumnName(), formula.GetColumnName()))
						count++;
				}
				if (count == 1)
				{
					string alias = StringUtil.Iq("UDF", formula.GetSchema()) ? formula.GetAlias() : formula.GetColumnName();
					list.Set(j, new SqlFormulaColumn(formula.GetColumnName(), alias, formula.GetParameters(), formula.GetOverClause()));
				}
			}
		}
	}
}
