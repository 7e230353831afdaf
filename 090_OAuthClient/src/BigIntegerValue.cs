using System.Globalization;
using System.Numerics;

namespace OAuthClient
{
	/// <summary>
	/// A big whole number (CognitoAuthenticator's SRP arithmetic; held by no part) over System.Numerics.BigInteger:
	/// made from a sign and big-endian magnitude bytes, from text in a radix (10 or 16) or from a long (j); y zero;
	/// a the modulus (never negative), P the power modulo, t sum, x product, S difference; S() its big-endian two's
	/// complement bytes (a sign byte first when the top bit is set), IS its text in a radix.
	/// </summary>
	internal sealed class BigIntegerValue
	{
		public static readonly BigIntegerValue y = new BigIntegerValue(BigInteger.Zero);

		private readonly BigInteger value;

		private BigIntegerValue(BigInteger value)
		{
			this.value = value;
		}

		public BigIntegerValue(int sign, byte[] magnitude)
		{
			BigInteger number = new BigInteger(magnitude, true, true);
			value = sign < 0 ? -number : sign == 0 ? BigInteger.Zero : number;
		}

		public BigIntegerValue(string text, int radix)
		{
			if (radix == 16)
			{
				value = BigInteger.Parse("0" + text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
			}
			else
			{
				value = BigInteger.Parse(text, CultureInfo.InvariantCulture);
			}
		}

		public static BigIntegerValue j(long number) { return new BigIntegerValue(new BigInteger(number)); }

		public BigIntegerValue a(BigIntegerValue modulus)
		{
			BigInteger rest = BigInteger.Remainder(value, modulus.value);
			return new BigIntegerValue(rest.Sign < 0 ? rest + modulus.value : rest);
		}

		public BigIntegerValue P(BigIntegerValue exponent, BigIntegerValue modulus) { return new BigIntegerValue(BigInteger.ModPow(value, exponent.value, modulus.value)).a(modulus); }

		public BigIntegerValue t(BigIntegerValue other) { return new BigIntegerValue(value + other.value); }

		public BigIntegerValue x(BigIntegerValue other) { return new BigIntegerValue(value * other.value); }

		public BigIntegerValue S(BigIntegerValue other) { return new BigIntegerValue(value - other.value); }

		public byte[] S() { return value.ToByteArray(false, true); }

		public string IS(int radix)
		{
			if (radix != 16)
			{
				return value.ToString(CultureInfo.InvariantCulture);
			}
			string hex = BigInteger.Abs(value).ToString("x", CultureInfo.InvariantCulture).TrimStart('0');
			return (value.Sign < 0 ? "-" : "") + (hex.Length == 0 ? "0" : hex);
		}

		public override bool Equals(object other) { return other is BigIntegerValue && ((BigIntegerValue)other).value.Equals(value); }

		public override int GetHashCode() { return value.GetHashCode(); }
	}
}
