using System;

namespace DataAccess
{
	internal class ArrayMedian : IFormatter // arraymedian
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | arraymedian()]' desc='Returns the median of the attribute array elements.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><output desc='A double value.'/></mirorel:info>";
		}

		public string Invoke(string[] values, string[] args) // Process
		{
			BigNumber median = BigNumber.Zero;
			// A null array is treated as empty, which leaves the median at zero.
			BigNumber[] numbers = new BigNumber[values == null ? 0 : values.Length];
			for (int i = 0; values != null && i < values.Length; i++)
			{
				numbers[i] = DecimalHelper.ParseDecimal(values[i], BigNumber.Zero);
			}
			numbers = DecimalHelper.Sort(numbers);
			if (numbers.Length % 2 == 1)
			{
				int middle = (numbers.Length - 1) / 2;
				median = numbers[middle];
			}
			else if (numbers.Length > 0)
			{
				// Even count: e.g. sorted [1, 3, 5, 9] has half 2, so the result is (3 + 5) / 2 =
				// 4.
				int half = numbers.Length / 2;
				median = numbers[half - 1].Add(numbers[half]).Divide(BigNumber.ValueOf(2L));
			}
			return DecimalHelper.FormatDecimal(median);
		}
	}
}
