using System;
using System.Globalization;
using System.Numerics;

namespace DataAccess
{
	/// <summary>
	/// The whole-number side of BigNumber, as the key exchange and key code call it (SshTransport, DiffieHellmanKeys,
	/// CryptoService, PfxCertificateStore, PortableCoreLib, SecretKeyPacket, CmsDecryptor): the calls are those of an arbitrary-precision
	/// integer (a sign and big-endian magnitude bytes; digits in a radix; the bytes in two's complement, which callers strip
	/// of a leading zero; the power modulo a number; the bit length; the comparison).
	/// </summary>
	internal partial class BigNumber
	{
		/// <summary>The integer of a sign (-1, 0, 1) and unsigned big-endian magnitude bytes.</summary>
		public BigNumber(int signum, byte[] magnitude) : this(signum == 0 ? BigInteger.Zero : (signum < 0 ? BigInteger.MinusOne : BigInteger.One) * new BigInteger(magnitude, true, true), 0)
		{
		}

		/// <summary>The integer written in digits of the radix (2 to 36), with an optional '-'; other text is a FormatException.</summary>
		public BigNumber(string text, int radix) : this(ParseRadix(text, radix), 0)
		{
		}

		/// <summary>The integer's bytes, big-endian two's complement with the fewest bytes that hold its sign.</summary>
		public byte[] k() { return WholeDigits().ToByteArray(false, true); }

		/// <summary>This integer to the power of the exponent, modulo the modulus (0 to modulus - 1).</summary>
		public BigNumber a(BigNumber exponent, BigNumber modulus)
		{
			BigInteger m = modulus.WholeDigits();
			BigInteger result = BigInteger.ModPow(WholeDigits(), exponent.WholeDigits(), m);
			return new BigNumber(result.Sign < 0 ? result + m : result, 0);
		}

		/// <summary>The count of bits of the integer without its sign bit.</summary>
		public int h()
		{
			BigInteger d = WholeDigits();
			return (int)(d.Sign < 0 ? -d - 1 : d).GetBitLength();
		}

		/// <summary>-1, 0 or 1 as this number is less than, equal to or greater than the other.</summary>
		public int ip(BigNumber other) { return Math.Sign(CompareTo(other)); }

		/// <summary>The integer in digits of the radix (lower case, '-' before a negative one).</summary>
		public string iy(int radix)
		{
			BigInteger d = WholeDigits();
			if (d.IsZero) return "0";
			BigInteger rest = BigInteger.Abs(d);
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			while (!rest.IsZero)
			{
				int digit = (int)(rest % radix);
				text.Insert(0, (char)(digit < 10 ? '0' + digit : 'a' + digit - 10));
				rest /= radix;
			}
			return (d.Sign < 0 ? "-" : "") + text;
		}

		private BigInteger WholeDigits() { return scale >= 0 ? BigInteger.Divide(digits, BigInteger.Pow(10, scale)) : digits * BigInteger.Pow(10, -scale); }

		private static BigInteger ParseRadix(string text, int radix)
		{
			if (string.IsNullOrEmpty(text) || radix < 2 || radix > 36) throw new FormatException("No number: " + text);
			bool negative = text[0] == '-';
			int start = negative || text[0] == '+' ? 1 : 0;
			if (start == text.Length) throw new FormatException("No number: " + text);
			BigInteger value = BigInteger.Zero;
			for (int i = start; i < text.Length; i++)
			{
				int digit = char.IsDigit(text[i]) ? text[i] - '0' : char.IsLetter(text[i]) ? char.ToLowerInvariant(text[i]) - 'a' + 10 : radix;
				if (digit >= radix) throw new FormatException("No number: " + text);
				value = value * radix + digit;
			}
			return negative ? -value : value;
		}
	}
}
