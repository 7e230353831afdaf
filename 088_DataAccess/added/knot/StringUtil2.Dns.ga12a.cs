namespace DataAccess
{
	internal static partial class StringUtil2
	{
		/// <summary>A text, "" for none (ga12a): the setters of Pop3Client, DavRequest and the others call T(value) where their
		/// twins call NullToEmpty (MailSession's returnPath = NullToEmpty(value) is 089's DigestAuthenticator's
		/// m_ReturnPath = StringHelper.i(z), and 089's TcpServerBase passes StringHelper.i(host) where TcpListenerBase passes
		/// StringUtil2.T(host)).</summary>
		public static string T(string text) { return NullToEmpty(text); }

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
