using System;
using System.Globalization;
using System.Numerics;

namespace DataAccess
{
	/// <summary>
	/// An exact decimal number of any size (the script's number formatters: ABS, ADD, the array sums, averages, medians,
	/// modes, minimums and maximums, CEILING): an integer of digits and a scale, the count of those digits after the point.
	/// </summary>
	internal partial class BigNumber : IComparable<BigNumber>
	{
		public static readonly BigNumber Zero = new BigNumber(BigInteger.Zero, 0);
		public static readonly BigNumber One = new BigNumber(BigInteger.One, 0);

		/// <summary>Digits kept when a quotient does not end.</summary>
		private const int QuotientDigits = 32;

		private readonly BigInteger digits;
		private readonly int scale;

		private BigNumber(BigInteger digits, int scale)
		{
			this.digits = digits;
			this.scale = scale;
		}

		/// <summary>A number written with a '.' decimal point and an optional exponent ("-12.50", "1E+2"); other text is a FormatException.</summary>
		public BigNumber(string text)
		{
			if (text == null) throw new FormatException("No number.");
			string t = text.Trim();
			int exponent = 0;
			int e = t.IndexOfAny(new char[] { 'e', 'E' });
			if (e >= 0)
			{
				exponent = int.Parse(t.Substring(e + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
				t = t.Substring(0, e);
			}
			int point = t.IndexOf('.');
			string whole = point < 0 ? t : t.Remove(point, 1);
			int sign = whole.StartsWith("-") ? 1 : whole.StartsWith("+") ? 1 : 0;
			if (whole.Length == sign) throw new FormatException("No number: " + text);
			for (int i = sign; i < whole.Length; i++) if (whole[i] < '0' || whole[i] > '9') throw new FormatException("No number: " + text);
			digits = BigInteger.Parse(whole, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
			scale = (point < 0 ? 0 : t.Length - point - 1) - exponent;
		}

		public static BigNumber ValueOf(long value) { return new BigNumber(new BigInteger(value), 0); }

		public BigNumber Add(BigNumber other)
		{
			int s = Math.Max(scale, other.scale);
			return new BigNumber(Rescale(s) + other.Rescale(s), s);
		}

		/// <summary>The quotient, exact when it ends, else rounded half up to 32 digits after the point; dividing by zero is a DivideByZeroException.</summary>
		public BigNumber Divide(BigNumber other)
		{
			if (other.digits.IsZero) throw new DivideByZeroException();
			int s = Math.Max(scale, 0) + QuotientDigits;
			// this / other at scale s: digits * 10^(s - scale + other.scale) / other.digits
			BigInteger numerator = digits * BigInteger.Pow(10, s - scale + other.scale);
			BigInteger remainder;
			BigInteger quotient = BigInteger.DivRem(numerator, other.digits, out remainder);
			if (BigInteger.Abs(remainder) * 2 >= BigInteger.Abs(other.digits)) quotient += (numerator.Sign * other.digits.Sign);
			return new BigNumber(quotient, s);
		}

		public BigNumber Abs() { return digits.Sign < 0 ? new BigNumber(-digits, scale) : this; }

		public BigNumber Min(BigNumber other) { return CompareTo(other) <= 0 ? this : other; }

		public BigNumber Max(BigNumber other) { return CompareTo(other) >= 0 ? this : other; }

		public int CompareTo(BigNumber other)
		{
			int s = Math.Max(scale, other.scale);
			return Rescale(s).CompareTo(other.Rescale(s));
		}

		/// <summary>The count of digits before the decimal point (2.1: 1, 123.45: 3, 0.5: 0).</summary>
		public int IntegerDigitCount() { return Precision() - scale; }

		/// <summary>The number rounded to that many significant digits in the given direction (0: unchanged).</summary>
		public BigNumber Round(int precision, RoundingMode mode)
		{
			int drop = Precision() - precision;
			if (precision <= 0 || drop <= 0) return this;
			return new BigNumber(RoundQuotient(digits, BigInteger.Pow(10, drop), mode), scale - drop);
		}

		/// <summary>The same value without zeros at the end of its digits (2.50 is 2.5, 100 is 1E+2).</summary>
		public BigNumber StripTrailingZeros()
		{
			if (digits.IsZero) return Zero;
			BigInteger d = digits;
			int s = scale;
			BigInteger remainder;
			BigInteger q = BigInteger.DivRem(d, 10, out remainder);
			while (remainder.IsZero)
			{
				d = q;
				s--;
				q = BigInteger.DivRem(d, 10, out remainder);
			}
			return new BigNumber(d, s);
		}

		/// <summary>The number written out without an exponent ("100", "-0.025").</summary>
		public string ToPlainString()
		{
			if (scale <= 0) return (digits * BigInteger.Pow(10, -scale)).ToString(CultureInfo.InvariantCulture);
			string text = BigInteger.Abs(digits).ToString(CultureInfo.InvariantCulture).PadLeft(scale + 1, '0');
			return (digits.Sign < 0 ? "-" : "") + text.Substring(0, text.Length - scale) + "." + text.Substring(text.Length - scale);
		}

		public override string ToString() { return ToPlainString(); }

		private int Precision() { return digits.IsZero ? 1 : BigInteger.Abs(digits).ToString(CultureInfo.InvariantCulture).Length; }

		private BigInteger Rescale(int s) { return digits * BigInteger.Pow(10, s - scale); }
	}

	/// <summary>The direction in which BigNumber.Round drops digits: up (Ceiling), down (Q, Floor's), half away from zero (K, Divide's) or half to even (NumberFormatter's).</summary>
	internal enum RoundingMode
	{
		Ceiling,
		Q,
		K,
		HalfEven
	}
}
