/*
 * Holds plain public fields that describe one cache entry, such as its name, path, size,
 * modification ticks, type and checksum, with no behavior of its own.
 */
namespace SqlFunctions {
	internal sealed class CacheEntryInfo {
		public CacheEntryInfo() {
		}

		public string Name;
		public string FilePath;
		public long SizeBytes;
		public long ModifiedTicks;
		public string MimeType;
		public string Category;
		public string Author;
		public string Revision;
		public string Checksum;
	}
}
