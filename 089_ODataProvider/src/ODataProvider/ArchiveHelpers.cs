// What LzwDecoder (a Unix compress .Z stream) and Pbkdf2Generator (JarEntry.cs) call, like their twins at the same places.
// ICommandBase (src/ODataProvider/Interfaces.cs) got the word partial.
namespace ODataProvider {
	internal partial interface ICommandBase {
		/// <summary>The progress of an archive operation: the bytes just written, the entry's name, the bytes read and the
		/// percent (LzwDecoder and ArchiveProcessor.NotifyProgress; 088's IArchiveEventSink.OnDataProgress).</summary>
		void GM(byte[] data, string entryName, long position, int percent);
	}

	internal static partial class RandomBytes {
		/// <summary>The HMAC of data under a key, by the algorithm's name (Pbkdf2Generator.Hmac: "hmacsha1").</summary>
		public static byte[] A(string algorithm, byte[] key, byte[] data) {
			using (System.Security.Cryptography.HMAC hmac = (System.Security.Cryptography.HMAC)System.Security.Cryptography.CryptoConfig.CreateFromName(algorithm)) {
				hmac.Key = key;
				return hmac.ComputeHash(data);
			}
		}
	}
}
