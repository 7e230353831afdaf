/*
 * Subclass of CurrentDateFormatter that adds no members of its own.
 */
namespace SqlFunctions
{
	class CurrencyFormatterVariant : CurrentDateFormatter
	{
	}
}
