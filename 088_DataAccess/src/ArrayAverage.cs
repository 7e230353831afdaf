using System;

namespace DataAccess
{
	internal class ArrayAverage : IFormatter // arrayaverage
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | arrayaverage()]' desc='Returns the average of the attribute array elements.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='A double value.'/></mirorel:info>";
		}

		public string Invoke(string[] values, string[] args) // Process
		{
			BigNumber sum = BigNumber.Zero;
			for (int i = 0; i < values.Length; i++)
			{
				sum = sum.Add(DecimalHelper.ParseDecimal(values[i], BigNumber.Zero));
			}
			// E.g. ["2", "", "7"] sums to 9 and divides by 3, giving 3.
			return DecimalHelper.FormatDecimal(sum.Divide(BigNumber.ValueOf(values.Length)));
		}
	}
}
