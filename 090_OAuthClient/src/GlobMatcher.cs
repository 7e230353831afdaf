using System;

namespace OAuthClient
{
	/// <summary>
	/// Wildcards: '*' any run, '?' one char, &lt;a-z&gt; a range; '^' is declared but not matched
	/// here.
	/// </summary>
	internal partial class GlobMatcher
	{	
		internal static char NegationChar = '^';
		internal static char RangeStartChar = '<';
		internal static char RangeEndChar = '>';

		public static bool IsMatchIgnoreCase(string text, string pattern) {
			return IsMatch(text.ToLower(), pattern.ToLower());
		}

		public static bool IsMatch(string t, string p) {
			int titer = 0;
			int piter = 0;

			for (;;) {
				// pattern iterator is end
				if (p.Length == piter)
					return titer == t.Length;

				// shortage text than pattern
				if (t.Length == titer && p[piter] != '*')
					return false;

				// WildCard character: '*'
				if (p[piter] == '*') {
					// move to next pattern string
					piter++;
					// if empty
					if (p.Length == piter) {
						// always with match
						return true;
					}
					// handle subsequence contents
					for (;;) {
						// Backtracks by trying the rest of the pattern at every later text
						// position, so many '*' can cost exponential time.
						if (IsMatch(t.Substring(titer), p.Substring(piter))) {
							// true with subsequence contents
							return true;
						}

						if (t.Length == titer)	// text is empty
							return false;

						++titer;
					}
				}

				// WildCard character : '?'
				if (p[piter] == '?') {
					piter++;
					titer++;
				}
				else if (p[piter] == RangeStartChar) {
					// for windows type, [a-zA-Z] --> <a-z><A-Z>
					++piter;

					for (;;) {
						if (p[piter] == RangeEndChar || p.Length == piter)
							return false;

						if (p[piter] == t[titer]) {
							break;
						}

						if (p[piter + 1] == '-') {
							if (p.Length <= piter + 2)
								return false;

							char end = p[piter + 2];
							 // Accepts ranges written either way round, so <z-a> matches like
							 // <a-z>.
							 if ((p[piter] <= t[titer] && end >= t[titer]) || (p[piter] >= t[titer] && end <= t[titer])) {
								break;
							}
							
							piter += 2;
						}

						++piter;
					}

					// Skips the remaining range items through the closing '>' once a character has
					// matched.
					while (p[piter] != RangeEndChar) {
						if (p.Length == piter) {
							--piter;
							break;
						}
						++piter;
					}

					++piter;
					++titer;
				}

				// not WildCard character: letter with general character
				else {
					if (p[piter] != t[titer]) {
						return false;
					}

					++piter;
					++titer;
				}
			}
		}
	}
}
