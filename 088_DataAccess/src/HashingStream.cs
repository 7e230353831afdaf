using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// A stream that hands what is written to it on to another stream and hashes it on the way (the AS2 receiver's MIC:
	/// the payload is written to its MIME writer through it, then the hash of all of it is read): the hash algorithm by
	/// name, as CryptoFactory.i knows them ("sha1", "SHA-256", ...); Close closes the target and ends the hash, which
	/// GetHash then gives.
	/// </summary>
	internal sealed class HashingStream : DataStream
	{
		private readonly HashAlgorithm hash;

		private readonly DataStream target;

		private byte[] result;

		public HashingStream(string algorithm, DataStream target)
		{
			this.hash = CryptoFactory.i(algorithm);
			this.target = target;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			this.hash.TransformBlock(buffer, offset, count, null, 0);
			if (this.target != null)
			{
				this.target.Write(buffer, offset, count);
			}
		}

		public override void Close()
		{
			if (this.result == null)
			{
				this.hash.TransformFinalBlock(new byte[0], 0, 0);
				this.result = this.hash.Hash;
				this.hash.Dispose();
			}
			if (this.target != null)
			{
				this.target.Close();
			}
		}

		public byte[] GetHash() { return this.result; }
	}
}
