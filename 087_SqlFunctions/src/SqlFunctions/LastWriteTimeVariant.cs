/*
 * Subclass of FileLastWriteTimeFormatter that adds no members of its own.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class LastWriteTimeVariant : FileLastWriteTimeFormatter
	{
	}
}
