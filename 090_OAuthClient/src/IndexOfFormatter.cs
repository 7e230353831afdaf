/*
 * Implements INDEXOF by checking the argument count and handing the work to a shared
 * IndexOfFormatter2. The first argument is the text to search, and the remaining one or two
 * arguments become that formatter's parameter array.
 */
namespace OAuthClient {
	internal class IndexOfFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='INDEXOF(expressionToSearch, expressionToFind [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>"; }
		/// <summary>
		/// A single static instance is shared by every IndexOfFormatter and every call, so it keeps
		/// no per-call state of its own here.
		/// </summary>
		private static IndexOfFormatter2 indexOfFormatter = new IndexOfFormatter2(); 
		public override string Evaluate(string[] args) {
			if (args.Length < 2) {
				throw SqlErrors.Y(StringUtil2.Iq(this), "You must set at least two parameters.");
			}
			if (args.Length > 3) {
				throw SqlErrors.Y(StringUtil2.Iq(this), "You can set at most three parameters.");
			}
			// With two arguments only the search text is passed, so IndexOfFormatter2 applies its
			// own default start; with three, the start location follows it in the array.
			if (args.Length == 2) {
				return indexOfFormatter.Format(args[0], new string[] { args[1] } );
			}
			return indexOfFormatter.Format(args[0], new string[] { args[1], args[2] } );
		}
	}
}
