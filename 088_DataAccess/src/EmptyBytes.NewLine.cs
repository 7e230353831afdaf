namespace DataAccess
{
	internal partial class EmptyBytes
	{
		// The text line end (CR LF, as the bytes hml): EncryptedEdiWriter ends each status line of its log file with it.
		public const string NewLine = "\r\n";
	}
}
