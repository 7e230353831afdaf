namespace DataAccess
{
	internal partial class FileWriter
	{
		// 087's SecureFile.ReadFile (ProviderConnection's runtime settings file): the text of a file at a protection level
		public static string w(FileUtilitiesOptions options, string path, int level) { return ReadProtectedText(options, path, level); }
	}
}
