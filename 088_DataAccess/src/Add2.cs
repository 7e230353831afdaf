using System;

namespace DataAccess
{
	internal class Add2 : FormatterBase, IFormatter // add
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFunctionName(this) + "([value])]' desc='Returns the sum of the numeric attribute value and the value specified by the parameter.'><ns prefix=\"Math            \" name=\"http://www.formatlib.example/formatters/math\" /><input name='value' desc='The optional numeric value to add to the specified attribute value. Default is 1.' default='1'/><output desc='Result of adding the specified parameter value to the attribute value.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			BigNumber number = DecimalHelper.ParseDecimal(value, BigNumber.Zero);
			// The increment of one applies when no argument is given or the argument is empty;
			// e.g. value "4" with no args gives 4 + 1 = 5.
			BigNumber increment = BigNumber.One;
			if (args != null && args.Length != 0)
			{
				increment = DecimalHelper.ParseDecimal(args[0], increment);
			}
			return DecimalHelper.FormatDecimal(number.Add(increment));
		}
	}
}
