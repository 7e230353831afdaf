/*
 * Gives the protocol value, then an identifier and a strength for each of the cipher, the hash and
 * the exchange. The identifiers are ushort and the strengths are uint.
 */
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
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
