/*
 * Five public switches; IsLocked and IsPending default to false, IsValid, IsReady and IsActive to
 * true.
 */
namespace SqlFunctions
{
	internal sealed class TransactionFlags
	{
		public bool IsLocked;

		public bool IsPending;

		public bool IsValid = true;

		public bool IsReady = true;

		public bool IsActive = true;

		public TransactionFlags()
		{
		}
	}
}
