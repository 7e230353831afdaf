using System;

namespace SqlFunctions
{
	/// <summary>
	/// The encoder component that CryptoHelpers.ConvertEncoding re-encodes a buffer with (from that caller): the
	/// data (n), the format code (P), encode (L) and the encoded bytes (d). The caller settles the codes: its formats 1 and 2
	/// give codes 1 and 8, and 8 is hex (ByteUtility's code, see there); 1, the other text form of binary output, is written
	/// as Base64. The constructor takes the listener and the owner, as the other components; neither is used.
	/// </summary>
	internal sealed partial class Asn1Writer
	{
		private byte[] data = new byte[0];

		private int format;

		private byte[] encoded = new byte[0];

		public Asn1Writer(object listener, object owner)
		{
		}

		// CryptoHelpers.ConvertEncoding: the data to encode, count bytes from offset
		public void n(byte[] value, int offset, int count)
		{
			this.data = new byte[count];
			Array.Copy(value, offset, this.data, 0, count);
		}

		// CryptoHelpers.ConvertEncoding: the format code, 1 Base64, 8 hex
		public void P(int code)
		{
			this.format = code;
		}

		// CryptoHelpers.ConvertEncoding: encodes the data in the format
		public void L()
		{
			if (this.format == 1)
			{
				this.encoded = ByteUtility.vL(Convert.ToBase64String(this.data));
				return;
			}
			this.encoded = ByteUtility.X(this.format, this.data, 0, this.data.Length, true);
		}

		// CryptoHelpers.ConvertEncoding: the encoded bytes
		public byte[] d()
		{
			return this.encoded;
		}
	}
}
