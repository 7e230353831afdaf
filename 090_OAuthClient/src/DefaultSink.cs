/*
 * Declares an empty internal class that adds no members or behavior.
 */
namespace OAuthClient
{

	internal class DefaultSink : object
	{
	}

}
