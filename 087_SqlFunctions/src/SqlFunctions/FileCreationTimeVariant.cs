/*
 * Subclass of FileCreationTimeFormatter that adds no members of its own.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class FileCreationTimeVariant : FileCreationTimeFormatter
	{
	}
}
