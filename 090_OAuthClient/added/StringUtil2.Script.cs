using System;

namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>The line separator of the system, that generated code and messages put between lines.</summary>
		public static readonly string Q = Environment.NewLine;

		/// <summary>Replaces every match of a regular expression.</summary>
		public static string EL(string text, string pattern, string replacement) { return ReplaceAll(text, pattern, replacement); }
	}
}
