namespace DataAccess
{
	/// <summary>ByteBuffer2 under the short names ProtectedKeyImporter calls it by (ga14l).</summary>
	internal partial class ByteBuffer2
	{
		/// <summary>The byte at an index: ImportKeyBytes tests the decrypted key's opening brackets.</summary>
		public byte qu(int index) { return M()[index]; }

		/// <summary>Whether the content is the text: SetKeyElement's ECC flags element ("djb-tweak"), which it sets with M(text).</summary>
		public bool ui(string text) { return k(text); }

		/// <summary>Keeps the first count bytes: DecryptProtectedSecret cuts the checksum off the end of the output.</summary>
		public void qq(int count) { h(0, count); }
	}
}
