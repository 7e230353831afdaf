using System;

namespace DataAccess
{
	internal class Abs2 : FormatterBase, IFormatter // abs
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFunctionName(this) + "()]' desc='Returns the absolute value of the numeric attribute value.'><ns prefix=\"Math            \" name=\"http://www.formatlib.example/formatters/math\" /><output desc='The absolute value of the specified attribute value.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			// An empty or null value falls back to zero instead of failing.
			return DecimalHelper.FormatDecimal(DecimalHelper.ParseDecimal(value, BigNumber.Zero).Abs());
		}
	}
}
