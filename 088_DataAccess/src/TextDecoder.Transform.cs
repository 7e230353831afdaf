namespace DataAccess
{
	internal partial interface TextDecoder
	{
		// MailSession's message body between DATA and the "." line: SMTP's transparency (RFC 5321 4.5.2), a '.' at the start of a
		// line sent twice, as DecodingStream does it for the body read from a file (encoding 1)
		public static ByteBuilder Transform(ByteBuilder body)
		{
			ByteBuilder result = new ByteBuilder();
			bool lineStart = true;
			byte[] data = body.g();
			for (int i = 0; i < data.Length; i++)
			{
				if (data[i] == '.' && lineStart)
				{
					result.f((byte)'.');
				}
				result.f(data[i]);
				lineStart = data[i] == '\n';
			}
			return result;
		}
	}
}
