/*
 * Declares a class with only a private constructor, so it cannot be instantiated.
 */
namespace DataAccess
{
	class StaticHelpers
	{
		private StaticHelpers()
		{
		}
	}
}
