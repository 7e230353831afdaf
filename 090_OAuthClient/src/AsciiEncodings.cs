/*
 * Keeps one static ASCII Encoding instance in a private field.
 */
using System.Text;

namespace OAuthClient
{
	internal class AsciiEncodings
	{
        private static readonly Encoding encoding = System.Text.Encoding.ASCII;
    }
}
