using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The AutoCache rewrite of a query onto the cache tables' column names (QueryExecutionBase: o an alias rule, V a rename
	/// rule, then Modify on the cloned parser). It follows its twin 087's ColumnRuleModifier, which zJD runs at the same place
	/// (AddAliasRule, AddRenameRule): each rule that matches a column where it stands rewrites it, in the order added.
	/// </summary>
	internal sealed class KVz : SqlModifier
	{
		private ItemList2<ColumnRule> rules = new ItemList2<ColumnRule>();

		// 087's AddAliasRule: a select-list column of that table keeps its name as its alias.
		public void o(string catalog, string schema, string table, string column)
		{
			rules.Add(new AliasColumnRule(catalog, schema, table, column));
		}

		// 087's AddRenameRule: the column is read under its cache name.
		public void V(string catalog, string schema, string table, string column, string newName)
		{
			rules.Add(new RenameColumnRule(catalog, schema, table, column, newName));
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			int usage = GetColumnUsage(column);
			foreach (ColumnRule rule in FindMatchingRules(usage, column))
			{
				column = rule.Rewrite(column);
			}
			return base.Visit(column);
		}

		private ItemList2<ColumnRule> FindMatchingRules(int usage, SqlColumn column)
		{
			ItemList2<ColumnRule> matches = new ItemList2<ColumnRule>();
			SqlTable table = _statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetName());
			for (int i = 0; i < rules.tG(); i++)
			{
				ColumnRule rule = rules.yG(i);
				if ((table == null && rule.Matches(usage, null, null, null, column.GetColumnName()))
					|| (table != null && rule.Matches(usage, table.GetCatalog(), table.GetSchema(), table.GetName(), column.GetColumnName())))
				{
					matches.Add(rule);
				}
			}
			return matches;
		}

		// 1 the select list, 3 criteria, 4 GROUP BY, 5 HAVING, 6 ORDER BY, 0 otherwise (087's GetColumnUsage).
		private int GetColumnUsage(SqlColumn column)
		{
			if (_statement.GetColumns().IndexOf(column) > -1)
			{
				return 1;
			}
			if (_clause == CLAUSE_TYPE.CRITERIA)
			{
				return 3;
			}
			if (_clause == CLAUSE_TYPE.ORDERBY)
			{
				return 6;
			}
			if (_clause == CLAUSE_TYPE.HAVING)
			{
				return 5;
			}
			if (_clause == CLAUSE_TYPE.GROUPBY)
			{
				return 4;
			}
			return 0;
		}

		private abstract class ColumnRule
		{
			public abstract SqlColumn Rewrite(SqlColumn column);

			public abstract bool Matches(int usage, string catalog, string schema, string table, string column);

			protected static bool NameMatches(string value, string rule)
			{
				return rule == null || StringUtil.EqualsIgnoreCase(value, rule);
			}
		}

		private sealed class AliasColumnRule : ColumnRule
		{
			private readonly string catalogName, schemaName, tableName, columnName;

			public AliasColumnRule(string catalog, string schema, string table, string column)
			{
				catalogName = catalog;
				schemaName = schema;
				tableName = table;
				columnName = column;
			}

			public override SqlColumn Rewrite(SqlColumn column)
			{
				if (column is SqlGeneralColumn && !(column is SqlWildcardColumn) && !column.HasAlias())
				{
					column = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetColumnName(), column.GetValueExpr());
				}
				return column;
			}

			public override bool Matches(int usage, string catalog, string schema, string table, string column)
			{
				return usage == 1 && NameMatches(catalog, catalogName) && NameMatches(schema, schemaName) && NameMatches(table, tableName) && NameMatches(column, columnName);
			}
		}

		private sealed class RenameColumnRule : ColumnRule
		{
			private readonly string catalogName, schemaName, tableName, sourceName, targetName;

			public RenameColumnRule(string catalog, string schema, string table, string source, string target)
			{
				catalogName = catalog;
				schemaName = schema;
				tableName = table;
				sourceName = source;
				targetName = target;
			}

			public override bool Matches(int usage, string catalog, string schema, string table, string column)
			{
				return NameMatches(catalog, catalogName) && NameMatches(schema, schemaName) && NameMatches(table, tableName) && StringUtil.EqualsIgnoreCase(column, sourceName);
			}

			public override SqlColumn Rewrite(SqlColumn column)
			{
				if (column is SqlGeneralColumn && !(column is SqlWildcardColumn))
				{
					column = new SqlGeneralColumn(column.GetTable(), targetName, column.HasAlias() ? column.GetAlias() : null, column.GetValueExpr());
				}
				return column;
			}
		}
	}
}
