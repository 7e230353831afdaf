/*
 * Adds no members, so it behaves exactly like IsGreater.
 */
namespace SqlFunctions
{
	class IsGreaterVariant : IsGreater
	{
		
	}
}
