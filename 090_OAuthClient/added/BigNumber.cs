global using NumberFormatter = EvdeFen.Sql.NumberFormatter;
using System;
using System.Globalization;

namespace OAuthClient
{
	/// <summary>How a number is rounded: down (b), up (Ceiling) or half away from zero (M).</summary>
	internal enum RoundingMode
	{
		b,
		Ceiling,
		M
	}

	/// <summary>A decimal number of the formatters' arithmetic.</summary>
	internal class BigNumber : IComparable<BigNumber>
	{
		private readonly decimal value;

		public static readonly BigNumber Zero = new BigNumber(0m);
		public static readonly BigNumber One = new BigNumber(1m);
		public static readonly BigNumber hnn = Zero;
		public static readonly BigNumber s = One;

		private BigNumber(decimal value)
		{
			this.value = value;
		}

		/// <summary>Reads a number written with a '.' decimal point; throws FormatException otherwise.</summary>
		public BigNumber(string text)
		{
			this.value = decimal.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public static BigNumber xy(long v) { return new BigNumber(v); }
		public static BigNumber FromLong(long v) { return new BigNumber(v); }

		public BigNumber Add(BigNumber other) { return new BigNumber(this.value + other.value); }
		public BigNumber P(BigNumber other) { return new BigNumber(this.value - other.value); }
		public BigNumber j(BigNumber other) { return new BigNumber(this.value * other.value); }
		public BigNumber u(BigNumber other) { return new BigNumber(this.value % other.value); }
		public BigNumber Divide(BigNumber other) { return new BigNumber(this.value / other.value); }
		/// <summary>The quotient rounded to the given number of decimals.</summary>
		public BigNumber t(BigNumber other, int scale, RoundingMode mode) { return new BigNumber(RoundAt(this.value / other.value, scale, mode)); }

		public BigNumber D(int exponent)
		{
			decimal result = 1m;
			for (int i = 0; i < exponent; i++)
			{
				result *= this.value;
			}
			return new BigNumber(result);
		}

		/// <summary>The number of digits before the decimal point (0 below 1).</summary>
		public int IntegerPrecision()
		{
			decimal a = Math.Abs(Math.Truncate(this.value));
			return a == 0 ? 0 : a.ToString(CultureInfo.InvariantCulture).Length;
		}
		public int N() { return this.IntegerPrecision(); }

		/// <summary>Rounds to the given number of significant digits (to a whole number when they are no more than its integer digits).</summary>
		public BigNumber Round(int precision, RoundingMode mode)
		{
			int scale = Math.Max(0, precision - this.IntegerPrecision());
			return new BigNumber(RoundAt(this.value, scale, mode));
		}
		public BigNumber P(int precision, RoundingMode mode) { return this.Round(precision, mode); }

		private static decimal RoundAt(decimal v, int scale, RoundingMode mode)
		{
			decimal factor = 1m;
			for (int i = 0; i < scale; i++)
			{
				factor *= 10m;
			}
			switch (mode)
			{
			case RoundingMode.b:
				return Math.Floor(v * factor) / factor;
			case RoundingMode.Ceiling:
				return Math.Ceiling(v * factor) / factor;
			default:
				return Math.Round(v, scale, MidpointRounding.AwayFromZero);
			}
		}

		public BigNumber Abs() { return new BigNumber(Math.Abs(this.value)); }
		public BigNumber Max(BigNumber other) { return this.value >= other.value ? this : other; }
		public BigNumber Min(BigNumber other) { return this.value <= other.value ? this : other; }

		internal decimal GetValue() { return this.value; }

		public double ToDoubleValue() { return (double)this.value; }
		public int CompareTo(BigNumber other) { return this.value.CompareTo(other.value); }
		public override string ToString() { return this.value.ToString(CultureInfo.InvariantCulture); }
	}

	internal static class NumberText
	{
		/// <summary>A double as text in the Java form: "3.0", "0.25", "1.0E7".</summary>
		public static string AsString(this double d)
		{
			if (double.IsNaN(d) || double.IsInfinity(d))
			{
				return d.ToString(CultureInfo.InvariantCulture);
			}
			double a = Math.Abs(d);
			if (a == 0 || (a >= 1e-3 && a < 1e7))
			{
				string text = d.ToString("R", CultureInfo.InvariantCulture);
				return text.Contains(".") ? text : text + ".0";
			}
			string e = d.ToString("0.0################E0", CultureInfo.InvariantCulture);
			return e;
		}
	}

	/// <summary>
	/// The formatters' number format is EvdeFen.Sql's NumberFormatter (one copy for 088 and 090), under the names this
	/// driver calls: Y the number format, P the percent format, c and k the minimum and maximum digits after the point,
	/// t and Format a BigNumber.
	/// </summary>
	internal static class NumberFormatterNames
	{
		extension(NumberFormatter)
		{
			public static NumberFormatter Y(CultureInfo culture) { return NumberFormatter.GetNumberInstance(culture); }
			public static NumberFormatter P(CultureInfo culture) { return NumberFormatter.GetPercentInstance(culture); }
		}

		extension(NumberFormatter formatter)
		{
			public void c(int digits) { formatter.SetMinimumFractionDigits(digits); }
			public void k(int digits) { formatter.SetMaximumFractionDigits(digits); }
			public string t(BigNumber number) { return formatter.Format(number.ToString()); }
			public string Format(BigNumber number) { return formatter.Format(number.ToString()); }
		}
	}

	/// <summary>A list of paths or names read by position: a .NET ArrayList with the names the callers use.</summary>
	internal class PathList : System.Collections.ArrayList
	{
		public int q() { return this.Count; }
		public int Size() { return this.Count; }
		public int GetCount() { return this.Count; }
		public object Get(int index) { return this[index]; }
		public object Y(int index) { return this[index]; }
		public object ElementAt(int index) { return this[index]; }
		public void AddAll(PathList other) { this.AddRange(other); }
	}
}
