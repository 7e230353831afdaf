/*
 * Holds no members, and the private constructor prevents any instance.
 */
namespace DataAccess
{
	internal class Helpers
	{
		private Helpers()
		{
		}
	}
}
