/*
 * Abstract base for column rules in which every member is a no-op default: nothing matches or can
 * be substituted, and Apply and Substitute return null.
 */
namespace ODataProvider
{
  internal abstract class ColumnRule : IColumnRule
  {
    public virtual EvdeFen.Sql.SqlExpression Substitute(EvdeFen.Sql.SqlColumn expression)
    { return null; }

		public virtual bool CanSubstitute(EvdeFen.Sql.SqlColumn expression)
    { return false; }

		public virtual EvdeFen.Sql.SqlExpression Apply(EvdeFen.Sql.SqlColumn expression, RuleContext context)
		{ return null; }

		public virtual bool Matches(EvdeFen.Sql.SqlColumn expression, RuleContext context)
    { return false; }
  }
}
