/*
 * Checks only Edm.Int16 and Edm.Int32: for those, the result is StringUtil.TA of the value against
 * NaN, INF and -INF, and every other type passes.
 */
namespace ODataProvider
{
	using System;

	internal class IntegerRangeRule : EdmTypeRule
	{
		protected internal string[] IntegerTypes = new string[2]
		{
			"Edm.Int16",
			"Edm.Int32"
		};

		protected internal string[] SpecialValues = new string[3]
		{
			"NaN",
			"INF",
			"-INF"
		};

		public override bool IsValidValue(string type, string value)
		{
			if (StringUtil.TA(IntegerTypes, type))
			{
				return StringUtil.TA(SpecialValues, value);
			}
			return true;
		}
	}
}
