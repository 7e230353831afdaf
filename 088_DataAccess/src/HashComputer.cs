/*
 * Computes message digests either in a single call (ComputeHash, ComputeSha1) or incrementally.
 * For incremental use, the constructor gets a HashAlgorithm from CryptoFactory and initializes it,
 * Update and UpdateRange feed bytes, and Finish closes the computation and returns Algorithm.Hash.
 * The incremental steps rewrap CryptographicException as EdiException.
 */
using System;
using System.Security.Cryptography;

namespace DataAccess
{
	internal sealed class HashComputer
	{
		internal HashAlgorithm Algorithm;
		public static byte[] ComputeSha1(byte[] data)
		{
			// Any failure gives an empty array rather than an exception.
			byte[] hash = new byte[0];
			try
			{
				hash = ComputeHash("sha1", data);
			}
			catch (Exception)
			{
			}
			return hash;
		}

		// One-shot - non-streaming operation
		public static byte[] ComputeHash(string algorithm, byte[] data)
		{
			// A null or empty name gives null. Otherwise, the name is upper-cased with the
			// invariant culture before being passed on (sha1 becomes SHA1), so the MD check below
			// ignores the caller's casing.
			if (algorithm == null || algorithm.Length <= 0)
			{
				return null;
			}
			algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			// When EmptyBytes.hmp is set, any name beginning with MD is refused.
			if (EmptyBytes.hmp && algorithm.StartsWith("MD", StringComparison.Ordinal))
			{
				throw new CryptographicException("Hash algorithm \"" + algorithm + "\" is not supported in FIPS compliance mode.");
			}
			return CryptoFactory.Le(algorithm, data);
		}
		public HashComputer(string algorithm)
		{
			this.Algorithm = CryptoFactory.i(algorithm);
			this.Initialize();
		}

		// Initialize algorithm
		public void Initialize()
		{
			try
			{
				this.Algorithm.Initialize();
			}
			catch (CryptographicException ex)
			{
				throw new EdiException(ex);
			}
		}

		// Update #1 method - entire array
		public void Update(byte[] data)
		{
			try
			{
				// The output range is the input range itself; HashAlgorithm copies input to
				// output, so data ends up unchanged.
				this.Algorithm.TransformBlock(data, 0, data.Length, data, 0);
			}
			catch (CryptographicException ex)
			{
				throw new EdiException(ex);
			}
		}

		// Update #2 method - array segments
		public void UpdateRange(byte[] data, int offset, int count)
		{
			try
			{
				this.Algorithm.TransformBlock(data, offset, count, data, offset);
			}
			catch (CryptographicException ex)
			{
				throw new EdiException(ex);
			}
		}

		// Finalize method
		public byte[] Finish()
		{
			try
			{
				// The empty final block ends the computation after all Update calls; Hash is read
				// only after this call.
				byte[] empty = new byte[0];
				this.Algorithm.TransformFinalBlock(empty, 0, 0);
				return this.Algorithm.Hash;
			}
			catch (CryptographicException ex)
			{
				throw new EdiException(ex);
			}
		}
	}
}
