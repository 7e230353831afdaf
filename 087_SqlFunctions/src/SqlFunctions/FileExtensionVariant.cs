/*
 * Subclass of FileExtensionFormatter that adds no members of its own.
 */
namespace SqlFunctions
{
	class FileExtensionVariant : FileExtensionFormatter
	{
	}
}
