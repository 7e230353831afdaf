/*
 * Implements the arraymode formatter. Occurrences of each distinct element are counted in a
 * ColumnIndex, and the elements reaching the highest count are collected and sorted numerically.
 * The one at the 1-based index from the first argument is returned. An empty string comes back
 * when the array is null, when no element repeats, or when fewer modes exist than the index asks
 * for.
 */
using System;

namespace DataAccess
{
	internal class ArrayMode : IFormatter // arraymode
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | arraymode([index])]' desc='Returns the mode of the attribute array elements.'><ns prefix=\"String        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='index' desc='The index of modes.' required='1' /><output desc='Return the mode value when the mode exist in the array, or return an empty.'/></mirorel:info>";
		}

		public string Invoke(string[] values, string[] args) // Process
		{
			ObjectList2 modes = new ObjectList2();
			int index = 1;
			if (args != null && args.Length != 0)
			{
				index = StringUtil.ParseInt(args[0], 1);
				// An index below 1, or a non-numeric argument, becomes 1.
				index = (index < 1) ? 1 : index;
			}
			ColumnIndex counts = new ColumnIndex();
			int maxCount = 0;
			for (int i = 0; values != null && i < values.Length; i++)
			{
				string item = values[i];
				int count = 1;
				if (counts.ContainsKey(item))
				{
					// The stored count is read back through its string form and then incremented.
					count = StringUtil.ParseInt(counts.Get(item).ToString(), 0) + 1;
				}
				counts.Put(item, count);
				if (count > maxCount)
				{
					maxCount = count;
				}
			}
			DictionaryEnumerator keys = counts.GetKeys();
			while (keys.MoveNext())
			{
				string key = (string)keys.GetCurrent();
				if (maxCount == StringUtil.ToInt(counts.Get(key).ToString()))
				{
					modes.Add(key);
				}
			}
			BigNumber[] numbers = new BigNumber[modes.GetCount()];
			for (int i = 0; i < modes.GetCount(); i++)
			{
				numbers[i] = DecimalHelper.ParseDecimal(modes.Get(i).ToString(), BigNumber.Zero);
			}
			numbers = DecimalHelper.Sort(numbers);
			// A key count equal to the array length means no element repeats, so there is no mode;
			// e.g. ["3","1","3","1","2"] gives modes 1 and 3, and index 2 returns 3.
			if (values == null || counts.GetCount() == values.Length || numbers.Length < index)
			{
				return "";
			}
			return DecimalHelper.FormatDecimal(numbers[index - 1]);
		}
	}
}
