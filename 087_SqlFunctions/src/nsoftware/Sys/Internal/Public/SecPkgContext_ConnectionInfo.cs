/*
 * Default sequential packing pads each ushort out to four bytes, so the seven fields marshal to 28
 * bytes.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SecPkgContext_ConnectionInfo
	{
		public uint dwProtocol;

		public ushort aiCipher;

		public uint dwCipherStrength;

		public ushort aiHash;

		public uint dwHashStrength;

		public ushort aiExch;

		public uint dwExchStrength;
	}
}
