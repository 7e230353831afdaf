namespace DataAccess
{
	internal partial class ByteBuffer2
	{
		/// <summary>k(text): whether the content is the text, byte for byte, read from its callers: OpenPgpUtil and
		/// ProtectedKeyImporter match an algorithm's name against "MD5", "SHA1", ... after E(); BlobFileSystem deletes every item
		/// listed under a prefix but the prefix itself, then the prefix; the other callers look a key up in a list.</summary>
		public bool k(string text) { return string.Equals(f(), text, System.StringComparison.Ordinal); }
	}
}
