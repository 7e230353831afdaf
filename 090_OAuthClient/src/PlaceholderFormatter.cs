/*
 * Adds no members; all behavior comes from SplitFormatter.
 */
namespace OAuthClient
{
	internal class PlaceholderFormatter : SplitFormatter
	{
	}
}
