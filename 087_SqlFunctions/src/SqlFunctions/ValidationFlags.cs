/*
 * Four public switches; HasErrors, HasWarnings and IsPersisted default to false, IsAllowed to
 * true.
 */
namespace SqlFunctions
{
	internal sealed class ValidationFlags
	{
		public bool HasErrors;

		public bool HasWarnings;

		public bool IsPersisted;

		public bool IsAllowed = true;

		public ValidationFlags()
		{
		}
	}
}
