/*
 * A HoppingWindow limited to three parameters and named TumblingWindow. BuildColumnInfo only
 * defers to HoppingWindow, so the size and hop rules are shared.
 */
namespace DataAccess
{
	internal sealed class TumblingWindow : HoppingWindow
	{
		public TumblingWindow(EvdeFen.Sql.SqlFormulaColumn formula, BoundaryEvaluator provider)
			: base(formula, provider, 3, "TumblingWindow") {
		}

		protected override EvdeFen.Sql.ColumnInfo BuildColumnInfo(IQueryContext context) {
			return base.BuildColumnInfo(context);
		}
	}
}
