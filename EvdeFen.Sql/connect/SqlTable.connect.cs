using System.Text;

namespace EvdeFen.Sql
{
	public partial class SqlTable
	{
		/// <summary>catalog.schema.name with each part between open and close ([a].[b].[c]).</summary>
		public string GetFullName(char open, char close)
		{
			StringBuilder sb = new StringBuilder();
			if (catalog != null)
			{
				sb.Append(open).Append(catalog).Append(close).Append('.');
			}
			if (schema != null)
			{
				sb.Append(open).Append(schema).Append(close).Append('.');
			}
			return sb.Append(open).Append(name).Append(close).ToString();
		}

		/// <summary>catalog.schema.name as written, without quotes (for messages and keys).</summary>
		public string GetFullName()
		{
			StringBuilder sb = new StringBuilder();
			if (catalog != null)
			{
				sb.Append(catalog).Append('.');
			}
			if (schema != null)
			{
				sb.Append(schema).Append('.');
			}
			return sb.Append(name).ToString();
		}
	}
}

namespace EvdeFen.Sql
{
	public partial class SqlSubQueryColumn
	{
		/// <summary>A sub-query column named by name; the name is its alias only when hasAlias is set.</summary>
		public SqlSubQueryColumn(string name, bool hasAlias, SqlSubQueryExpression expr) : base(name, hasAlias ? name : null)
		{
			this.expr = expr;
		}
	}
}

namespace EvdeFen.Sql
{
	/// <summary>The OVER clause of a window function: PARTITION BY, ORDER BY and the frame.</summary>
	public class SqlOverClause
	{
		private readonly SqlCollection<SqlExpression> partitionClause;
		private readonly SqlCollection<SqlOrderSpec> orderClause;
		private readonly object frameClause;

		public SqlOverClause(SqlCollection<SqlExpression> partitionClause, SqlCollection<SqlOrderSpec> orderClause, object frameClause)
		{
			this.partitionClause = partitionClause;
			this.orderClause = orderClause;
			this.frameClause = frameClause;
		}

		public SqlCollection<SqlExpression> GetPartitionClause() { return partitionClause; }
		public SqlCollection<SqlOrderSpec> GetOrderClause() { return orderClause; }
		public object GetFrameClause() { return frameClause; }
	}

	public partial class SqlFormulaColumn
	{
		private SqlOverClause overClause;
		private string generated;

		/// <summary>name(parameters) [OVER (...)] AS alias, the alias written when hasAlias is set, else kept as the generated one.</summary>
		public SqlFormulaColumn(string name, string alias, SqlCollection<SqlExpression> parameters, bool hasAlias, SqlOverClause overClause) : this(name, hasAlias ? alias : null, parameters)
		{
			this.overClause = overClause;
			if (!hasAlias) generated = alias;
		}

		public SqlFormulaColumn(string name, SqlCollection<SqlExpression> parameters, SqlOverClause overClause) : this(name, null, parameters)
		{
			this.overClause = overClause;
		}

		/// <summary>The OVER clause of a window function; null for a plain function (the parser reads none).</summary>
		public SqlOverClause GetOverClause()
		{
			return overClause;
		}
	}
}
