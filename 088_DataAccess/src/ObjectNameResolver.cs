using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The stage of ResolveObjectNamesRule (src/ResolveObjectNamesRule.cs), which no part of 088 holds: a table named
	/// without its catalog or schema gets them from the metadata (its tables, else its views; a name found more than
	/// once is ambiguous, one found nowhere stays as written), through unions, joins, nested joins, nested queries and the
	/// SELECT of an INSERT, UPDATE or DELETE; without metadata nothing is filled in. It follows 087's readable twin
	/// TableInfoResolver (087_SqlFunctions/src/SqlFunctions/TableInfoResolver.cs) under 088's names (NormalizationStage,
	/// TableAliasVisitor, CriteriaChecks.C: 087's SqlRewriteHelpers.ReplaceJoin).
	/// </summary>
	internal sealed class ObjectNameResolver : NormalizationStage
	{
		public ObjectNameResolver(NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
		{
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (statement is SqlQueryStatement)
			{
				if (statement is SqlSelectUnionStatement)
				{
					ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
					ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
					return;
				}
				SqlSelectStatement select = (SqlSelectStatement)statement;
				statement.Accept(new TableAliasVisitor(this, this.Errors, metadata));
				if (metadata == null || select.GetTable() == null || select.GetTable().IsFunctionValueTable())
				{
					return;
				}
				SqlTable table = ResolveTable(select.GetTable(), metadata);
				SqlJoin join = table.GetJoin();
				while (join != null)
				{
					SqlTable joined = ResolveTable(join.GetTable(), metadata);
					if (joined != join.GetTable())
					{
						table = CriteriaChecks.C(table, join, new SqlJoin(join.GetJoinType(), joined, join.GetCondition(), join.IsEach(), join.HasOuter()));
					}
					join = joined.GetJoin();
				}
				select.SetTable(table);
			}
			else if (statement is SqlXsertStatement || statement is SqlUpdateStatement || statement is SqlDeleteStatement)
			{
				statement.SetTable(ResolveTable(statement.GetTable(), metadata));
				SqlQueryStatement query;
				if (statement is SqlXsertStatement)
				{
					query = ((SqlXsertStatement)statement).GetSelect();
				}
				else if (statement is SqlUpdateStatement)
				{
					query = ((SqlUpdateStatement)statement).GetSelect();
				}
				else
				{
					query = ((SqlDeleteStatement)statement).GetSelect();
				}
				if (query != null)
				{
					ExecuteStatement(query, metadata);
				}
			}
		}

		private SqlTable ResolveTable(SqlTable table, IDataMetadata metadata)
		{
			if (table.IsNestedJoinTable())
			{
				SqlSelectStatement select = new SqlSelectStatement(null);
				select.SetTable(table.GetNestedJoin());
				select.SetColumns(new SqlCollection<SqlColumn>());
				ExecuteStatement(select, metadata);
				if (table.GetNestedJoin() != select.GetTable())
				{
					table = new SqlTable(null, null, null, table.GetAlias(), table.GetJoin(), select.GetTable(), null, null, null, null);
				}
				return table;
			}
			if (!table.IsNestedQueryTable() && (table.GetCatalog() == null || table.GetSchema() == null))
			{
				TableInfo info = FindTableInfo(table, metadata);
				if (info != null)
				{
					table = new SqlTable(info.GetCatalogName(), info.GetSchemaName(), table.GetName(), table.GetAlias(), table.GetJoin(), null, null, null, null, null);
				}
			}
			return table;
		}

		private static TableInfo FindTableInfo(SqlTable table, IDataMetadata metadata)
		{
			TableInfo info = PickSingle(table, metadata.GetTableMetadata(table.GetCatalog(), table.GetSchema(), table.GetName()));
			return info ?? PickSingle(table, metadata.GetViewMetadata(table.GetCatalog(), table.GetSchema(), table.GetName()));
		}

		private static TableInfo PickSingle(SqlTable table, TableInfo[] infos)
		{
			if (infos != null && infos.Length > 1)
			{
				throw ErrorFactory.Y("Table Ambiguous Exception", "Table '{0}' is ambiguous.", table.GetFullName());
			}
			return infos != null && infos.Length == 1 ? infos[0] : null;
		}
	}
}
