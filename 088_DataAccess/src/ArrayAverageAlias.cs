/*
 * Inherits all ArrayAverage behaviour unchanged and adds no members of its own.
 */
namespace DataAccess
{
	internal class ArrayAverageAlias : ArrayAverage
	{
	}
}
