using System;

namespace SqlFunctions
{
	/// <summary>
	/// The crypto components' data buffer (RsaSigner's input data and digest, RandomBytesGenerator's output, CryptoHelpers'
	/// ConvertEncoding source and target): bytes held in full, set, read and counted.
	/// </summary>
	internal sealed partial class ChunkBuffer
	{
		private byte[] data = new byte[0];

		// RsaSigner's and RandomBytesGenerator's Clear: empties the buffer
		public void Clear() { this.data = new byte[0]; }

		// RsaSigner.SetInputData/SetHashValue: holds a copy of the bytes (null empties)
		public void SetBytes(byte[] value) { this.data = value == null ? new byte[0] : (byte[])value.Clone(); }

		// CryptoHelpers.ConvertEncoding's m(bytes, count), RandomBytesGenerator's SetBytes(bytes, count): holds the first count bytes
		public void m(byte[] value, int count) { this.data = new byte[count]; Array.Copy(value, this.data, count); }

		public void SetBytes(byte[] value, int count) { m(value, count); }

		// RandomBytesGenerator.FillRandomBytes: the length changed, the bytes held kept up to it, zeros after
		public void Resize(int length) { Array.Resize(ref this.data, length); }

		// CryptoHelpers.ConvertEncoding's L(bytes): holds the bytes, as SetBytes
		public void L(byte[] value) { SetBytes(value); }

		// RsaSigner's Length(), CryptoHelpers' n(): the number of bytes held
		public int Length() { return this.data.Length; }

		public int n() { return this.data.Length; }

		// RsaSigner's and RandomBytesGenerator's ToArray(), CryptoHelpers' u(): a copy of the bytes held
		public byte[] ToArray() { return (byte[])this.data.Clone(); }

		public byte[] u() { return ToArray(); }
	}
}
