using System;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// A parsed statement. Its main table, the dialect that parsed it and, for those that have
	/// one, the condition of a WHERE clause.
	/// </summary>
	public abstract partial class SqlStatement : ISqlElement, ISqlCloneable
	{
		protected SqlTable table;
		protected string tableName;
		protected Dialect dialectProcessor;

		protected SqlStatement(Dialect dialectProcessor)
		{
			this.dialectProcessor = dialectProcessor;
		}

		public Dialect GetDialectProcessor()
		{
			return dialectProcessor;
		}

		public SqlTable GetTable()
		{
			return table;
		}

		public void SetTable(SqlTable t)
		{
			table = t;
			tableName = t == null ? null : t.GetName();
		}

		public string GetTableName()
		{
			return tableName;
		}

		public virtual SqlCollection<SqlColumn> GetColumns()
		{
			return new SqlCollection<SqlColumn>();
		}

		public virtual SqlConditionNode GetCriteria()
		{
			return null;
		}

		public virtual void SetCriteria(SqlConditionNode criteria)
		{
			throw new NotSupportedException(GetType().Name + " has no condition.");
		}

		/// <summary>Adds a condition with AND to the one there is.</summary>
		public virtual void AddCondition(SqlConditionNode cond)
		{
			SqlConditionNode c = GetCriteria();
			SetCriteria(c == null ? cond : new SqlCondition(c, SqlLogicalOperator.And, cond));
		}

		public virtual void Accept(ISqlQueryVisitor visitor)
		{
			visitor.Visit(this);
			if (table != null)
			{
				table.Accept(visitor);
			}
			SqlConditionNode c = GetCriteria();
			if (c != null)
			{
				c.Accept(visitor);
			}
		}

		public abstract object Clone();

		protected virtual void Copy(SqlStatement obj)
		{
			table = obj.table == null ? null : (SqlTable)obj.table.Clone();
			tableName = obj.tableName;
			dialectProcessor = obj.dialectProcessor;
		}
	}

	/// <summary>A statement that returns rows.</summary>
	public abstract partial class SqlQueryStatement : SqlStatement
	{
		protected SqlQueryStatement(Dialect dialectProcessor) : base(dialectProcessor) { }
	}

	/// <summary>SELECT [DISTINCT] columns FROM tables [WHERE] [GROUP BY] [HAVING] [ORDER BY] [LIMIT/OFFSET].</summary>
	public partial class SqlSelectStatement : SqlQueryStatement
	{
		private SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
		private SqlConditionNode criteria;
		private SqlCollection<SqlExpression> groupBy = new SqlCollection<SqlExpression>();
		private SqlConditionNode having;
		private SqlCollection<SqlOrderSpec> orderBy = new SqlCollection<SqlOrderSpec>();
		private SqlExpression limitExpr;
		private SqlExpression offsetExpr;
		private bool distinct;

		public SqlSelectStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public override SqlCollection<SqlColumn> GetColumns() { return columns; }
		public void SetColumns(SqlCollection<SqlColumn> c) { columns = c; }
		public override SqlConditionNode GetCriteria() { return criteria; }
		public override void SetCriteria(SqlConditionNode c) { criteria = c; }
		public override SqlCollection<SqlExpression> GetGroupBy() { return groupBy; }
		public void SetGroupBy(SqlCollection<SqlExpression> g) { groupBy = g; }
		public SqlConditionNode GetHavingClause() { return having; }
		public void SetHavingClause(SqlConditionNode h) { having = h; }
		public override SqlCollection<SqlOrderSpec> GetOrderBy() { return orderBy; }
		public override void SetOrderBy(SqlCollection<SqlOrderSpec> o) { orderBy = o; }
		public override SqlExpression GetLimitExpr() { return limitExpr; }
		public override void SetLimitExpr(SqlExpression e) { limitExpr = e; }
		public override SqlExpression GetOffsetExpr() { return offsetExpr; }
		public override void SetOffsetExpr(SqlExpression e) { offsetExpr = e; }
		public override bool IsDistinct() { return distinct; }
		public void SetDistinct(bool d) { distinct = d; }

		public override void Accept(ISqlQueryVisitor visitor)
		{
			base.Accept(visitor);
			foreach (SqlColumn c in columns)
			{
				c.Accept(visitor);
			}
		}

		public override object Clone()
		{
			SqlSelectStatement s = new SqlSelectStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			SqlSelectStatement s = (SqlSelectStatement)obj;
			columns = (SqlCollection<SqlColumn>)s.columns.Clone();
			criteria = s.criteria == null ? null : (SqlConditionNode)s.criteria.Clone();
			groupBy = (SqlCollection<SqlExpression>)s.groupBy.Clone();
			having = s.having == null ? null : (SqlConditionNode)s.having.Clone();
			orderBy = (SqlCollection<SqlOrderSpec>)s.orderBy.Clone();
			limitExpr = s.limitExpr;
			offsetExpr = s.offsetExpr;
			distinct = s.distinct;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("SELECT ");
			sb.Append(distinct ? "DISTINCT " : "").Append(string.Join(", ", columns));
			if (table != null)
			{
				sb.Append(" FROM ").Append(table);
			}
			if (criteria != null)
			{
				sb.Append(" WHERE ").Append(criteria);
			}
			return sb.ToString();
		}
	}

	/// <summary>INSERT INTO table (columns) VALUES (values), (values), ...: one array of values per row.</summary>
	public partial class SqlInsertStatement : SqlStatement
	{
		private SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
		private SqlCollection<SqlExpression[]> values = new SqlCollection<SqlExpression[]>();

		public SqlInsertStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public override SqlCollection<SqlColumn> GetColumns() { return columns; }
		/// <summary>The columns written (INSERT INTO t (columns) SELECT ...), as SqlSelectStatement.SetColumns sets its own.</summary>
		public void SetColumns(SqlCollection<SqlColumn> c) { columns = c; }
		public SqlCollection<SqlExpression[]> GetValues() { return values; }

		public override object Clone()
		{
			SqlInsertStatement s = new SqlInsertStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			SqlInsertStatement s = (SqlInsertStatement)obj;
			columns = (SqlCollection<SqlColumn>)s.columns.Clone();
			values = new SqlCollection<SqlExpression[]>(s.values.ConvertAll(row => System.Array.ConvertAll(row, e => (SqlExpression)e.Clone())));
		}
	}

	/// <summary>UPDATE table SET column = value, ... [WHERE].</summary>
	public partial class SqlUpdateStatement : SqlStatement
	{
		private SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
		private SqlCollection<SqlExpression> values = new SqlCollection<SqlExpression>();
		private SqlConditionNode criteria;

		public SqlUpdateStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public override SqlCollection<SqlColumn> GetColumns() { return columns; }
		public SqlCollection<SqlExpression> GetValues() { return values; }
		public override SqlConditionNode GetCriteria() { return criteria; }
		public override void SetCriteria(SqlConditionNode c) { criteria = c; }

		public override object Clone()
		{
			SqlUpdateStatement s = new SqlUpdateStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			SqlUpdateStatement s = (SqlUpdateStatement)obj;
			columns = (SqlCollection<SqlColumn>)s.columns.Clone();
			values = (SqlCollection<SqlExpression>)s.values.Clone();
			criteria = s.criteria == null ? null : (SqlConditionNode)s.criteria.Clone();
		}
	}

	/// <summary>DELETE FROM table [WHERE].</summary>
	public partial class SqlDeleteStatement : SqlStatement
	{
		private SqlConditionNode criteria;

		public SqlDeleteStatement(Dialect dialectProcessor) : base(dialectProcessor) { }

		public override SqlConditionNode GetCriteria() { return criteria; }
		public override void SetCriteria(SqlConditionNode c) { criteria = c; }

		public override object Clone()
		{
			SqlDeleteStatement s = new SqlDeleteStatement(dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			criteria = ((SqlDeleteStatement)obj).criteria;
			criteria = criteria == null ? null : (SqlConditionNode)criteria.Clone();
		}
	}
}
