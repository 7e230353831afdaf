using System;

namespace DataAccess
{
	internal class ArraySum : IFormatter // arraysum
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | arraysum()]' desc='Returns the sum of the attribute array elements.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='A double value.'/></mirorel:info>";
		}

		public string Invoke(string[] values, string[] args) // Process
		{
			// Empty elements add 0. An empty array sums to "0".
			BigNumber sum = BigNumber.Zero;
			for (int i = 0; i < values.Length; i++)
			{
				sum = sum.Add(DecimalHelper.ParseDecimal(values[i], BigNumber.Zero));
			}
			return DecimalHelper.FormatDecimal(sum);
		}
	}
}
