/*
 * Replaces * and t.* in a select list with explicit columns. Apply normalizes nested queries first
 * and skips pivoted or non-asterisk queries. It then rebuilds the column list in order, copying
 * plain columns and expanding wildcards. A bare * becomes one qualified wildcard per table from
 * SqlUtilities.GetTables, using a TableMatcher that does not unwind nested joins. ExpandWildcard
 * turns a derived table into one column per inner alias, and a source table into its metadata
 * columns when expandSourceColumns is set and metadata exists. Any other wildcard is kept.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class WildcardExpander : ChainedNormalizer
	{
		/// <summary>
		/// When true, source tables are expanded from column metadata; otherwise their wildcards
		/// stay.
		/// </summary>
		private readonly bool expandSourceColumns;

		public WildcardExpander(ChainedNormalizer a, IList<Exception> c) : this(a, c, false)
		{
		}

		public WildcardExpander(ChainedNormalizer a, IList<Exception> c, bool d) : base(a, c)
		{
			this.expandSourceColumns = d;
		}

		private void ExpandWildcard(SqlWildcardColumn a, SqlCollection<SqlColumn> c, IDataMetadata d, SqlCollection<SqlTable> e)
		{
			if (a.GetTable() == null)
			{
				return;
			}
			// A derived table with an explicit select list expands to references to its aliases.
			// Duplicate aliases are refused first: an inner list of a AS x, b AS x raises an
			// ambiguity error naming x.
			if (a.GetTable().IsNestedQueryTable() && !a.GetTable().GetQuery().IsAsteriskQuery())
			{
				SqlCollection<SqlColumn> columns = a.GetTable().GetQuery().GetColumns();
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				SqlUtilities.FetchElement<SqlColumn>(columns, sqlCollection, new WildcardExpander.DuplicateAliasComparer<SqlColumn>());
				if (sqlCollection.Size() > 0)
				{
					throw ErrorFactory.a("Column Ambiguous Exception", "Column '{0}' is ambiguous.", new object[] { sqlCollection.Get(0).GetAlias() });
				}
				for (int i = 0; i < columns.Size(); i++)
				{
					SqlColumn SqlColumn = columns.Get(i);
					c.Add(new SqlGeneralColumn(a.GetTable(), SqlColumn.GetAlias()));
				}
				return;
			}
			if (a.GetTable().IsSourceTable() && d != null && this.expandSourceColumns)
			{
				SqlTable sqlTable = a.GetTable();
				// The collected table with the same alias supplies catalog, schema and name for
				// the metadata lookup, while the new columns still reference the wildcard's own
				// table.
				if (e != null)
				{
					for (int j = 0; j < e.Size(); j++)
					{
						SqlTable SqlTable = e.Get(j);
						if (StringUtil2.ch(sqlTable.GetAlias(), SqlTable.GetAlias()))
						{
							sqlTable = SqlTable;
							break;
						}
					}
				}
				ColumnInfo[] columnMetadata = d.GetColumnMetadata(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());
				for (int k = 0; k < columnMetadata.Length; k++)
				{
					// A metadata column is skipped when StringUtil2.cS returns true for its
					// IsPseudoColumn info, with false passed as the second argument.
					if (!StringUtil2.cS(columnMetadata[k].GetExtraInfo("IsPseudoColumn"), false))
					{
						c.Add(new SqlGeneralColumn(a.GetTable(), columnMetadata[k].GetColumnName()));
					}
				}
				return;
			}
			c.Add(a);
		}

		public override void Apply(SqlStatement a, IDataMetadata c)
		{
			if (a is SqlSelectUnionStatement)
			{
				Apply(((SqlSelectUnionStatement)a).GetLeft(), c);
				Apply(((SqlSelectUnionStatement)a).GetRight(), c);
				return;
			}
			NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, c);
			a.Accept(visitor);
			SqlSelectStatement SqlSelectStatement = (SqlSelectStatement)a;
			if (a.GetTable() != null && a.GetTable().GetPivot() != null)
			{
				return;
			}
			if (!SqlSelectStatement.IsAsteriskQuery())
			{
				return;
			}
			SqlCollection<SqlTable> sqlCollection = null;
			// Qualified wildcards need the table list only when source columns are expanded, so it
			// is collected up front in that case; otherwise it is collected on the first bare *.
			if (this.expandSourceColumns)
			{
				sqlCollection = SqlUtilities.GetTables(a, tableMatch);
			}
			SqlCollection<SqlColumn> columns = a.GetColumns();
			int num = columns.Size();
			SqlCollection<SqlColumn> sqlCollection2 = new SqlCollection<SqlColumn>();
			int num2 = 0;
			while (num2 < num)
			{
				SqlColumn SqlColumn = columns.Get(num2);
				if (!(SqlColumn is SqlWildcardColumn))
				{
					sqlCollection2.Add(SqlColumn);
					num2++;
				}
				else
				{
					if (SqlColumn.GetTable() == null)
					{
						if (sqlCollection == null)
						{
							sqlCollection = SqlUtilities.GetTables(a, tableMatch);
						}
						// With no tables to expand into, the bare * is kept.
						if (sqlCollection.Size() == 0)
						{
							sqlCollection2.Add(SqlColumn);
						}
						for (int i = 0; i < sqlCollection.Size(); i++)
						{
							SqlTable SqlTable = sqlCollection.Get(i);
							// No table list is passed, since the table came from the collector
							// itself and is used as is.
							ExpandWildcard(new SqlWildcardColumn(SqlTable), sqlCollection2, c, null);
						}
					}
					else
					{
						ExpandWildcard((SqlWildcardColumn)SqlColumn, sqlCollection2, c, sqlCollection);
					}
					num2++;
				}
			}
			SqlSelectStatement.SetColumns(sqlCollection2);
		}

		private static ITableMatch tableMatch = new TableMatcher(false);

		/// <summary>
		/// Stateful comparer: it returns 0 for the second and later columns with the same alias,
		/// and -1 otherwise, including for a null column or alias. Each duplicate check needs a
		/// fresh instance, because seen aliases persist.
		/// </summary>
		internal sealed class DuplicateAliasComparer<TColumn> : ISqlElementComparable<TColumn> where TColumn : SqlColumn
		{
			public int CompareTo(TColumn a)
			{
				if (a == null)
				{
					return -1;
				}
				if (a.GetAlias() == null)
				{
					return -1;
				}
				if (this.seenAliases.ContainsKey(a.GetAlias()))
				{
					return 0;
				}
				this.seenAliases.Put(a.GetAlias(), a.GetAlias());
				return -1;
			}

			private TypedHashtable<string, string> seenAliases = new TypedHashtable<string, string>();
		}
	}
}
