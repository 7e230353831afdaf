using System;
using System.Numerics;

namespace DataAccess
{
	// The math formatters' short names (Divide, Floor), like their twins in 090 (GetDiv, GetFloor: the parse default
	// zero, a number of a long, the quotient at a scale, the number rounded to so many digits from its first integer digit).
	internal partial class BigNumber
	{
		/// <summary>The value a number that does not parse stands for (090's hnn): zero.</summary>
		public static readonly BigNumber P = Zero;

		/// <summary>A whole number (ValueOf).</summary>
		public static BigNumber Df(long value) { return ValueOf(value); }

		/// <summary>The count of digits before the point, 0 below 1 (090's N; 090's CEILING: Round(IntegerPrecision())).</summary>
		public int b() { return Math.Max(0, IntegerDigitCount()); }

		/// <summary>The number kept to that many digits from its first integer digit, and to a whole number at least, rounded in the mode (090's P).</summary>
		public BigNumber g(int precision, RoundingMode mode) { return Y(One, Math.Max(0, precision - b()), mode); }

		/// <summary>The quotient with that many digits after the point, the dropped ones rounded in the mode; dividing by zero is a DivideByZeroException.</summary>
		public BigNumber Y(BigNumber other, int scale, RoundingMode mode)
		{
			if (other.digits.IsZero) throw new DivideByZeroException();
			// this / other * 10^scale = digits * 10^(other.scale + scale) / (other.digits * 10^this.scale)
			int e = other.scale + scale - this.scale;
			BigInteger numerator = e >= 0 ? digits * BigInteger.Pow(10, e) : digits;
			BigInteger denominator = e >= 0 ? other.digits : other.digits * BigInteger.Pow(10, -e);
			return new BigNumber(RoundQuotient(numerator, denominator, mode), scale);
		}

		/// <summary>numerator / denominator as a whole number, rounded in the mode.</summary>
		private static BigInteger RoundQuotient(BigInteger numerator, BigInteger denominator, RoundingMode mode)
		{
			BigInteger remainder;
			BigInteger kept = BigInteger.DivRem(numerator, denominator, out remainder);
			if (remainder.IsZero) return kept;
			int sign = numerator.Sign * denominator.Sign;
			switch (mode)
			{
				case RoundingMode.Ceiling: return sign > 0 ? kept + 1 : kept;
				case RoundingMode.Q: return sign < 0 ? kept - 1 : kept;
				case RoundingMode.HalfEven:
					int half = (BigInteger.Abs(remainder) * 2).CompareTo(BigInteger.Abs(denominator));
					return half > 0 || (half == 0 && !kept.IsEven) ? kept + sign : kept;
				default: return BigInteger.Abs(remainder) * 2 >= BigInteger.Abs(denominator) ? kept + sign : kept;
			}
		}
	}
}
