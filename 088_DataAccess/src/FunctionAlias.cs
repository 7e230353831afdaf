/*
 * Inherits all CurrentDateFormatter behaviour unchanged and adds no members of its own.
 */
namespace DataAccess
{
	internal class FunctionAlias : CurrentDateFormatter
	{
	}
}
