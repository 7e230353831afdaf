/*
 * Five public switches; IsDirty, IsNew and IsDeleted default to false, IsEnabled and IsVisible to
 * true.
 */
namespace SqlFunctions
{
	internal sealed class ExecutionFlags
	{
		public bool IsDirty;

		public bool IsNew;

		public bool IsDeleted;

		public bool IsEnabled = true;

		public bool IsVisible = true;

		public ExecutionFlags()
		{
		}
	}
}
