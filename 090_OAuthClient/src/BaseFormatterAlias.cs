/*
 * Gives SubtractFormatter's behavior a second class name and declares no members of its own.
 */
namespace OAuthClient
{
    class BaseFormatterAlias : SubtractFormatter
    {
    }
}
