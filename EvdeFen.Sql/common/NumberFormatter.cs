using System.Globalization;
using System.Numerics;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The drivers' number format, once for 088 and 090 (each maps its own names onto it, beside its BigNumber): a number
	/// written as a plain number, a currency amount or a percentage for a culture, with grouping; at most the maximum digits
	/// after the point (half to even), zeros at the end dropped down to the minimum; setting one bound past the other moves
	/// the other with it. The number comes as its plain text with a '.' point (a BigNumber's); other text is a FormatException.
	/// </summary>
	public class NumberFormatter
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
		public static NumberFormatter GetNumberInstance(CultureInfo culture) { return new NumberFormatter(culture, KindNumber, 0, 3); }

		/// <summary>The currency format of the culture: two digits after the point.</summary>
		public static NumberFormatter GetCurrencyInstance(CultureInfo culture) { return new NumberFormatter(culture, KindCurrency, 2, 2); }

		/// <summary>The percent format of the culture: the number times 100 with the percent sign, no digits after the point.</summary>
		public static NumberFormatter GetPercentInstance(CultureInfo culture) { return new NumberFormatter(culture, KindPercent, 0, 0); }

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

		public string Format(string number)
		{
			string plain = number.Trim();
			bool negative = plain.StartsWith("-");
			if (negative || plain.StartsWith("+")) plain = plain.Substring(1);
			int point = plain.IndexOf('.');
			int scale = point < 0 ? 0 : plain.Length - point - 1;
			BigInteger digits = BigInteger.Parse(point < 0 ? plain : plain.Remove(point, 1), NumberStyles.None, CultureInfo.InvariantCulture);
			if (kind == KindPercent) scale -= 2;
			if (scale < maximumFractionDigits)
			{
				digits *= BigInteger.Pow(10, maximumFractionDigits - scale);
			}
			else if (scale > maximumFractionDigits)
			{
				BigInteger divisor = BigInteger.Pow(10, scale - maximumFractionDigits);
				BigInteger rest;
				BigInteger quotient = BigInteger.DivRem(digits, divisor, out rest);
				int half = (rest * 2).CompareTo(divisor);
				digits = half > 0 || (half == 0 && !quotient.IsEven) ? quotient + 1 : quotient;
			}
			string text = digits.ToString(CultureInfo.InvariantCulture).PadLeft(maximumFractionDigits + 1, '0');
			string whole = text.Substring(0, text.Length - maximumFractionDigits);
			string fraction = text.Substring(whole.Length);
			int keep = fraction.Length;
			while (keep > minimumFractionDigits && fraction[keep - 1] == '0') keep--;
			fraction = fraction.Substring(0, keep);
			NumberFormatInfo info = culture.NumberFormat;
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < whole.Length; i++)
			{
				if (i > 0 && (whole.Length - i) % 3 == 0) result.Append(kind == KindCurrency ? info.CurrencyGroupSeparator : info.NumberGroupSeparator);
				result.Append(whole[i]);
			}
			if (fraction.Length > 0) result.Append(kind == KindCurrency ? info.CurrencyDecimalSeparator : info.NumberDecimalSeparator).Append(fraction);
			if (kind == KindCurrency) result.Insert(0, info.CurrencySymbol);
			if (kind == KindPercent) result.Append(info.PercentSymbol);
			return negative && !digits.IsZero ? "-" + result : result.ToString();
		}
	}
}
