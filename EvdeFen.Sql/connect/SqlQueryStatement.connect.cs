using System;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The clauses that 087 reads on any query statement (its statement groups override the ordering).
	/// A SELECT (and a union) overrides them; another query kind has none.
	/// </summary>
	public abstract partial class SqlQueryStatement
	{
		public virtual SqlCollection<SqlOrderSpec> GetOrderBy() { return new SqlCollection<SqlOrderSpec>(); }
		public virtual void SetOrderBy(SqlCollection<SqlOrderSpec> orderBy) { throw NoSuchClause(); }
		public virtual SqlCollection<SqlExpression> GetGroupBy() { return new SqlCollection<SqlExpression>(); }
		public virtual bool IsDistinct() { return false; }
		public virtual SqlExpression GetLimitExpr() { return null; }
		public virtual void SetLimitExpr(SqlExpression e) { throw NoSuchClause(); }
		public virtual SqlExpression GetOffsetExpr() { return null; }
		public virtual void SetOffsetExpr(SqlExpression e) { throw NoSuchClause(); }

		/// <summary>The LIMIT (TOP) as a number: -1 when there is none or it is a parameter not bound yet.</summary>
		public int GetLimit()
		{
			return ToCount(GetLimitExpr());
		}

		/// <summary>The OFFSET as a number: -1 when there is none.</summary>
		public int GetOffset()
		{
			return ToCount(GetOffsetExpr());
		}

		/// <summary>The joins of the FROM clause in their order (the chain that starts at the main table).</summary>
		public SqlCollection<SqlJoin> GetJoins()
		{
			SqlCollection<SqlJoin> joins = new SqlCollection<SqlJoin>();
			for (SqlTable t = GetTable(); t != null && t.GetJoin() != null; t = t.GetJoin().GetTable())
			{
				joins.Add(t.GetJoin());
			}
			return joins;
		}

		private static int ToCount(SqlExpression e)
		{
			if (e == null || !e.IsEvaluatable())
			{
				return -1;
			}
			double d;
			SqlValue v = e.Evaluate();
			return v != null && v.TryGetNumber(out d) ? (int)d : -1;
		}

		private Exception NoSuchClause()
		{
			return new NotSupportedException(GetType().Name + " has no such clause.");
		}
	}

	public partial class SqlValueExpression
	{
		/// <summary>A named parameter (@p1, ?) whose value is bound later.</summary>
		public SqlValueExpression(string parameterName) : this(SqlValue.GetNullValueInstance())
		{
			this.parameterName = parameterName;
		}

		/// <summary>A named parameter bound to a value (a literal that LiteralParameterizer turns into a parameter).</summary>
		public SqlValueExpression(string parameterName, SqlValue value) : this(value)
		{
			this.parameterName = parameterName;
		}

		public object GetParameterValue()
		{
			return value.GetValue();
		}

		public string GetParameterValueAsString()
		{
			return value.GetValueAsString(null);
		}

		/// <summary>The parameter's name as the options write parameters (@p1, :p1, ?), its own marker taken off first.</summary>
		public string GetValueAsNamedParameter(RebuildOptions options)
		{
			string name = parameterName ?? "";
			if (name.Length > 0 && (name[0] == '@' || name[0] == ':' || name[0] == '?' || name[0] == '$'))
			{
				name = name.Substring(1);
			}
			return options.FormatParameter(name);
		}

		/// <summary>The type of the parameter's bound value, as its DbType code.</summary>
		public int GetParameterDataType()
		{
			return value.GetDataType();
		}
	}
}

namespace EvdeFen.Sql
{
	/// <summary>A statement that writes rows into a table (INSERT, or an upsert): its rows may come from a query.</summary>
	public interface SqlXsertStatement
	{
		SqlQueryStatement GetSelect();
	}

	public partial class SqlInsertStatement : SqlXsertStatement
	{
		private SqlQueryStatement select;

		/// <summary>The query of INSERT ... SELECT; null for INSERT ... VALUES.</summary>
		public SqlQueryStatement GetSelect()
		{
			return select;
		}

		public void SetSelect(SqlQueryStatement query)
		{
			select = query;
		}
	}
}
