/*
 * Holds parsing switches that all start permissive, with an empty delimiter and empty lists of
 * ignored tokens and accepted formats.
 */
using System;

namespace DataAccess
{

internal class ParseOptions {
	public bool AllowWhiteSpace = true;

	public bool AllowInnerWhiteSpace = true;

	public bool AllowTrailingZeros = true;

	public bool AllowSign = true;

	public bool AllowFraction = true;

	public bool AllowExponent = true;

	public bool AllowEmpty = true;

	public bool AllowDefault = true;
	public String Delimiter = "";

	public String[] IgnoredTokens = new String[0];

	public String[] AcceptedFormats = new String[0];

	public bool AllowNull = true;
}

}
