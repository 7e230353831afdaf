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
	internal sealed class bbI
	{
		public static readonly bbI y = new bbI(BigInteger.Zero);

		private readonly BigInteger value;

		private bbI(BigInteger value)
		{
			this.value = value;
		}

		public bbI(int sign, byte[] magnitude)
		{
			BigInteger number = new BigInteger(magnitude, true, true);
			value = sign < 0 ? -number : sign == 0 ? BigInteger.Zero : number;
		}

		public bbI(string text, int radix)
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

		public static bbI j(long number) { return new bbI(new BigInteger(number)); }

		public bbI a(bbI modulus)
		{
			BigInteger rest = BigInteger.Remainder(value, modulus.value);
			return new bbI(rest.Sign < 0 ? rest + modulus.value : rest);
		}

		public bbI P(bbI exponent, bbI modulus) { return new bbI(BigInteger.ModPow(value, exponent.value, modulus.value)).a(modulus); }

		public bbI t(bbI other) { return new bbI(value + other.value); }

		public bbI x(bbI other) { return new bbI(value * other.value); }

		public bbI S(bbI other) { return new bbI(value - other.value); }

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

		public override bool Equals(object other) { return other is bbI && ((bbI)other).value.Equals(value); }

		public override int GetHashCode() { return value.GetHashCode(); }
	}
}
