using System;

namespace SqlFunctions
{
	/// <summary>ByteBuffer's byte setters and readers that CryptoHelpers and RsaSigner call (from the callers).</summary>
	internal sealed partial class ByteBuffer
	{
		// RsaSigner.SetSignature/SetInputData, CryptoHelpers.FillRandomBuffer's v(bytes): holds a copy of the bytes
		public void SetBytes(byte[] value) { SetBytes(value, value == null ? 0 : value.Length); }

		// RsaSigner.ComputeDigest, CryptoHelpers.HashChunk's G(bytes, count): holds the first count bytes
		public void SetBytes(byte[] value, int count)
		{
			Clear();
			EnsureCapacity(count);
			if (count > 0)
			{
				Buffer.BlockCopy(value, 0, data, 0, count);
			}
			length = count;
		}

		public void v(byte[] value) { SetBytes(value); }

		// HashComputer.GetHash's CopyFrom(bytes, count): as SetBytes
		public void CopyFrom(byte[] value, int count) { SetBytes(value, count); }

		public void G(byte[] value, int count) { SetBytes(value, count); }

		// CryptoHelpers.StoreEncodedBlock's Q(text): holds the text, as SetString
		public void Q(string text) { SetString(text); }
	}
}
