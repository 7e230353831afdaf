/*
 * Adds no members, so it behaves exactly like IsDigits.
 */
namespace SqlFunctions 
{
	class IsDigitsVariant : IsDigits {

	}
}
