/*
 * Subclass of DirectoryNameFormatter that adds no members of its own.
 */
namespace SqlFunctions
{
	class DirectoryNameVariant : DirectoryNameFormatter
	{
	}
}
