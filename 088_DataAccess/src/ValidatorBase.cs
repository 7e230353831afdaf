/*
 * Empty abstract base whose protected constructor lets only subclasses create it.
 */
namespace DataAccess
{
	internal abstract class ValidatorBase
	{
		protected ValidatorBase()
		{
		}
	}
}
