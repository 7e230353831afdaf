namespace DataAccess
{
	/// <summary>
	/// Holds a UTF-8 encoding with no BOM, so writers emit no EF BB BF preamble.
	/// </summary>
	internal class Utf8Holder
	{
		/// <summary>A UTF-8 encoding without byte order mark.</summary>
		private static readonly System.Text.Encoding DefaultEncoding = new System.Text.UTF8Encoding(false);
	}
}
