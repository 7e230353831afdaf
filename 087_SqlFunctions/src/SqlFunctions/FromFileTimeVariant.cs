/*
 * Subclass of PathAbsolute that adds no members of its own.
 */
namespace SqlFunctions
{
	class FromFileTimeVariant : PathAbsolute
	{
	}
}
