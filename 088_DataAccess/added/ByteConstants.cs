using System;

namespace DataAccess
{
	/// <summary>
	/// Constants and platform facts of the protocol components: the empty byte array (f), the line terminator as text
	/// (X) and as bytes (K), the platform's name (J, GetPlatformName) and its major version (l, getSSLType), which
	/// picks buffer sizes and TLS features.
	/// </summary>
	internal abstract class ByteConstants
	{
		public static readonly byte[] f = new byte[0];
		public static readonly string X = "\n";
		public static readonly byte[] K = new byte[] { (byte)'\n' };

		public static string J()
		{
			return System.Runtime.InteropServices.RuntimeInformation.OSDescription;
		}

		public static string GetPlatformName()
		{
			return J();
		}

		public static int l()
		{
			return Environment.OSVersion.Version.Major;
		}

		public static int getSSLType()
		{
			return l();
		}
	}
}
