namespace SqlFunctions
{
	/// <summary>
	/// A file by its path, as CryptoHelpers (and TransferCore, SymmetricCipher) use it (from the callers): whether
	/// the output file exists before it is overwritten (u()) and the input file's size for the progress (P()).
	/// </summary>
	internal sealed partial class JsonDocument
	{
		private readonly string path;

		public JsonDocument(string path) { this.path = path; }

		// CryptoHelpers.IsValid: whether the file exists
		public bool u() { return System.IO.File.Exists(this.path); }

		// CryptoHelpers.ParseInt64: the file's size in bytes
		public long P() { return new System.IO.FileInfo(this.path).Length; }
	}
}
