/*
 * Adds no members, so it behaves exactly like IsAlphaNum.
 */
namespace SqlFunctions 
{
	class IsAlphaNumVariant : IsAlphaNum {
	}
}
