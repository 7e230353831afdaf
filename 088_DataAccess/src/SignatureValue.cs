namespace DataAccess
{
	// dao230's literal data packet (tag 11, RFC 4880 5.9): a format octet, the file name with its length octet, a 4-octet
	// date, then the data, which a signature of type 0 or 1 hashes (D the data, J its length)
	internal sealed class SignatureValue : ContainedPacket
	{
		public SignatureValue()
		{
			SetTag(11);
		}

		// the literal data
		public byte[] D()
		{
			byte[] data = new byte[J()];
			System.Array.Copy(GetEncoded(), DataOffset(), data, 0, data.Length);
			return data;
		}

		// its length
		public int J() { return GetEncodedLength() - DataOffset(); }

		private int DataOffset()
		{
			int length = GetEncodedLength();
			return length < 2 ? length : System.Math.Min(length, 2 + GetEncoded()[1] + 4);
		}
	}

	internal sealed partial class ByteBuffer2
	{
		// appends a number's text (dao230's description of a time in seconds)
		public void o(long value) { x(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	}
}
