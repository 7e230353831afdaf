// Signature-only hider: CryptoHashing.V decrypts the strings that the driver hides (the embedded OAuth client id and
// secret of DataAccess.Wrappers.cs, OAuthRedirectHandler's protected data, FileUtilitiesOptions' key, ParserFCe's "PASSWORD"
// cipher) and D is that cipher's other half. Neither is written: they decode nothing and give their result's empty value,
// so what they hide stays unreadable (README, "Hidden strings left unreadable").
namespace DataAccess
{
	internal static partial class CryptoHashing
	{
		/// <summary>Signature only: decodes nothing, gives no bytes.</summary>
		public static byte[] V(string key, string data) { return new byte[0]; }

		/// <summary>Signature only: encodes nothing, gives an empty text.</summary>
		public static string D(string key, byte[] data) { return ""; }
	}
}
