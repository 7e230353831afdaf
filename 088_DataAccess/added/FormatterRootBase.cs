namespace DataAccess
{
	/// <summary>
	/// The subtract formatter, held by no part of 088 and named so by its only subclass, dao230b.cs's FormatterVariant (its
	/// twin in 087, TextFormatterVariant, derives from SubtractFormatter): the numeric value less the parameter (1 by
	/// default; a value that does not parse counts as 0, a parameter that does not parse as 1), as 090's SubtractFormatter,
	/// over the decimal helpers of 088's Add2.
	/// </summary>
	internal class FormatterRootBase : FormatterBase, IFormatter
	{
		public override string Evaluate(string value, string[] parameters)
		{
			BigNumber number = DecimalHelper.ParseDecimal(value, BigNumber.Zero);
			BigNumber subtrahend = BigNumber.One;
			if (parameters != null && parameters.Length != 0)
			{
				subtrahend = DecimalHelper.ParseDecimal(parameters[0], subtrahend);
			}
			return DecimalHelper.FormatDecimal(number.Subtract(subtrahend));
		}
	}
}
