namespace SqlFunctions
{
	/// <summary>The names that DecryptingStream calls ZipCryptoKeys' members by, one line each: c the key stream byte, v a key update.</summary>
	internal sealed partial class ZipCryptoKeys
	{
		public byte c() { return GetKeyStreamByte(); }
		public void v(byte value) { UpdateKeys(value); }
	}
}
