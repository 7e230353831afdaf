using System;
using System.Security.Cryptography;

namespace DataAccess
{
	internal static partial class CryptoFactory
	{
		/// <summary>The unit SshTransport pads its packets to for a cipher: its block size, at least 8 (RFC 4253 6, as for a stream cipher such as arcfour).</summary>
		public static int g(ICryptoTransform cipher) { return Math.Max(8, cipher.InputBlockSize); }

		/// <summary>A MAC's length in bits (SshTransport divides it by 8 after its "-96" MACs).</summary>
		public static int D(KeyedHashAlgorithm mac) { return mac.HashSize; }
	}
}
