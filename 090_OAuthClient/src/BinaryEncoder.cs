/*
 * Runs a byte array through a ByteEncoder that is first given "GUIAvailable=false", plus HMAC key
 * and algorithm options for format 10 only. Encode is the variant with no options. A null array
 * comes back as null. Format 0 throws MIRORELException, but only after the encoder has already
 * been fed the data and run.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// Encodes bytes through ByteEncoder using format b, where format 10 also takes an HMAC key and
	/// algorithm.
	/// </summary>
	internal class BinaryEncoder
	{
		public static byte[] Encode(byte[] a, int b)
		{
			return EncodeWithOptions(a, b, null, null, null, null);
		}

        public static byte[] EncodeWithOptions(byte[] a, int b, String c, String d, String e, String g)
		{
			if (a == null)
			{
				return a;
			}
			ByteEncoder i = new ByteEncoder();
			i.M("GUIAvailable=false");
			if (b == 10)
			{
				if (!StringUtil2.Tk(c))
				{
					i.M("HMACKey=" + c);
				}
				if (!StringUtil2.Tk(d))
				{
					// The algorithm option is d alone, or d and e joined by '-' when
					// StringUtil2.Tk(e) is false.
					if (StringUtil2.Tk(e))
					{
						i.M("HMACAlgorithm=" + d);
					}
					else
					{
						i.M("HMACAlgorithm=" + d + "-" + e);
					}
				}
			}
			if (!StringUtil2.Tk(g))
			{
				i.j(g);
				i.g(true);
			}
			i.V(a);
			i.k(b);
			i.E();
			if (b == 0)
			{
				throw new MIRORELException("UUdecode", "The UUencoding is not supported.");
			}
			return i.c();
		}
    }
}
