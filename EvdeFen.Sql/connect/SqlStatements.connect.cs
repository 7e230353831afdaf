using System;

namespace EvdeFen.Sql
{
	public partial class SqlStatement
	{
		private SqlCollection<SqlValueExpression> parameters = new SqlCollection<SqlValueExpression>();

		/// <summary>The parameters that the statement was made with (a SELECT keeps its own list); rewriters that turn
		/// literals into parameters add to it.</summary>
		public SqlCollection<SqlValueExpression> GetParameterList()
		{
			SqlSelectStatement select = this as SqlSelectStatement;
			return select != null ? select.GetParameterList() : parameters;
		}

		/// <summary>The column of the select list that a result column names: its alias, else its name, among the
		/// columns of the table that the qualifier resolves to (any table without a qualifier); null when none.</summary>
		public SqlColumn GetResolvedColumn(string qualifier, string name)
		{
			SqlTable wanted = string.IsNullOrEmpty(qualifier) ? null : GetResolvedTable(qualifier);
			foreach (SqlColumn column in GetColumns())
			{
				string columnName = column.HasAlias() ? column.GetAlias() : column.GetColumnName();
				if (!string.Equals(columnName, name, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				SqlTable table = column.GetTable();
				if (wanted == null || table == null || GetResolvedTable(table.GetAlias() ?? table.GetName()) == wanted)
				{
					return column;
				}
			}
			return null;
		}

		/// <summary>The tables of the statement's WITH clause; the engine's parser reads no WITH, so a parsed statement has none (null).</summary>
		public SqlCollection<SqlTable> GetWithClause()
		{
			return null;
		}
	}

	public partial class SqlSelectStatement
	{
		public void SetParameterList(SqlCollection<SqlValueExpression> list)
		{
			parameterList = list ?? new SqlCollection<SqlValueExpression>();
		}
	}

	/// <summary>UPDATE ... FROM: the tables of the FROM clause, and the SELECT that gives the rows to update when the
	/// statement is made from one (the engine's parser reads neither: a parsed UPDATE has an empty FROM and no SELECT).</summary>
	public partial class SqlUpdateStatement
	{
		private SqlCollection<SqlTable> fromClause = new SqlCollection<SqlTable>();
		private SqlSelectStatement select;

		public SqlCollection<SqlTable> GetFromClause()
		{
			return fromClause;
		}

		public SqlSelectStatement GetSelect()
		{
			return select;
		}

		public void SetSelect(SqlSelectStatement s)
		{
			select = s;
		}
	}

	/// <summary>DELETE of the rows that a SELECT gives (the keys of a staging table).</summary>
	public partial class SqlDeleteStatement
	{
		private SqlSelectStatement select;

		public SqlSelectStatement GetSelect()
		{
			return select;
		}

		public void SetSelect(SqlSelectStatement s)
		{
			select = s;
		}
	}

	/// <summary>CROSS APPLY as 087's rewriters make it (the rest of the model is EvdeFen.Sql/odata's): the table-valued
	/// function under an alias, the WITH columns, and the applies that follow; its table is a pseudo table.</summary>
	public partial class SqlCrossApply
	{
		private string alias;

		public SqlCrossApply(SqlFormulaColumn tableValuedFunction, string alias, SqlCollection<SqlColumnDefinition> columnDefinitions, SqlCrossApply next) : this(new SqlTable(alias) { pseudo = true }, tableValuedFunction, columnDefinitions)
		{
			this.alias = alias;
			this.next = next;
		}

		public string GetAlias()
		{
			return alias ?? (pseudoTable == null ? null : pseudoTable.GetAlias() ?? pseudoTable.GetName());
		}
	}

	public partial class SqlTable
	{
		internal bool pseudo;

		/// <summary>The table that a CROSS APPLY stands for (it has no source of its own).</summary>
		public bool IsPseudoTable()
		{
			return pseudo;
		}

		/// <summary>The table that this one stands for: the table inside parentheses that join nothing, else itself.</summary>
		public SqlTable Resolve()
		{
			return nestedJoin != null && nestedJoin.GetJoin() == null && alias == null ? nestedJoin.Resolve() : this;
		}
	}
}

namespace EvdeFen.Sql
{
	public partial class SqlValue
	{
		/// <summary>The formats of a value with none of its source's: the date-time form of 088's twin (QueryParameter),
		/// no date or time form of its own.</summary>
		public static readonly SourceDataTimeFormats DEFAULTDATETIMEFORMATS = new SourceDataTimeFormats("yyyy-MM-dd HH:mm:ss", null, null);
	}

	public partial class SqlCriteria
	{
		/// <summary>The name on the left: a column's name, or a parameter's; null for another expression.</summary>
		public string GetResolvedLeftName()
		{
			return ResolvedName(left);
		}

		public string GetResolvedRightName()
		{
			return ResolvedName(right);
		}

		public bool IsLeftParameter()
		{
			SqlValueExpression v = left as SqlValueExpression;
			return v != null && v.IsParameter();
		}

		public bool IsRightParameter()
		{
			SqlValueExpression v = right as SqlValueExpression;
			return v != null && v.IsParameter();
		}

		private static string ResolvedName(SqlExpression e)
		{
			SqlColumn column = e as SqlColumn;
			if (column != null)
			{
				return column.GetColumnName();
			}
			SqlValueExpression value = e as SqlValueExpression;
			return value != null && value.IsParameter() ? value.GetParameterName() : null;
		}
	}

	public partial class SqlParser
	{
		public Dialect GetDialectProcessor()
		{
			return statement == null ? null : statement.GetDialectProcessor();
		}
	}
}
