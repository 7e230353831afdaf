namespace DataAccess
{
	/// <summary>ByteBuffer (DigestState) under the short names the JOSE and digest components call it by.</summary>
	internal partial class ByteBuffer
	{
		/// <summary>Appends the bytes: DigestProcessor.AppendInput, JwsVerifier's and JweEncryptor's payload and SecurityConfiguration's output gather their input with it.</summary>
		public void PQ(byte[] data) { AppendBytes(data); }

		/// <summary>The bytes held: DigestProcessor reads its gathered input with it into a MemoryInputStream.</summary>
		public byte[] i() { return ToArray(); }
	}
}
