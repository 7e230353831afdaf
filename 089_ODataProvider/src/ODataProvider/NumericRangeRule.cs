/*
 * Same check as IntegerRangeRule, widened to all eight Edm numeric types from Byte to Decimal: for
 * those, the result is StringUtil.TA of the value against NaN, INF and -INF, and any other type
 * passes.
 */
namespace ODataProvider
{
	using System;

	internal class NumericRangeRule : EdmTypeRule
	{
		private readonly string[] numericTypes = new string[8]
		{
			"Edm.Byte",
			"Edm.SByte",
			"Edm.Int16",
			"Edm.Int32",
			"Edm.Int64",
			"Edm.Single",
			"Edm.Double",
			"Edm.Decimal"
		};

		private readonly string[] specialValues = new string[3]
		{
			"NaN",
			"INF",
			"-INF"
		};

		public override bool IsValidValue(string type, string value)
		{
			if (StringUtil.TA(numericTypes, type))
			{
				return StringUtil.TA(specialValues, value);
			}
			return true;
		}
	}
}
