/*
 * Subclass of DivideFormatter that adds no members of its own.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class DivideVariant : DivideFormatter
	{
	}
}
