/*
 * Table filter and factory used when collecting the parts of a FROM clause. Accept rejects pivots
 * and function-value tables without an alias. When the flag is set, it also rejects aliased nested
 * joins, which Unwind then reports for unwinding. Create builds a new table from the identifying
 * parts of each part type plus the alias.
 */
using EvdeFen.Sql;

namespace ODataProvider {
	internal sealed class NestedTableMatcher : ITableMatch {
		/// <summary>
		/// When true, an aliased nested join is rejected by Accept and flagged by Unwind, so the
		/// two answers stay opposite for that case.
		/// </summary>
		private bool unwindAliasedNestedJoins;

		public NestedTableMatcher(bool unwindAliasedNestedJoins) {
			this.unwindAliasedNestedJoins = unwindAliasedNestedJoins;
		}

		public SqlTable Create(SqlTable table, TablePartType tablePartType) {
			if (TablePartType.SimpleTable == tablePartType) {
				return SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), table.GetName()).SetAlias(table.GetAlias()).Build();
			} else if (TablePartType.NestedJoin == tablePartType) {
				return SqlTable.CreateNestedJoinBuilder(table.GetNestedJoin()).SetAlias(table.GetAlias()).Build();
			} else if (TablePartType.NestedQuery == tablePartType) {
				return SqlTable.CreateNestedQueryBuilder(table.GetQuery()).SetAlias(table.GetAlias()).Build(); 
			} else if (TablePartType.JoinPart == tablePartType) {
				return SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), table.GetName()).SetAlias(table.GetAlias()).Build();
			}

			// Any other part type is rebuilt from its name and alias alone.
			return SqlTable.CreateBuilder(table.GetName()).SetAlias(table.GetAlias()).Build();
		}

		public bool Accept(SqlTable table, TablePartType partType) {
			if (partType == TablePartType.NestedJoin && unwindAliasedNestedJoins && IsAliasSet(table.GetAlias())) {
				return false;
			}

			if (partType == TablePartType.Pivot) {
				return false;
			}

			if (table.IsFunctionValueTable() && !table.HasAlias()) {
				return false;
			}

			return true;
		}

		public bool Unwind(SqlTable table, TablePartType partType) {
			if (partType == TablePartType.NestedJoin && unwindAliasedNestedJoins && IsAliasSet(table.GetAlias())) {
				return true;
			}

			return false;
		}

		private static bool IsAliasSet(string alias) {
			return !ExpressionChecker.H(alias);
		}
	}
}
