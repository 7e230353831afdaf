/*
 * Wraps an AsymmetricAlgorithm for RSA use: clearing, key import and hash signing go through a
 * cast to RsaImplementation. GetKeySize asks AlgorithmFactory and turns an AlgorithmException into
 * a CngException.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal sealed class RsaEngine
	{
		private System.Security.Cryptography.AsymmetricAlgorithm algorithm;

		private int keySize;

		internal RsaEngine(System.Security.Cryptography.AsymmetricAlgorithm algorithm, int keySize)
		{
			this.algorithm = algorithm;
			this.keySize = keySize;
		}

		public int GetKeySize()
		{
			try
			{
				return AlgorithmFactory.GetKeySize(algorithm);
			}
			catch (AlgorithmException ex)
			{
				throw new CngException(ex);
			}
		}

		public void Reset()
		{
			((RsaImplementation)(object)algorithm).Clear();
		}

		public void ImportParameters(System.Security.Cryptography.RSAParameters parameters)
		{
			((RsaImplementation)(object)algorithm).ImportKey(parameters);
		}

		public byte[] ComputeSignature(byte[] hash, string hashName, bool usePss, int saltLength)
		{
			return ((RsaImplementation)(object)algorithm).SignHash(hash, hashName, usePss, hashName, saltLength);
		}
	}
}
