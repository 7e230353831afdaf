/*
 * Provides the BigNumber helpers the numeric formatters share: text is parsed with a fallback,
 * numbers are formatted as plain text without trailing zeros, and arrays are sorted in place.
 */
using System;
using System.Globalization;

namespace DataAccess
{
	internal sealed class DecimalHelper
	{
		public static BigNumber ParseDecimal(string text, BigNumber defaultValue)
		{
			BigNumber result = defaultValue;
			// Null or empty text returns the given default without trying to parse.
			if (StringUtil.IsNullOrEmpty(text))
			{
				return result;
			}
			try
			{
				result = new BigNumber(text);
			}
			catch (Exception)
			{
				try
				{
					// Text the BigNumber constructor rejects is parsed again as a double with
					// NumberStyles.Any under the current culture and rewritten in en-US form; a
					// failure there raises TimeParseException.
					result = new BigNumber(double.Parse(text, NumberStyles.Any).ToString(new CultureInfo("en-US", false).NumberFormat));
				}
				catch (Exception)
				{
					throw new TimeParseException("Error parsing BigDecimal value [" + text + "].");
				}
			}
			return result;
		}

		public static string FormatDecimal(BigNumber number) // ToString
		{
			if (number == null)
			{
				return "";
			}
			return number.StripTrailingZeros().ToPlainString();
		}

		internal static BigNumber[] Sort(BigNumber[] values) // Sort
		{
			return SortInOrder(values, true);
		}

		internal static BigNumber[] SortInOrder(BigNumber[] values, bool ascending) // Sort
		{
			if (values == null || values.Length == 0)
			{
				return new BigNumber[0];
			}
			// Exchange sort with O(n²) comparisons; the array passed in is reordered and returned,
			// so the caller's array changes too.
			for (int i = 0; i < values.Length - 1; i++)
			{
				for (int j = i + 1; j < values.Length; j++)
				{
					if (ascending)
					{
						if (values[i].CompareTo(values[j]) > 0)
						{
							BigNumber swap = values[i];
							values[i] = values[j];
							values[j] = swap;
						}
					}
					else if (values[i].CompareTo(values[j]) < 0)
					{
						BigNumber swap2 = values[i];
						values[i] = values[j];
						values[j] = swap2;
					}
				}
			}
			return values;
		}
	}
}
