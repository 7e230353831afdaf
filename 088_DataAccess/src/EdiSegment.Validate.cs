namespace DataAccess
{
	internal sealed partial class EdiSegment
	{
		// SegmentCursor.CountErrors: the segment checked against a candidate definition, each element against the definition's
		// element at its place (EdiField.ValidateAgainst, positions from 1 as R/E read them); the reporter counts what fails.
		public void Validate(EdiSegmentDefinition candidate, ErrorReporter reporter)
		{
			for (int k = 0; k < fields.Count; k++)
			{
				ElementRuleBase rule = candidate.f(k);
				if (rule != null)
				{
					fields[k].ValidateAgainst(rule, k + 1, this, reporter);
				}
			}
		}
	}
}
