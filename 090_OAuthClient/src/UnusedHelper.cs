/*
 * Declares an empty class with one parameterless constructor that does nothing.
 */
namespace OAuthClient
{
	internal class UnusedHelper
	{
		public UnusedHelper()
		{
		}
	}
}
