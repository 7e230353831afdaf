namespace DataAccess
{
	internal static partial class StringUtil2
	{
		/// <summary>Whether a name is plain ASCII, and its ASCII (punycode) form: the DNS client sends a name that is not
		/// ASCII in its xx form when UseIDNs is set.</summary>
		public static bool Tb(string text)
		{
			foreach (char c in text ?? "")
			{
				if (c > 127) return false;
			}
			return true;
		}

		public static string xx(string name) { return new System.Globalization.IdnMapping().GetAscii(name); }
	}

	internal partial class ByteBuilder
	{
		/// <summary>The content as a text in its charset (the DNS client logs the names it reads into a ByteBuilder).</summary>
		public string l() { return C(); }

		/// <summary>The first count bytes of an array appended (the DNS client collects a TCP answer so).</summary>
		public void b(byte[] bytes, int count) { Write(bytes, 0, count); }
	}
}

namespace DataAccess
{
	internal partial class EmptyBytes
	{
		/// <summary>The whole number a text begins with (a sign, then digits; 0 for none): SyslogClient reads an RFC 5424
		/// header's priority from "34>1" with it (so it stops at the first non-digit), OAuthAuthorizer a polling interval.
		/// 090's twin of the syslog line calls its component base's E(text) at the same place.</summary>
		public int S(string text)
		{
			text = (text ?? "").Trim();
			int i = 0;
			bool negative = false;
			if (i < text.Length && (text[i] == '-' || text[i] == '+'))
			{
				negative = text[i] == '-';
				i++;
			}
			long value = 0;
			while (i < text.Length && text[i] >= '0' && text[i] <= '9' && value <= int.MaxValue)
			{
				value = value * 10 + (text[i] - '0');
				i++;
			}
			if (negative) value = -value;
			return (int)System.Math.Clamp(value, int.MinValue, int.MaxValue);
		}
	}
}
