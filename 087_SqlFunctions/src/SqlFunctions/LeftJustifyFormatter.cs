using System;
using System.Linq;

namespace SqlFunctions {
	internal class LeftJustifyFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. The default is a space.' default=' ' /><output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Returns the attribute value left-justified in a string of length
			//  specified by the first parameter. Padding is done using the
			//  fillchar specified by the second parameter.
			//  JavaScript: ljust( integer_width[, character] )

			if (args.Length < 1) throw new ProviderException(StringUtil2.Qx(this), "You must set at least one parameter.");
			char fillChar = ' ';

			// Only the first character of the second argument is used, so "ab" pads with 'a'.
			if (args.Length > 1 && args[1].Length > 0)
				fillChar = args[1][0];
			int width = StringUtil2.z(args[0], 0);
			// The sign of the width picks the side. For "ab", width 5 gives "ab   " and width -5
			// gives "   ab".
			int l = System.Math.Abs(width);
			if (value.Length < l) {
				int m = l - value.Length;
				String padding = "";
				for (int i = 0; i < m; i++) {
					padding += fillChar.ToString();
				}
				if (width < 0)
					return padding + value;
				else
					return value + padding;
			}
			// A value already at least |width| long is returned unchanged and never truncated.
			return value;
		}
	} // LeftJustifyFormatter


	/// <summary>
	/// Indexes are 1-based from the left, and negative indexes count from the right.
	/// </summary>
	internal class SplitTokenFormatter : AttributeFormatterBase, TableLoader {
    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></mirorel:info>";
    }

    public override String Format(String value, String[] args) {
      // Splits the string represented by the attribute value
      //  into tokens delimited by the first parameter and
      //  returns the token at the index specified by the second
      //  parameter; counts from the left.
      //  JavaScript:  split( delimiter, integer_index)

      if (args.Length < 2) throw new ProviderException(StringUtil2.Qx(this), "You must set two parameters.");

      int index = StringUtil2.z(args[1], 1);
      // Index 0 never selects a token and always yields an empty string.
      if ((index == 0) || StringUtil2.ge(value)) // Who wants zeroth index?
        return "";

      String delimiter = StringUtil2.ge(args[0]) ? " " : args[0];

      String[] tokens = StringUtil2.ox(value, false, delimiter);
      int l = tokens.Length;

      // With tokens a, b, c: 2 gives "b", -1 gives "c", -3 gives "a", and 4 or -4 give an empty
      // string.
      if ((index >= 1) && (index <= l))
        index--;
      else
        if ((index < 0) && ((l + index) >= 0))
          index = l + index;
        else
          return "";

      return tokens[index];

    }
  } // SplitTokenFormatter
} // SqlFunctions
