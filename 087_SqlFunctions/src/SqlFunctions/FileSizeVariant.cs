/*
 * Subclass of FileSizeFormatter2 that adds no members of its own.
 */
namespace SqlFunctions
{
	class FileSizeVariant : FileSizeFormatter2
	{
	}
}
