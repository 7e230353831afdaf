using System;
using System.Numerics;

namespace DataAccess
{
	// The math formatters' operations of dao230b.cs (multiply, modulus, power, subtract), like their twins in 090 (GetMul, ModulusFormatter, PowerFormatter2, SubtractFormatter).
	internal partial class BigNumber
	{
		/// <summary>A whole number (ValueOf).</summary>
		public static BigNumber FromLong(long value) { return ValueOf(value); }

		/// <summary>The exact difference.</summary>
		public BigNumber Subtract(BigNumber other) { return Add(new BigNumber(-other.digits, other.scale)); }

		/// <summary>The exact product.</summary>
		public BigNumber Multiply(BigNumber other) { return new BigNumber(digits * other.digits, scale + other.scale); }

		/// <summary>The remainder of the division with a whole quotient, with the sign of this number (5 mod 2 is 1, -5 mod 2 is -1); by zero a DivideByZeroException.</summary>
		public BigNumber Mod(BigNumber other)
		{
			if (other.digits.IsZero) throw new DivideByZeroException();
			int s = Math.Max(scale, other.scale);
			return new BigNumber(BigInteger.Remainder(Rescale(s), other.Rescale(s)), s);
		}

		/// <summary>The number to a whole power of 0 or more, exactly; a negative power is an ArithmeticException.</summary>
		public BigNumber Power(int exponent)
		{
			if (exponent < 0) throw new ArithmeticException("Invalid operation: negative power " + exponent + ".");
			return new BigNumber(BigInteger.Pow(digits, exponent), scale * exponent);
		}
	}
}
