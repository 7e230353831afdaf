namespace SqlFunctions
{
	// Back in the build with PkceHelper.cs (connect15), moved unchanged out of added/knot/Knot.tidy11.out.cs.
	internal static partial class CryptoUtils
	{
		/// <summary>The hash of the bytes by the algorithm's name (QueryRewriter.Mj: "SHA-256", PkceHelper's call).</summary>
		public static byte[] Hash(string algorithm, byte[] data) { return QueryRewriter.Mj(algorithm, data); }
	}
}
