namespace DataAccess
{
	internal sealed partial class EdiSegment
	{
		// EdiElement.Emit, EdiField.Validate/ValidateAgainst (the caller settles it, as ContainerRule and EdiField report): a simple
		// element's value against its rule (its set minimum is GetMinLength2; GetMinLength is 1 for every simple element), X12's element codes under segment code "8": 1 a required value missing, 4 too short,
		// 5 too long, 7 a value outside the rule's code list; an empty optional value is not checked.
		public static void C(EdiSegment segment, ErrorReporter reporter, SimpleDataElement rule, string value, int position, int component)
		{
			if (reporter == null || rule == null)
			{
				return;
			}
			value = value ?? "";
			string name = rule.GetValue();
			if (value.Length == 0)
			{
				if (!rule.IsOptional())
				{
					ReportElement(segment, reporter, 13, "Element " + name + " is required, but it's missing.", "1", position);
				}
				return;
			}
			if (value.Length < rule.GetMinLength2())
			{
				ReportElement(segment, reporter, 34, "Element " + name + " is shorter than " + rule.GetMinLength2() + " characters.", "4", position);
			}
			else if (rule.GetMaxLength() >= 0 && value.Length > rule.GetMaxLength())
			{
				ReportElement(segment, reporter, 35, "Element " + name + " is longer than " + rule.GetMaxLength() + " characters.", "5", position);
			}
			if (rule.HasEnumValues() && !rule.IsAllowedValue(value))
			{
				ReportElement(segment, reporter, 36, "Element " + name + " has an invalid code value '" + value + "'.", "7", position);
			}
		}

		// EdiField.ValidateAgainst (the caller settles it): each component of a composite checked by C against the group's rule at its place.
		public static void l(EdiSegment segment, ErrorReporter reporter, ComplexElementGroup group, int position, ElementList values)
		{
			if (reporter == null || group == null)
			{
				return;
			}
			for (int k = 0; k < group.GetValue(); k++)
			{
				SimpleDataElement rule = group.GetChildAt(k) as SimpleDataElement;
				if (rule != null)
				{
					string value = values != null && k < values.GetSize() ? values.GetChild(k).GetValue() : "";
					C(segment, reporter, rule, value, position, k + 1);
				}
			}
		}

		private static void ReportElement(EdiSegment segment, ErrorReporter reporter, int code, string message, string elementCode, int position)
		{
			reporter.H(code, message, segment.S(), segment.C(), "000", "8", elementCode, position, segment.R(position), segment.E(position));
		}
	}
}
