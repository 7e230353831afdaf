namespace DataAccess
{
	internal partial class QuantifierState
	{
		/// <summary>
		/// The tips SqlQueryEvaluator2.ResolveCriterionValue gives an IN on a key column (no twin; the callers settle it): its
		/// probe is "key = value" on one value, so the values of the sub-query or list go to the source one equality filter
		/// each, which is what LogicalCondition.cs's BuildValueFilters does in Four mode (the one kind with a state that is not row-based).
		/// </summary>
		internal static class KeyColumnKinds
		{
			// IN (SELECT ...) on a key column: one "key = value" filter per row of the sub-query
			public const QuantifierKind InSelect = QuantifierKind.Four;

			// IN (list of at most 10) on a key column: one "key = value" filter per item
			public const QuantifierKind InList = QuantifierKind.Four;
		}
	}
}
