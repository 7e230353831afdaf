/*
 * Five public switches; IsCompressed, IsEncrypted and IsSigned default to false, IsTracked and
 * IsValidated to true.
 */
namespace SqlFunctions
{
	internal sealed class StorageFlags
	{
		public bool IsCompressed;

		public bool IsEncrypted;

		public bool IsSigned;

		public bool IsTracked = true;

		public bool IsValidated = true;

		public StorageFlags()
		{
		}
	}
}
