/*
 * Gives RegexMatchFormatter's behavior another class name and declares no members of its own.
 */
using MelmeTro;

namespace OAuthClient
{
    class RegexMatchFormatterAliasB : RegexMatchFormatter
    {
    }
}
