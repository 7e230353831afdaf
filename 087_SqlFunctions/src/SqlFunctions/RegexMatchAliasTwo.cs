/*
 * Declares RegexMatchAliasTwo, another unchanged subclass of RegexMatchFormatter.
 */
namespace SqlFunctions {
	internal class RegexMatchAliasTwo : RegexMatchFormatter { }
} // SqlFunctions
