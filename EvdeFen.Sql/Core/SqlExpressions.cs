using System;

namespace EvdeFen.Sql
{
	public enum ComparisonType
	{
		NONE, EQUAL, NOT_EQUAL, BIGGER, BIGGER_EQUAL, SMALLER, SMALLER_EQUAL, LIKE, NOT_LIKE, IN, NOT_IN, IS, IS_NOT, CONTAINS, FALSE, CUSTOM
	}

	/// <summary>
	/// A column of a statement: its name, its alias and the table (name or alias) that qualifies it.
	/// The name "*" stands for all columns.
	/// </summary>
	public partial class SqlColumn : SqlExpression, ISqlElement
	{
		private string name;
		private string alias;
		private SqlTable table;

		public SqlColumn(string name, string alias)
		{
			this.name = name;
			this.alias = alias;
		}

		public virtual string GetColumnName()
		{
			return name;
		}

		public string GetName()
		{
			return name;
		}

		/// <summary>The alias, else the one a formula generates (087/088's AliasLengthLimiter compare a formula's with it), else the
		/// name: the drivers' result sets bind a plain column by it (087-090 WrapperResultSet/FormulaResultSet), 087's grouping rewriter
		/// finds "*" so.</summary>
		public string GetAlias()
		{
			return alias ?? DefaultAlias();
		}

		protected virtual string DefaultAlias() { return name; }

		internal string WrittenAlias() { return alias; }

		public void SetAlias(string a)
		{
			alias = a;
		}

		/// <summary>The name the column takes in a result: its alias, else its name.</summary>
		public string GetValueName()
		{
			return alias ?? name;
		}

		public SqlTable GetTable()
		{
			return table;
		}

		public void SetTable(SqlTable t)
		{
			table = t;
		}

		public virtual SqlExpression GetExpr()
		{
			return null;
		}

		/// <summary>An alias was given, also one equal to the name (087's AliasColumnRule gives one so that its rename rule keeps the result name).</summary>
		public virtual bool HasAlias()
		{
			return alias != null;
		}

		public virtual bool Equals(string n)
		{
			return string.Equals(name, n, StringComparison.OrdinalIgnoreCase) || string.Equals(alias, n, StringComparison.OrdinalIgnoreCase);
		}

		public bool IsWildcard()
		{
			return name == "*";
		}

		public override bool IsEvaluatable()
		{
			return false;
		}

		public override SqlValue Evaluate()
		{
			return SqlValue.GetNullValueInstance();
		}

		public override object Clone()
		{
			SqlColumn c = (SqlColumn)MemberwiseClone();
			return c;
		}

		protected override void Copy(SqlExpression obj)
		{
			SqlColumn c = (SqlColumn)obj;
			name = c.name;
			alias = c.alias;
			table = c.table;
		}

		public virtual void Accept(ISqlQueryVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override string ToString()
		{
			return (table != null ? table.GetValueName() + "." : "") + name + (HasAlias() ? " AS " + alias : "");
		}
	}

	/// <summary>A plain column of a table, qualified or not.</summary>
	public partial class SqlGeneralColumn : SqlColumn
	{
		public SqlGeneralColumn(string name) : base(name, null) { }

		public SqlGeneralColumn(SqlTable table, string name) : this(table, name, (string)null) { }

		public SqlGeneralColumn(SqlTable table, string name, string alias) : this(name, alias)
		{
			SetTable(table);
		}

		public SqlGeneralColumn(string name, string alias) : base(name, alias) { }
	}

	/// <summary>* or table.*: every column of the tables (or of the one table).</summary>
	// a SqlGeneralColumn: the planners test for "*" inside their SqlGeneralColumn branch (087 SelectPlanner, 088 SelectBinder, 088's NormalizationPipeline.cs "is SqlGeneralColumn && !(is SqlWildcardColumn)")
	public class SqlWildcardColumn : SqlGeneralColumn
	{
		public SqlWildcardColumn() : base("*") { }

		public SqlWildcardColumn(SqlTable table) : base(table, "*") { }
	}

	/// <summary>A computed column: an arithmetic or concatenation expression with its alias.</summary>
	public class SqlOperationColumn : SqlColumn
	{
		private readonly SqlOperationExpression expr;

		public SqlOperationColumn(SqlOperationExpression expr) : this(null, expr) { }

		public SqlOperationColumn(string alias, SqlOperationExpression expr) : base(alias, alias)
		{
			this.expr = expr;
		}

		public override SqlExpression GetExpr()
		{
			return expr;
		}

