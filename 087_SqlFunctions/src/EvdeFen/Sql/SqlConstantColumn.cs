/*
 * A select-list column whose value comes from a wrapped value expression instead of a table.
 * Evaluate delegates to that expression and falls back to the SQL null value when none was given.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql{
  public sealed class SqlConstantColumn : SqlColumn, ISqlElement {
    readonly SqlValueExpression expr;

    public SqlConstantColumn(SqlValueExpression val) : base(null, null)
    {
      this.expr = val;
    }

    public SqlConstantColumn(string alias, SqlValueExpression val) : base(alias, alias)
    {
      this.expr = val;
    }

    public override SqlExpression GetExpr()
    {
      return this.expr;
    }

    public override object Clone()
    {
      SqlConstantColumn c = new SqlConstantColumn(GetAlias(), this.expr);
      c.Copy(this);
      return c;
    }

    /// <summary>
    /// Always false, so a constant column never matches a lookup by column name.
    /// </summary>
    public override bool Equals(string name)
    {
      return false;
    }

    /// <summary>
    /// A column built with a null expression is not evaluatable, and Evaluate then yields the null
    /// value.
    /// </summary>
    public override bool IsEvaluatable()
    {
      return this.expr != null;
    }

    public override SqlValue Evaluate()
    {
      if (this.expr != null)
      {
        return this.expr.Evaluate();
      }
      return SqlValue.GetNullValueInstance();
    }

    public override bool HasAlias()
    {
      return this.GetAlias() != null;
    }
  }
}
