/*
 * Declares an empty internal class with no members at all.
 */
namespace OAuthClient
{
	internal class EmptyMarkerOne
	{
	}
}
