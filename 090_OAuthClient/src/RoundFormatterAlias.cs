/*
 * Gives RoundFormatter2's behavior a second class name and declares no members of its own.
 */
namespace OAuthClient
{
    class RoundFormatterAlias : RoundFormatter2
    {
    }
}
