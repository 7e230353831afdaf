/*
 * Holds a regular expression and the RegexOptions built from a bit mask. Match runs the expression
 * over a whole string and wraps every match in a PatternMatch cursor.
 */
using SqlFunctions;
using System.Text.RegularExpressions;

namespace SqlFunctions {
internal sealed partial class AttributeRegex {
	private RegexOptions options;
	private string pattern = "";

	public AttributeRegex(string a) : this(a, 0) {
	}

	/// <summary>
	/// Bit 1 selects Singleline, and bit 2 selects Multiline only when bit 1 is clear. Bit 4 adds
	/// IgnoreCase, and CultureInvariant is always added. For example, b = 7 gives Singleline,
	/// IgnoreCase and CultureInvariant.
	/// </summary>
	public AttributeRegex(string a, int b) {
		this.options = RegexOptions.None;
		if ((b & 1) == 1) {
			this.options |= RegexOptions.Singleline;
		} else if ((b & 2) == 2) {
			this.options |= RegexOptions.Multiline;
		}
		if ((b & 4) == 4) {
			this.options |= RegexOptions.IgnoreCase;
		}
		this.options |= RegexOptions.CultureInvariant;
		this.pattern = a;
	}

	public PatternMatch Match(string a) {
		return new PatternMatch(a, Regex.Matches(a, this.pattern, this.options));
	}
}
}
