using System;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Two queries joined by UNION, UNION ALL, EXCEPT or INTERSECT (used by the drivers,
	/// 087-089). A chain a UNION b UNION c is held from the left: ((a UNION b) UNION c). The ORDER BY,
	/// LIMIT and OFFSET written after the last query belong to the whole union; its columns are those
	/// of the left query.
	/// </summary>
	public class SqlSelectUnionStatement : SqlQueryStatement
	{
		private SqlQueryStatement left;
		private SqlQueryStatement right;
		private UnionType unionType = UnionType.UNION;
		private SqlCollection<SqlOrderSpec> orderBy = new SqlCollection<SqlOrderSpec>();
		private SqlExpression limitExpr;
		private SqlExpression offsetExpr;

		public SqlSelectUnionStatement(SqlQueryStatement left, Dialect dialectProcessor) : base(dialectProcessor)
		{
			this.left = left;
		}

		public SqlQueryStatement GetLeft() { return left; }
		public void SetLeft(SqlQueryStatement q) { left = q; }
		public SqlQueryStatement GetRight() { return right; }
		public void SetRight(SqlQueryStatement q) { right = q; }
		public UnionType GetUnionType() { return unionType; }
		public void SetUnionType(UnionType t) { unionType = t; }

		public override SqlCollection<SqlColumn> GetColumns()
		{
			return left == null ? base.GetColumns() : left.GetColumns();
		}

		public override SqlCollection<SqlOrderSpec> GetOrderBy() { return orderBy; }
		public override void SetOrderBy(SqlCollection<SqlOrderSpec> o) { orderBy = o ?? new SqlCollection<SqlOrderSpec>(); }
		public override SqlExpression GetLimitExpr() { return limitExpr; }
		public override void SetLimitExpr(SqlExpression e) { limitExpr = e; }
		public override SqlExpression GetOffsetExpr() { return offsetExpr; }
		public override void SetOffsetExpr(SqlExpression e) { offsetExpr = e; }

		public override void Accept(ISqlQueryVisitor visitor)
		{
			visitor.Visit(this);
			if (left != null)
			{
				left.Accept(visitor);
			}
			if (right != null)
			{
				right.Accept(visitor);
			}
		}

		public override object Clone()
		{
			SqlSelectUnionStatement s = new SqlSelectUnionStatement(null, dialectProcessor);
			s.Copy(this);
			return s;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			SqlSelectUnionStatement s = (SqlSelectUnionStatement)obj;
			left = s.left == null ? null : (SqlQueryStatement)s.left.Clone();
			right = s.right == null ? null : (SqlQueryStatement)s.right.Clone();
			unionType = s.unionType;
			orderBy = (SqlCollection<SqlOrderSpec>)s.orderBy.Clone();
			limitExpr = s.limitExpr;
			offsetExpr = s.offsetExpr;
		}

		/// <summary>The operator as SQL writes it: UNION, UNION ALL, EXCEPT, INTERSECT.</summary>
		public static string GetOperatorText(UnionType t)
		{
			return t == UnionType.UNION_ALL ? "UNION ALL" : t.ToString();
		}

		public override string ToString()
		{
			return Build(SqlBuilder.CreateBuilder(dialectProcessor));
		}

		/// <summary>The union as SQL, both queries and its ORDER BY/LIMIT/OFFSET written by the given builder (with its build options).</summary>
		public string Build(SqlBuilder b)
		{
			StringBuilder sb = new StringBuilder(b.Build(left)).Append(' ').Append(GetOperatorText(unionType)).Append(' ').Append(b.Build(right));
			for (int i = 0; i < orderBy.Count; i++)
			{
				sb.Append(i == 0 ? " ORDER BY " : ", ").Append(b.BuildExpr(orderBy[i].GetExpr())).Append(orderBy[i].IsAscending() ? "" : " DESC");
			}
			if (limitExpr != null)
			{
				sb.Append(" LIMIT ").Append(b.BuildExpr(limitExpr));
			}
			if (offsetExpr != null)
			{
				sb.Append(" OFFSET ").Append(b.BuildExpr(offsetExpr));
			}
			return sb.ToString();
		}
	}
}

namespace SqlFunctions
{
	using EvdeFen.Sql;

	public static partial class AliasHelper
	{
		/// <summary>
		/// After the first query of ParseQuery: UNION [ALL], EXCEPT or INTERSECT and the next query. The
		/// rest of the chain is parsed as one query; its first query becomes the right side of this
		/// union (the chain is held from the left) and the ORDER BY, LIMIT and OFFSET that its last
		/// query read go to the outermost union.
		/// </summary>
		public static SqlQueryStatement ParseUnion(SqlSelectStatement first, SqlTokenizer tokenizer, Dialect dialect)
		{
			UnionType type;
			SqlToken t = tokenizer.NextToken();
			if (t.Equals("UNION"))
			{
				type = UnionType.UNION;
				if (tokenizer.LookaheadToken2().Equals("ALL"))
				{
					tokenizer.NextToken();
					type = UnionType.UNION_ALL;
				}
			}
			else
			{
				type = t.Equals("EXCEPT") ? UnionType.EXCEPT : UnionType.INTERSECT;
			}
			// A TOP of the next SELECT is its own (LIMIT after the last query belongs to the union).
			int p = tokenizer.GetPosition();
			tokenizer.NextToken();
			bool top = tokenizer.NextToken().Equals("DISTINCT") ? tokenizer.NextToken().Equals("TOP") : tokenizer.GetCurrentToken().Equals("TOP");
			tokenizer.Backtrack(p);
			SqlQueryStatement rest = ParseQuery(tokenizer, dialect);
			SqlSelectUnionStatement chain = rest as SqlSelectUnionStatement;
			if (chain == null)
			{
				SqlSelectUnionStatement u = new SqlSelectUnionStatement(first, dialect);
				u.SetUnionType(type);
				u.SetRight(rest);
				SqlSelectStatement last = (SqlSelectStatement)rest;
				u.SetOrderBy(last.GetOrderBy());
				u.SetLimitExpr(top ? null : last.GetLimitExpr());
				u.SetOffsetExpr(last.GetOffsetExpr());
				last.SetOrderBy(new SqlCollection<SqlOrderSpec>());
				last.SetLimitExpr(top ? last.GetLimitExpr() : null);
				last.SetOffsetExpr(null);
				return u;
			}
			SqlSelectUnionStatement inner = chain;
			while (inner.GetLeft() is SqlSelectUnionStatement)
			{
				inner = (SqlSelectUnionStatement)inner.GetLeft();
			}
			SqlSelectUnionStatement head = new SqlSelectUnionStatement(first, dialect);
			head.SetUnionType(type);
			head.SetRight(inner.GetLeft());
			inner.SetLeft(head);
			return chain;
		}

		/// <summary>Whether the next word joins another query to the one just read.</summary>
		public static bool IsUnion(SqlTokenizer tokenizer)
		{
			SqlToken t = tokenizer.LookaheadToken2();
			return t.Equals("UNION") || t.Equals("EXCEPT") || t.Equals("INTERSECT");
		}
	}
}
