/*
 * Groups a string-keyed TimeToken map, a name list and the parse options; the constructor with no
 * arguments supplies a default ParseOptions.
 */
using System;

namespace DataAccess
{

internal class ParserContext {
	private KeyValueMap<String, TimeToken> tokens;
	private ParseOptions options;
	private ItemList2<String> names;

	public ParserContext()
		: this(new ParseOptions())
	{
	}

	public ParserContext(ParseOptions parseOptions)
	{
		this.tokens = new KeyValueMap<String, TimeToken>();
		this.names = new ItemList2<String>();
		this.options = parseOptions;
	}

}

}
