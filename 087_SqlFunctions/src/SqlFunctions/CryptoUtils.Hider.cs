// CryptoUtils.Hash is the hash of bytes by the algorithm's name (PkceHelper's S256 challenge: "SHA-256").
// Signature-only hider: CryptoUtils.s decrypts what the driver hides with a password (the "PASSWORD" cipher of
// PasswordProvider, and the default protection key of System.Data.EvdeFen.Connect.ForwardingAndSecureFiles.cs, read from a hidden text) and X is
// that cipher's other half; 088's twin is CryptoHashing.V/D (088_DataAccess/src/CryptoHashing.Hider.cs). Neither is
// written: they decode nothing and give their result's empty value, so what they hide stays unreadable (README, "Hidden
// strings left unreadable").
namespace SqlFunctions
{
	internal static partial class CryptoUtils
	{
		/// <summary>Signature only: decodes nothing, gives no bytes.</summary>
		public static byte[] s(string key, string data) { return new byte[0]; }

		/// <summary>Signature only: encodes nothing, gives an empty text.</summary>
		public static string X(string key, byte[] data) { return ""; }
	}
}
