/*
 * Sealed row value with no parent, carrying only a name and a query context.
 */
namespace DataAccess {
	internal sealed class RowContext : RowValue, RowSource, IRowList {
		public RowContext(string name, IQueryContext context)
			: base(name, (BoundaryEvaluator)null, context) {
		}
	}
}
