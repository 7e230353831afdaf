/*
 * Empty class declaring no members, so it adds no behaviour.
 */
namespace SqlFunctions
{
	class FormatterBase
	{
	}
}
