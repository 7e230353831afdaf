/*
 * Gives nested tables in a select an anonymous, prefixed alias. Apply skips non-query statements,
 * recurses into both sides of a union, and runs a NestedQueryVisitor built with this normalizer
 * before working on the outer select. It then walks the FROM table and its chain of joins through
 * AliasTable. A joined table that comes back as a new object is swapped in with
 * SqlRewriteHelpers.ReplaceJoin, and the rewritten root is stored back with SetTable.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	sealed class AliasNestedTables : ChainedNormalizer
	{
		public AliasNestedTables (ChainedNormalizer next, IList<Exception> errors) : base (next, errors)
		{
		}

		public override void Apply (SqlStatement statement, IDataMetadata metadata)
		{
			if (!(statement is SqlQueryStatement))
				return;
			if (statement is SqlSelectUnionStatement)
			{
				Apply(((SqlSelectUnionStatement) statement).GetLeft(), metadata);
				Apply(((SqlSelectUnionStatement) statement).GetRight(), metadata);
				return;
			}

			NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, metadata);
			statement.Accept(visitor);

			SqlSelectStatement select = (SqlSelectStatement) statement;

			// A select with no FROM table has nothing to alias.
			if (select.GetTable() == null)
				return;

			// The root is aliased first, so the join walk starts from its possibly rebuilt copy.
			SqlTable table = AliasTable(select.GetTable());
			SqlJoin join = table.GetJoin();
			while (join != null)
			{
				SqlTable joined = join.GetTable();
				SqlTable aliased = AliasTable(joined);
				if (joined != aliased)
				{
					SqlJoin replacement = new SqlJoin(join.GetJoinType(), aliased, join.GetCondition(), join.IsEach(), join.HasOuter());
					table = SqlRewriteHelpers.ReplaceJoin(table, join, replacement);
				}
				// The walk continues from the aliased table, whose join chain AliasTable carried
				// over, so later joins are still reached.
				join = aliased.GetJoin();
			}

			select.SetTable(table);

		}

		/// <summary>
		/// Rebuilds a nested-query or nested-join table whose alias fails AliasHelper.v. It keeps
		/// the name, the join chain and the query or nested join, and prefixes the alias, so x
		/// becomes ANONYMOUSALIAS__x. Other tables come back unchanged, so a rewrite shows as
		/// reference inequality.
		/// </summary>
		private SqlTable AliasTable (SqlTable table)
		{
			if (table.IsNestedQueryTable() && !AliasHelper.v(table.GetAlias()))
			{
				table = new SqlTable((String) null, (String) null, table.GetName(), AnonymousAliasPrefix + table.GetAlias(), table.GetJoin(), (SqlTable) null, table.GetQuery(), (SqlTableValues) null, (SqlCrossApply) null, (SqlPIVOT) null);
			}
			if (table.IsNestedJoinTable() && !AliasHelper.v(table.GetAlias()))
			{
				table = new SqlTable((String) null, (String) null, table.GetName(), AnonymousAliasPrefix + table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), (SqlQueryStatement) null, (SqlTableValues) null, (SqlCrossApply) null, (SqlPIVOT) null);
			}
			return table;
		}

		// Must be unlikely to overlap with regular aliases
		private static readonly string AnonymousAliasPrefix = "ANONYMOUSALIAS__";
	}
}
