using System;

namespace EvdeFen.Sql
{
	/// <summary>A node of a WHERE, HAVING or ON condition tree.</summary>
	public abstract partial class SqlConditionNode : ISqlElement, ISqlCloneable
	{
		public abstract override object Clone();

		public virtual void Accept(ISqlQueryVisitor visitor)
		{
			visitor.Visit(this);
		}
	}

	/// <summary>Two conditions joined with AND or OR.</summary>
	public partial class SqlCondition : SqlConditionNode
	{
		private readonly SqlConditionNode left;
		private readonly SqlLogicalOperator op;
		private readonly SqlConditionNode right;

		public SqlCondition(SqlConditionNode left, SqlLogicalOperator op, SqlConditionNode right)
		{
			this.left = left;
			this.op = op;
			this.right = right;
		}

		public SqlConditionNode GetLeft()
		{
			return left;
		}

		public SqlConditionNode GetRight()
		{
			return right;
		}

		public SqlLogicalOperator GetLogicOp()
		{
			return op;
		}

		public override void Accept(ISqlQueryVisitor visitor)
		{
			visitor.Visit(this);
			left.Accept(visitor);
			right.Accept(visitor);
		}

		public override object Clone()
		{
			return new SqlCondition((SqlConditionNode)left.Clone(), op, (SqlConditionNode)right.Clone());
		}

		public override string ToString()
		{
			return "(" + left + (op == SqlLogicalOperator.Or ? " OR " : " AND ") + right + ")";
		}
	}

	/// <summary>NOT of a condition.</summary>
	public partial class SqlConditionNot : SqlConditionNode
	{
		private readonly SqlConditionNode condition;

		public SqlConditionNot(SqlConditionNode condition)
		{
			this.condition = condition;
		}

		public SqlConditionNode GetCondition()
		{
			return condition;
		}

		public override void Accept(ISqlQueryVisitor visitor)
		{
			visitor.Visit(this);
			condition.Accept(visitor);
		}

		public override object Clone()
		{
			return new SqlConditionNot((SqlConditionNode)condition.Clone());
		}

		public override string ToString()
		{
			return "NOT (" + condition + ")";
		}
	}

	/// <summary>EXISTS (sub-query).</summary>
	public class SqlConditionExists : SqlConditionNode
	{
		private readonly SqlQueryStatement query;

		public SqlConditionExists(SqlQueryStatement query)
		{
			this.query = query;
		}

		public SqlQueryStatement GetSubQuery()
		{
			return query;
		}

		public override object Clone()
		{
			return new SqlConditionExists((SqlQueryStatement)query.Clone());
		}

		public override string ToString()
		{
			return "EXISTS (" + query + ")";
		}
	}

	/// <summary>
	/// One comparison: left operator right. IN and NOT IN take a list of values; BETWEEN is parsed
	/// into two comparisons.
	/// </summary>
	public partial class SqlCriteria : SqlConditionNode
	{
		private readonly SqlExpression left;
		private readonly ComparisonType op;
		private readonly SqlExpression right;
		private readonly SqlCollection<SqlExpression> values;

		public SqlCriteria(SqlExpression left, ComparisonType op, SqlExpression right)
		{
			this.left = left;
			this.op = op;
			this.right = right;
			this.values = (op == ComparisonType.IN || op == ComparisonType.NOT_IN) && right is SqlExpressionList list ? new SqlCollection<SqlExpression>(list.GetExprList()) : null;
		}

		public SqlCriteria(SqlExpression left, ComparisonType op, SqlCollection<SqlExpression> values)
		{
			this.left = left;
			this.op = op;
			this.values = values;
			this.right = values == null ? null : new SqlExpressionList(values.ToArray());
		}

		public SqlExpression GetLeft()
		{
			return left;
		}

		public SqlExpression GetRight()
		{
			return right;
		}

		public ComparisonType GetOperator()
		{
			return op;
		}

		public SqlCollection<SqlExpression> GetValues()
		{
			return values;
		}

		public override void Accept(ISqlQueryVisitor visitor)
		{
			visitor.Visit(this);
			if (left is SqlColumn lc)
			{
				lc.Accept(visitor);
			}
			if (right is SqlColumn rc)
			{
				rc.Accept(visitor);
			}
		}

		public override object Clone()
		{
			return values != null
				? new SqlCriteria((SqlExpression)left.Clone(), op, (SqlCollection<SqlExpression>)values.Clone())
				: new SqlCriteria((SqlExpression)left.Clone(), op, right == null ? null : (SqlExpression)right.Clone());
		}

		public override string ToString()
		{
			return left + " " + GetOperatorAsString() + " " + (values != null ? "(" + string.Join(", ", values) + ")" : Convert.ToString(right));
		}
	}
}

namespace EvdeFen.Sql
{
	/// <summary>left [NOT] IN (SELECT ...), or left op ALL/ANY (SELECT ...).</summary>
	public partial class SqlConditionInSelect : SqlConditionNode
	{
		private readonly SqlExpression left;
		private readonly SqlQueryStatement rightQuery;
		private readonly bool all;
		private readonly ComparisonType op;

		public SqlConditionInSelect(SqlExpression left, SqlQueryStatement rightQuery, bool all, ComparisonType op)
		{
			this.left = left;
			this.rightQuery = rightQuery;
			this.all = all;
			this.op = op;
		}

		public SqlExpression GetLeft() { return left; }
		public SqlQueryStatement GetRightQuery() { return rightQuery; }
		public bool IsAll() { return all; }
		public ComparisonType GetOperator() { return op; }

		public override object Clone()
		{
			return new SqlConditionInSelect((SqlExpression)left.Clone(), (SqlQueryStatement)rightQuery.Clone(), all, op);
		}

		public override string ToString()
		{
			return left + " " + SqlCriteria.OperatorText(op) + (op == ComparisonType.IN || op == ComparisonType.NOT_IN ? "" : all ? " ALL" : " ANY") + " (" + rightQuery + ")";
		}
	}
}
