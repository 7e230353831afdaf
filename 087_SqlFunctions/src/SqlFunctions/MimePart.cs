namespace SqlFunctions
{
	/// <summary>
	/// A part of a MIME message (MimeParser's main part and parts), under the names MimeParser reads it by; like 088's
	/// MimeEntity, whose fields and calls sit at the same places of 088's twin MultipartMessage. Only what MimeParser calls:
	/// the body's offset and length in the message (a, e), the part's header-block offset and whole length (bkc, bkd), the
	/// decoded bytes (bjz), the transfer encoding's index (i) and the decoded file's name (m). The header parse that sets
	/// them is not among the part's files (MimeParser.cs holds no parse), so they keep their defaults until then.
	/// </summary>
	internal sealed class MimePart
	{
		// 088's MimeEntity.StartOffset: where the part's body starts in the message
		public long a = -1L;

		// 088's MimeEntity.CachedLength: the body's length (-1 unbounded)
		public long e = -1L;

		// 088's MimeEntity.EndOffset: where the part's header block starts (PartsOffset)
		public long bkc = -1L;

		// 088's MimeEntity.PartLength: the part's length (PartsLength)
		public long bkd = -1L;

		// 088's MimeEntity.Data: the part's (decoded) bytes
		public byte[] bjz = ChannelBase.N;

		// 088's MimeEntity.TextContent: the name of the file the part is decoded to
		private string fileName = "";

		// 088's MimeEntity.EncodingIndex: 1 quoted-printable, 2 base64, 5 uuencode (-1 none)
		private int encodingIndex = -1;

		// 088's MimeEntity(isText, owner): neither is kept by what MimeParser calls
		public MimePart(bool isText, MimeParser owner)
		{
		}

		// 088's MimeEntity.GetEncodingIndex
		public int i()
		{
			return encodingIndex;
		}

		// 088's MimeEntity.SetText: the part is held in this file now, so its bytes are dropped
		public void m(string file)
		{
			fileName = file ?? "";
			bjz = ChannelBase.N;
		}
	}

	/// <summary>MimeParser's listener, like 088's WriteListener: S a header parsed (the part's index, -1 the main part, its
	/// name and value), L a decode's progress in percent.</summary>
	internal interface IMimeListener
	{
		void S(int partIndex, string name, byte[] value);

		void L(int percent);
	}
}
