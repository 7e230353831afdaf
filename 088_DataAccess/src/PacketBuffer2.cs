namespace DataAccess
{
	/// <summary>The QUIC buffer under the names TransportParameters (in Pop3Client.cs) encodes and decodes with, on PacketBuffer3's members.</summary>
	internal sealed partial class PacketBuffer2
	{
		// writes the bytes as they are (the 16-byte reset token, the grease value after its length)
		public void o(byte[] data) { WriteBytes(data); }

		// the bytes written (Encode's result)
		public byte[] V() { return ToArray(); }

		// the bytes left to read (Decode reads entries while any are left)
		public int q() { return GetRemaining(); }

		// reads count bytes (a connection id, the reset token, a skipped entry)
		public byte[] ix(int count) { return ReadBytes(count); }
	}
}
