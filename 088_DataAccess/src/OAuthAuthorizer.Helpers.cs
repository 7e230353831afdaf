namespace DataAccess
{
	internal partial class ComponentBase
	{
		// ChannelBase.bvh, milliseconds per second (OAuthAuthorizer's browser timeout is in seconds)
		protected internal const int bvh = 1000;
	}

	internal partial class TextBuffer2
	{
		// the character at an index (OAuthAuthorizer's EndJson looks at the last one)
		public char R(int index) { return text[index]; }
	}

	internal static partial class StringUtil2
	{
		// whether bytes are all Base64 or base64url characters (OAuthAuthorizer tests a JWT's middle part before it decodes it)
		public static bool xF(byte[] data)
		{
			foreach (byte b in data)
			{
				if (!(b >= 'A' && b <= 'Z' || b >= 'a' && b <= 'z' || b >= '0' && b <= '9' || b == '+' || b == '/' || b == '-' || b == '_' || b == '='))
				{
					return false;
				}
			}
			return data.Length > 0;
		}

		// a URL-encoded query value decoded (OAuthAuthorizer's redirect parameters)
		public static string xG(string text) { return StringUtil.UrlDecode(text); }
	}
}
