using System.Globalization;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// Formats numbers as plain numbers, currency amounts or percentages for a culture, with grouping (the decimal and currency
	/// formatters), after its twin in 090: at most the maximum digits after the point (half to even), zeros at the end
	/// dropped down to the minimum; setting one bound past the other moves the other with it.
	/// </summary>
	internal class NumberFormatter
	{
		private const int KindNumber = 0;
		private const int KindCurrency = 1;
		private const int KindPercent = 2;

		private readonly CultureInfo culture;
		private readonly int kind;
		private int minimumFractionDigits;
		private int maximumFractionDigits;

		private NumberFormatter(CultureInfo culture, int kind, int minimumFractionDigits, int maximumFractionDigits)
		{
			this.culture = culture;
			this.kind = kind;
			this.minimumFractionDigits = minimumFractionDigits;
			this.maximumFractionDigits = maximumFractionDigits;
		}

		/// <summary>The number format of the culture: up to three digits after the point.</summary>
		public static NumberFormatter n(CultureInfo culture) { return new NumberFormatter(culture, KindNumber, 0, 3); }

		/// <summary>The currency format of the culture: two digits after the point.</summary>
		public static NumberFormatter GetCurrencyInstance(CultureInfo culture) { return new NumberFormatter(culture, KindCurrency, 2, 2); }

		/// <summary>The percent format of the culture: the number times 100 with a '%', no digits after the point.</summary>
		public static NumberFormatter GetPercentInstance(CultureInfo culture) { return new NumberFormatter(culture, KindPercent, 0, 0); }

		public void w(int digits) { SetMinimumFractionDigits(digits); }
		public void E(int digits) { SetMaximumFractionDigits(digits); }

		public void SetMinimumFractionDigits(int digits)
		{
			minimumFractionDigits = digits;
			if (maximumFractionDigits < digits) maximumFractionDigits = digits;
		}

		public void SetMaximumFractionDigits(int digits)
		{
			maximumFractionDigits = digits;
			if (minimumFractionDigits > digits) minimumFractionDigits = digits;
		}

		public string a(BigNumber number) { return Format(number); }

		public string Format(BigNumber number)
		{
			if (kind == KindPercent) number = number.Multiply(BigNumber.FromLong(100));
			string plain = number.Y(BigNumber.One, maximumFractionDigits, RoundingMode.HalfEven).ToPlainString();
			bool negative = plain.StartsWith("-");
			if (negative) plain = plain.Substring(1);
			int point = plain.IndexOf('.');
			string whole = point < 0 ? plain : plain.Substring(0, point);
			string fraction = point < 0 ? "" : plain.Substring(point + 1);
			int keep = fraction.Length;
			while (keep > minimumFractionDigits && fraction[keep - 1] == '0') keep--;
			fraction = fraction.Substring(0, keep);
			NumberFormatInfo info = culture.NumberFormat;
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < whole.Length; i++)
			{
				if (i > 0 && (whole.Length - i) % 3 == 0) text.Append(kind == KindCurrency ? info.CurrencyGroupSeparator : info.NumberGroupSeparator);
				text.Append(whole[i]);
			}
			if (fraction.Length > 0) text.Append(kind == KindCurrency ? info.CurrencyDecimalSeparator : info.NumberDecimalSeparator).Append(fraction);
			if (kind == KindCurrency) text.Insert(0, info.CurrencySymbol);
			if (kind == KindPercent) text.Append(info.PercentSymbol);
			bool zero = whole.TrimStart('0').Length == 0 && fraction.TrimStart('0').Length == 0;
			return negative && !zero ? "-" + text : text.ToString();
		}
	}
}
