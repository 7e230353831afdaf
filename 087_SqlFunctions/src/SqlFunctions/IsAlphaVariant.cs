/*
 * Adds no members, so it behaves exactly like IsAlpha.
 */
namespace SqlFunctions 
{
	class IsAlphaVariant : IsAlpha {

	}
}
