using System;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	/// <summary>
	/// Holds a regular expression pattern and the options derived from its flags.
	/// </summary>
	internal class RegexPattern2 
	{
        private RegexOptions options = RegexOptions.None;
        private String pattern = "";

		public RegexPattern2(String pattern, int flags) 
		{
			// Set up any flags
			if ((flags & 1) == 1 ) {
				options |= RegexOptions.Singleline;
			} else if ((flags & 2) == 2 ) {
				options |= RegexOptions.Multiline;
			} 
			if ((flags & 4 ) == 4 ) {
				options |= RegexOptions.IgnoreCase;
			}
			// set up default flags
            options |= RegexOptions.CultureInvariant;

            this.pattern = pattern;
		}
	}
}
