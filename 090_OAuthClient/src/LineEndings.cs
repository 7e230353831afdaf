/*
 * Exposes the platform newline sequence as a public, writable static field.
 */
using System;
namespace OAuthClient
{
	internal class LineEndings
	{
        public static string NewLine = Environment.NewLine;
    }
} //class LineEndings
