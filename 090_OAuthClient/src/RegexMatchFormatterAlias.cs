/*
 * Gives RegexMatchFormatter's behavior a second class name and declares no members of its own.
 */
using MelmeTro;

namespace OAuthClient
{
    class RegexMatchFormatterAlias : RegexMatchFormatter
    {
    }
}
