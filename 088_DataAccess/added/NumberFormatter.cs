global using NumberFormatter = EvdeFen.Sql.NumberFormatter;
using System.Globalization;

namespace DataAccess
{
	/// <summary>
	/// The decimal, currency and percent formatters' number format is EvdeFen.Sql's NumberFormatter (one copy for 088 and
	/// 090), under the names this driver calls: n the number format, w and E the minimum and maximum digits after the point,
	/// a and Format a BigNumber.
	/// </summary>
	internal static class NumberFormatterNames
	{
		extension(NumberFormatter)
		{
			public static NumberFormatter n(CultureInfo culture) { return NumberFormatter.GetNumberInstance(culture); }
		}

		extension(NumberFormatter formatter)
		{
			public void w(int digits) { formatter.SetMinimumFractionDigits(digits); }
			public void E(int digits) { formatter.SetMaximumFractionDigits(digits); }
			public string a(BigNumber number) { return formatter.Format(number.ToPlainString()); }
			public string Format(BigNumber number) { return formatter.Format(number.ToPlainString()); }
		}
	}
}
