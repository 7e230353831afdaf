/*
 * Wraps a regular-expression pattern together with options built from an integer of flag bits. It
 * offers a yes/no test and a match collection wrapped in EntryInfo. A static helper builds a
 * default matcher and returns the text unchanged when Success() is false.
 */
using System;
using System.Text.RegularExpressions;

namespace DataAccess
{
    internal sealed class PatternMatcher
    {
        /// <summary>
        /// Flag bits for the options argument, combined with bitwise OR; for example, 5 means
        /// single-line plus case-insensitive.
        /// </summary>
        private const int SINGLELINE = 1;
        private const int MULTILINE = 2;
        private const int CASE_INSENSITIVE = 4;

        private RegexOptions _options;

        public PatternMatcher(String pattern) : this(pattern, 0) { }
        private String _pattern = "";

        public PatternMatcher(String pattern, int options)
        {
            _options = RegexOptions.None;
            // Single-line takes precedence, so options 3 yields only RegexOptions.Singleline.
            if ((options & SINGLELINE) == SINGLELINE)
            {
                _options |= RegexOptions.Singleline;
            }
            else if ((options & MULTILINE) == MULTILINE)
            {
                _options |= RegexOptions.Multiline;
            }

            if ((options & CASE_INSENSITIVE) == CASE_INSENSITIVE)
            {
                _options |= RegexOptions.IgnoreCase;
            }

            // Added in every case, so case-insensitive matching does not vary with the current
            // culture.
            _options |= RegexOptions.CultureInvariant;
            _pattern = pattern;
        }

        public Boolean HasMatch(String text)
        {
            return Regex.IsMatch(text, _pattern, _options);
        }

        public EntryInfo FindMatches(String text)
        {
            return new EntryInfo(text, Regex.Matches(text, _pattern, _options));
        }

        public static String ReplaceMatches(String text, String pattern, String replace)
        {
            // The one-argument constructor passes 0, so matching is case-sensitive with only
            // CultureInvariant set.
            PatternMatcher regex = new PatternMatcher(pattern);
            EntryInfo match = regex.FindMatches(text);

            if (!match.Success())
            {
                return text;
            }

            return match.ReplaceText(replace);
        }
    }
}
