/*
 * Subclass of IndexOfFormatter that adds no members of its own.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class FileTimeVariant : IndexOfFormatter
	{
	}
}
