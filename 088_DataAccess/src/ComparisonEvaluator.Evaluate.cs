namespace DataAccess
{
	internal partial class ComparisonEvaluator
	{
		// CaseFunction's simple CASE compares the reference with each "when" under EQUAL: Evaluate(value, operand, type), the one member of that shape.
		public bool Y(object value, object operand, EvdeFen.Sql.ComparisonType type) => Evaluate(value, operand, type);
	}
}
