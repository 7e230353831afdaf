using System;

namespace DataAccess
{
	internal class Ceiling2 : FormatterBase, IFormatter // ceiling
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFunctionName(this) + "()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'><ns prefix=\"Math            \" name=\"http://www.formatlib.example/formatters/math\" /><output desc='The smallest integer greater than or equal to the specified attribute value.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			BigNumber number = DecimalHelper.ParseDecimal(value, BigNumber.Zero);
			// The rounded number is returned as plain decimal text with trailing zeros stripped.
			return DecimalHelper.FormatDecimal(number.Round(number.IntegerDigitCount(), RoundingMode.Ceiling));
		}
	}
}
