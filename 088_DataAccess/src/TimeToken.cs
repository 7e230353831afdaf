/*
 * Wraps a token string and treats two tokens as equal when their texts match.
 */
using System;

namespace DataAccess
{

internal class TimeToken {
	private String text;
	
	public override bool Equals(Object other) {
		if (other == null) {
			return false;
		}

		return ((TimeToken)other).GetText().Equals(this.text);
	}
			
	public String GetText() {
		return text;
	}

	/// <summary>
	/// Matches hours 0 to 23, one- or two-digit minutes and seconds up to 59, and an optional
	/// fraction of one to eight digits, such as 9:05:30.25.
	/// </summary>
	private static PatternOptions timePattern = new PatternOptions("^(2[0-3]|[01]?[0-9]):([0-5]?[0-9]):([0-5]?[0-9])(\\.[0-9]{1,8})?$", 1);
	
	private static String[] numericFormats = {"UNIX", "UNIXMILIS", "UNIX_17", "TICKS", "FILETICKS"};
}

}