		public override bool Equals(string n)
		{
			return string.Equals(GetAlias(), n, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The alias is also the name (as SqlConstantColumn's), so any alias counts.</summary>
		public override bool HasAlias()
		{
			return GetAlias() != null;
		}

		public override object Clone()
		{
			return new SqlOperationColumn(GetAlias(), (SqlOperationExpression)expr.Clone());
		}
	}

	/// <summary>A scalar sub-query used as a column.</summary>
	public partial class SqlSubQueryColumn : SqlColumn
	{
		private readonly SqlSubQueryExpression expr;

		public SqlSubQueryColumn(SqlSubQueryExpression expr) : this(null, expr) { }

		public SqlSubQueryColumn(string alias, SqlSubQueryExpression expr) : base(alias, alias)
		{
			this.expr = expr;
		}

		/// <summary>The alias is also the name (as SqlConstantColumn's), so any alias counts.</summary>
		public override bool HasAlias()
		{
			return GetAlias() != null;
		}

		public override SqlExpression GetExpr()
		{
			return expr;
		}

		public override object Clone()
		{
			return new SqlSubQueryColumn(GetAlias(), (SqlSubQueryExpression)expr.Clone());
		}
	}

	/// <summary>A constant or a parameter marker. A parameter carries its name and no value until bound.</summary>
	public partial class SqlValueExpression : SqlExpression
	{
		private SqlValue value;
		private string parameterName;

		public SqlValueExpression(SqlValue value)
		{
			this.value = value ?? SqlValue.GetNullValueInstance();
		}

		public SqlValueExpression(SqlValueType type, object value) : this(new SqlValue(type, value)) { }

		public static SqlValueExpression CreateParameter(string name)
		{
			SqlValueExpression e = new SqlValueExpression(SqlValue.GetNullValueInstance());
			e.parameterName = name;
			return e;
		}

		public bool IsParameter()
		{
			return parameterName != null;
		}

		public string GetParameterName()
		{
			return parameterName;
		}

		public SqlValue GetValue()
		{
			return value;
		}

		public void SetValue(SqlValue v)
		{
			value = v ?? SqlValue.GetNullValueInstance();
		}

		/// <summary>Binds a parameter's value (the drivers' name for SetValue).</summary>
		public void UpdateValue(SqlValue v) { SetValue(v); }

		public override bool IsEvaluatable()
		{
			return true;
		}

		public override SqlValue Evaluate()
		{
			return value;
		}

		public override object Clone()
		{
			SqlValueExpression e = new SqlValueExpression(value);
			e.Copy(this);
			return e;
		}

		protected override void Copy(SqlExpression obj)
		{
			SqlValueExpression e = (SqlValueExpression)obj;
			value = e.value;
			parameterName = e.parameterName;
		}

		public override string ToString()
		{
			return parameterName ?? (value.GetValueType() == SqlValueType.STRING ? "'" + value.GetValueAsString("").Replace("'", "''") + "'" : value.GetValueAsString("NULL"));
		}
	}

	/// <summary>A function call, such as SUM(x) or UPPER(name), used as a column.</summary>
	public partial class SqlFormulaColumn : SqlColumn
	{
		private SqlCollection<SqlExpression> parameters;
		private bool distinct;

		public SqlFormulaColumn(string name, SqlCollection<SqlExpression> parameters) : this(name, null, parameters) { }

		public SqlFormulaColumn(string name, string alias, SqlCollection<SqlExpression> parameters) : base(name, alias)
		{
			this.parameters = parameters ?? new SqlCollection<SqlExpression>();
		}

		public SqlCollection<SqlExpression> GetParameters()
		{
			return parameters;
		}

		public bool IsDistinct()
		{
			return distinct;
		}

		public void SetDistinct(bool d)
		{
			distinct = d;
		}

		/// <summary>COUNT, SUM, AVG, MIN and MAX fold the rows of a group into one value.</summary>
		public bool IsAggregate()
		{
			switch (GetName().ToUpperInvariant())
			{
				case "COUNT":
				case "SUM":
				case "AVG":
				case "MIN":
				case "MAX":
					return true;
			}
			return false;
		}

		public override SqlExpression GetExpr()
		{
			return this;
		}

		public override bool Equals(string n)
		{
			return string.Equals(GetAlias(), n, StringComparison.OrdinalIgnoreCase);
		}

		public override object Clone()
		{
			SqlFormulaColumn c = new SqlFormulaColumn(GetName(), WrittenAlias(), (SqlCollection<SqlExpression>)parameters.Clone());
			c.distinct = distinct;
			c.generated = generated;
			return c;
		}

		public override string ToString()
		{
			return Text() + (WrittenAlias() != null ? " AS " + WrittenAlias() : "");
		}

		private string Text()
		{
			return GetName() + "(" + (distinct ? "DISTINCT " : "") + string.Join(", ", parameters) + ")";
		}

		/// <summary>The generated alias: the one given unwritten (088's AliasLengthLimiter cuts it to 128), else the formula's text.</summary>
		protected override string DefaultAlias()
		{
			return generated ?? Text();
		}
	}

	/// <summary>One key of ORDER BY: an expression and its direction.</summary>
	public partial class SqlOrderSpec : ISqlCloneable
	{
		private readonly SqlExpression expr;
		private readonly SortOrder order;

		public SqlOrderSpec(SqlExpression expr, SortOrder order)
		{
			this.expr = expr;
			this.order = order;
		}

		public SqlExpression GetExpr()
		{
			return expr;
		}

		public SortOrder GetOrder()
		{
			return order;
		}

		public bool IsAscending()
		{
			return order != SortOrder.Desc;
		}

		public object Clone()
		{
			return new SqlOrderSpec((SqlExpression)expr.Clone(), order);
		}
	}

	/// <summary>A sub-query used as a value or a table.</summary>
	public class SqlSubQueryExpression : SqlExpression
	{
		private SqlQueryStatement query;

		public SqlSubQueryExpression(SqlQueryStatement query)
		{
			this.query = query;
		}

		public SqlQueryStatement GetQuery()
		{
			return query;
		}

		public override bool IsEvaluatable()
		{
			return false;
		}

		public override SqlValue Evaluate()
		{
			return SqlValue.GetNullValueInstance();
		}

		public override object Clone()
		{
			return new SqlSubQueryExpression((SqlQueryStatement)query.Clone());
		}

		protected override void Copy(SqlExpression obj)
		{
			query = ((SqlSubQueryExpression)obj).query;
		}
	}
}
