namespace SqlFunctions
{
	// CryptoUtils' hash by algorithm name, which PkceHelper.cs calls.
	internal static partial class CryptoUtils
	{
		/// <summary>The hash of the bytes by the algorithm's name (QueryRewriter.Mj: "SHA-256", PkceHelper's call).</summary>
		public static byte[] Hash(string algorithm, byte[] data) { return QueryRewriter.Mj(algorithm, data); }
	}
}
