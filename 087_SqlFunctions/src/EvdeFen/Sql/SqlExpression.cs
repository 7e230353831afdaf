/*
 * Base for SQL expression nodes that report evaluability, evaluate to values and clone themselves.
 */
namespace EvdeFen.Sql {
	public abstract class SqlExpression:ISqlCloneable {
		public abstract bool IsEvaluatable();

		public abstract SqlValue Evaluate();

		public abstract object Clone();

		protected abstract void Copy(SqlExpression obj);

		protected SqlExpression() {
		}
	}
}
