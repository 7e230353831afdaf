// Hashing and lookup helpers of the OData driver: ComputeHash gives the
// digest of bytes by algorithm name; HashLink is the column mapping that IColumnMapper hands over.
using System.Security.Cryptography;

namespace ODataProvider {
    internal static partial class HashUtil {
        internal sealed class HashLink {
        }

        /// <summary>The digest of the data with the algorithm (MD5, SHA-1, SHA-256, SHA-384, SHA-512).</summary>
        public static byte[] ComputeHash(string algorithm, byte[] data) {
            switch (algorithm.Replace("-", "").ToUpperInvariant()) {
                case "MD5": return MD5.HashData(data);
                case "SHA1": return SHA1.HashData(data);
                case "SHA256": return SHA256.HashData(data);
                case "SHA384": return SHA384.HashData(data);
                case "SHA512": return SHA512.HashData(data);
                default: throw new CryptographicException("Unknown hash algorithm: " + algorithm);
            }
        }
    }
}
