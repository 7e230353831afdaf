/*
 * Groups an RSA public exponent with byte arrays for the key parts. Copying the struct copies the
 * array references, not the bytes they hold.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct RsaKey
	{
		public uint publicExponent;

		public byte[] modulus;

		public byte[] prime1;

		public byte[] prime2;

		public byte[] exponent1;

		public byte[] exponent2;

		public byte[] coefficient;

		public byte[] privateExponent;
	}
}
