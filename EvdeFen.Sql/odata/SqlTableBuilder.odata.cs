namespace EvdeFen.Sql
{
	/// <summary>
	/// The builder as the drivers' rewriters use it to copy a table with one part changed (089's join
	/// flatteners and normalizers, also 087): the name parts, the join that follows, the nested join or
	/// query it stands for, the table-valued function, CROSS APPLY and PIVOT, each kept as given
	/// (null clears it).
	/// </summary>
	public partial class SqlTableBuilder
	{
		private string[] parts;
		private SqlJoin join;
		private SqlTable nestedJoin;
		private SqlQueryStatement query;
		private SqlTableValues tableValueFunction;
		private SqlCrossApply crossApply;
		private SqlPIVOT pivot;

		/// <summary>The catalog, schema and name (as SqlTable.GetParts gives them).</summary>
		public SqlTableBuilder SetParts(string[] p) { parts = p; return this; }
		public SqlTableBuilder SetJoin(SqlJoin j) { join = j; return this; }
		public SqlTableBuilder SetNestedJoin(SqlTable t) { nestedJoin = t; return this; }
		public SqlTableBuilder SetQuery(SqlQueryStatement q) { query = q; return this; }
		public SqlTableBuilder SetTableValueFunction(SqlTableValues f) { tableValueFunction = f; return this; }
		public SqlTableBuilder SetCrossApply(SqlCrossApply c) { crossApply = c; return this; }
		public SqlTableBuilder SetPivot(SqlPIVOT p) { pivot = p; return this; }

		private SqlTable Finish(SqlTable t)
		{
			bool nested = query != null || nestedJoin != null;
			return new SqlTable(nested ? null : parts ?? t.GetParts(), nested ? null : parts != null && parts.Length > 0 ? parts[parts.Length - 1] : t.GetName(), t.GetAlias(), join, query == null ? nestedJoin : null, query, tableValueFunction, crossApply, pivot);
		}
	}

	public partial class SqlTable
	{
		private SqlTableValues tableValues;

		/// <summary>The values of a table-valued function table (set through the builder; the parser reads none), else null.</summary>
		public SqlTableValues GetTableValueFunction()
		{
			return tableValues;
		}

		internal void SetTableValueFunction(SqlTableValues values)
		{
			tableValues = values;
		}

		/// <summary>The name parts: catalog, schema and name (null where not given).</summary>
		public string[] GetParts()
		{
			return new string[] { GetCatalog(), GetSchema(), GetName() };
		}
	}

	public partial class SqlJoin
	{
		/// <summary>A join as the rewriters copy one: EACH and OUTER follow from the parsed join and its kind.</summary>
		public SqlJoin(JoinType type, SqlTable table, SqlConditionNode condition, bool isEach, bool hasOuter) : this(type, table, condition)
		{
		}
	}

	/// <summary>NULLS FIRST / NULLS LAST of an ORDER BY key, as the rewriters carry it over (the parser reads none).</summary>
	public partial class SqlOrderSpec
	{
		private bool nullsFirst;
		private bool hasNulls;

		public SqlOrderSpec(SqlExpression expr, SortOrder order, bool nullsFirst, bool hasNulls) : this(expr, order)
		{
			this.nullsFirst = nullsFirst;
			this.hasNulls = hasNulls;
		}

		public bool IsNullsFirst() { return nullsFirst; }

		/// <summary>Whether NULLS FIRST or NULLS LAST was given.</summary>
		public bool HasNulls() { return hasNulls; }
	}

	public static partial class SqlQueryStatementExtensions
	{
		/// <summary>The select list of a SELECT (for a union, of its first query).</summary>
		public static void SetColumns(this SqlStatement q, SqlCollection<SqlColumn> columns)
		{
			SqlSelectUnionStatement u = q as SqlSelectUnionStatement;
			if (u != null)
			{
				((SqlStatement)u.GetLeft()).SetColumns(columns);
			}
			else
			{
				((SqlSelectStatement)q).SetColumns(columns);
			}
		}

		public static bool GetEachGroupBy(this SqlQueryStatement q)
		{
			return q is SqlSelectStatement s && s.GetEachGroupBy();
		}
	}
}
