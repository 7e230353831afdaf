using System;

namespace DataAccess
{
	internal class ArrayMax : IFormatter // arraymax
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | arraymax()]' desc='Returns the maximum value of the attribute array elements.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='A double value.'/></mirorel:info>";
		}

		public string Invoke(string[] values, string[] args) // Process
		{
			BigNumber max = BigNumber.Zero;
			for (int i = 0; i < values.Length; i++)
			{
				BigNumber number = DecimalHelper.ParseDecimal(values[i], BigNumber.Zero);
				// The first element seeds the running maximum, so an all-negative array is not
				// capped at the initial zero; an empty array yields zero.
				if (i == 0)
				{
					max = number;
				}
				else
				{
					max = max.Max(number);
				}
			}
			return DecimalHelper.FormatDecimal(max);
		}
	}
}
