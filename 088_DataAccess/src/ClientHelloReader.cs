namespace DataAccess
{
	// TlsHandshake's look ahead into a ClientHello (its ClientHello handling and SelectVersion; no twin: 087's TlsHandshake reads
	// the version off the message and the supported_versions extension later): T reads the hello from position[0] of the
	// buffer without moving the caller's message, l is the client's legacy version, E() the versions it offers in its order
	// (the supported_versions extension, 43, RFC 8446 4.2.1), or the legacy version alone when it sends none.
	internal sealed class ClientHelloReader
	{
		internal int l;

		private int[] versions = new int[0];

		public void T(byte[] data, int[] position)
		{
			int p = position[0];
			l = (data[p] << 8) | data[p + 1];
			versions = new int[] { l };
			p += 2 + 32;
			p += 1 + data[p];
			p += 2 + ((data[p] << 8) | data[p + 1]);
			p += 1 + data[p];
			if (p + 2 > data.Length)
			{
				position[0] = p;
				return;
			}
			int end = p + 2 + ((data[p] << 8) | data[p + 1]);
			p += 2;
			while (p + 4 <= end && end <= data.Length)
			{
				int type = (data[p] << 8) | data[p + 1];
				int length = (data[p + 2] << 8) | data[p + 3];
				p += 4;
				if (type == 43 && length > 0)
				{
					int count = data[p] / 2;
					versions = new int[count];
					for (int i = 0; i < count; i++)
					{
						versions[i] = (data[p + 1 + 2 * i] << 8) | data[p + 2 + 2 * i];
					}
				}
				p += length;
			}
			position[0] = p;
		}

		public int[] E()
		{
			return versions;
		}
	}
}
