/*
 * Fills in missing catalog and schema names of tables from the metadata source. For SELECTs it
 * first normalizes nested queries, then resolves the FROM table and each table along its join
 * chain, rebuilding joins whose table changed. For SqlXsertStatement, UPDATE and DELETE it
 * resolves the target table, then applies itself to any attached select. Lookup tries tables
 * before views, and more than one match raises an ambiguity error.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class TableInfoResolver : ChainedNormalizer
	{
		public TableInfoResolver(ChainedNormalizer a, IList<Exception> d) : base(a, d)
		{
		}

		public override void Apply(SqlStatement a, IDataMetadata d)
		{
			if (a is SqlQueryStatement)
			{
				if (a is SqlSelectUnionStatement)
				{
					Apply(((SqlSelectUnionStatement)a).GetLeft(), d);
					Apply(((SqlSelectUnionStatement)a).GetRight(), d);
					return;
				}
				SqlSelectStatement SqlSelectStatement = (SqlSelectStatement)a;
				NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, d);
				a.Accept(visitor);
				// Without metadata only the nested-query visit takes place.
				if (d == null)
				{
					return;
				}
				SqlTable SqlTable = SqlSelectStatement.GetTable();
				if (SqlTable == null)
				{
					return;
				}
				// Function-valued tables are left as they are.
				if (SqlTable.IsFunctionValueTable())
				{
					return;
				}
				SqlTable = this.ResolveTable(SqlTable, d);
				SqlJoin SqlJoin = SqlTable.GetJoin();
				while (SqlJoin != null)
				{
					SqlTable SqlTable2 = this.ResolveTable(SqlJoin.GetTable(), d);
					// A join is rebuilt only when resolution produced a new table object. The next
					// join is then read from the resolved table, so the walk follows the updated
					// chain.
					if (SqlTable2 != SqlJoin.GetTable())
					{
						SqlTable = SqlRewriteHelpers.ReplaceJoin(SqlTable, SqlJoin, new SqlJoin(SqlJoin.GetJoinType(), SqlTable2, SqlJoin.GetCondition(), SqlJoin.IsEach(), SqlJoin.HasOuter()));
					}
					SqlJoin = SqlTable2.GetJoin();
				}
				SqlSelectStatement.SetTable(SqlTable);
				return;
			}
			else if (a is SqlXsertStatement || a is SqlUpdateStatement || a is SqlDeleteStatement)
			{
				// The target table is resolved only with metadata, but an attached select is still
				// processed without it.
				if (d != null)
				{
					a.SetTable(this.ResolveTable(a.GetTable(), d));
				}
				SqlQueryStatement SqlQueryStatement;
				if (a is SqlXsertStatement)
				{
					SqlQueryStatement = ((SqlXsertStatement)a).GetSelect();
				}
				else if (a is SqlUpdateStatement)
				{
					SqlQueryStatement = ((SqlUpdateStatement)a).GetSelect();
				}
				else
				{
					SqlQueryStatement = ((SqlDeleteStatement)a).GetSelect();
				}
				if (SqlQueryStatement != null)
				{
					Apply(SqlQueryStatement, d);
				}
			}
		}

		private SqlTable ResolveTable(SqlTable a, IDataMetadata d)
		{
			// A nested join is wrapped in a temporary select with an empty column list so that
			// Apply resolves its chain. The table is rebuilt only if Apply replaced the chain.
			if (a.IsNestedJoinTable())
			{
				SqlSelectStatement SqlSelectStatement = new SqlSelectStatement(null);
				SqlSelectStatement.SetTable(a.GetNestedJoin());
				SqlSelectStatement.SetColumns(new SqlCollection<SqlColumn>());
				Apply(SqlSelectStatement, d);
				if (a.GetNestedJoin() != SqlSelectStatement.GetTable())
				{
					a = new SqlTable(null, null, null, a.GetAlias(), a.GetJoin(), SqlSelectStatement.GetTable(), null, null);
				}
				return a;
			}
			if (!a.IsNestedQueryTable())
			{
				// Only non-derived tables missing their catalog or schema are looked up; the known
				// parts are passed to the lookup.
				if (a.GetCatalog() == null || a.GetSchema() == null)
				{
					TableInfo TableInfo = TableInfoResolver.FindTableInfo(a, d);
					if (TableInfo != null)
					{
						// The rebuilt table keeps its name, alias and join, and takes its catalog
						// and schema from the metadata.
						a = new SqlTable(TableInfo.GetCatalogName(), TableInfo.GetSchemaName(), a.GetName(), a.GetAlias(), a.GetJoin());
					}
					return a;
				}
			}
			return a;
		}

		private static TableInfo FindTableInfo(SqlTable a, IDataMetadata d)
		{
			TableInfo[] tableMetadata = d.GetTableMetadata(a.GetCatalog(), a.GetSchema(), a.GetName());
			TableInfo TableInfo = TableInfoResolver.PickSingle(a, tableMetadata);
			if (TableInfo != null)
			{
				return TableInfo;
			}
			TableInfo[] viewMetadata = d.GetViewMetadata(a.GetCatalog(), a.GetSchema(), a.GetName());
			TableInfo = TableInfoResolver.PickSingle(a, viewMetadata);
			return TableInfo;
		}

		/// <summary>
		/// Throws for more than one match and returns the single match when there is exactly one.
		/// An empty or null array gives null, which makes FindTableInfo fall back to views and
		/// ResolveTable keep the table unchanged.
		/// </summary>
		private static TableInfo PickSingle(SqlTable a, TableInfo[] d)
		{
			if (d != null && d.Length > 1)
			{
				throw ErrorFactory.a("Table Ambiguous Exception", "Table '{0}' is ambiguous.", new object[] { a.GetFullName() });
			}
			if (d != null && d.Length == 1)
			{
				return d[0];
			}
			return null;
		}
	}
}
