namespace DataAccess
{
	internal static partial class StringUtil2
	{
		/// <summary>Whether the bytes are one whole DER element (PfxCertificateStore.LoadStore decodes a store that is not as Base64 first).</summary>
		public static bool xO(byte[] data) { return Asn1Reader.GL(data); }

		/// <summary>The bytes that coded bytes stand for, by the kind numbers of V and M (1 Base64, 3 URL, 8 hex, 14 base64url): PfxCertificateStore decodes a Base64 store with U(1, ...), OpenPgpUtil and SshServer hex with U(8, ...).</summary>
		public static byte[] U(int kind, byte[] data) { return xu(V(kind, xh(data))); }
	}
}
