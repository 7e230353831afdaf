using System;

namespace DataAccess
{
	internal class ArrayMin : IFormatter // arraymin
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | arraymin()]' desc='Returns the minimum value of the attribute array elements.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='A double value.'/></mirorel:info>";
		}

		public string Invoke(string[] values, string[] args) // Process
		{
			BigNumber min = BigNumber.Zero;
			for (int i = 0; i < values.Length; i++)
			{
				BigNumber number = DecimalHelper.ParseDecimal(values[i], BigNumber.Zero);
				// The first element seeds the running minimum, so an all-positive array is not
				// held at the initial zero; an empty array yields zero.
				if (i == 0)
				{
					min = number;
				}
				else
				{
					min = min.Min(number);
				}
			}
			return DecimalHelper.FormatDecimal(min);
		}
	}
}
