/*
 * Subclass of FileNameFormatter that adds no members of its own.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class FileNameVariant : FileNameFormatter
	{
	}
}
