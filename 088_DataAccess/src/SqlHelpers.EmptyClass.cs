/*
 * Holder type that cannot be instantiated, because its only constructor is private.
 */
namespace DataAccess
{
	internal class SqlHelpers
	{
		private SqlHelpers()
		{
		}
	}
}
