/*
 * Five small formatters: PSV escaping through StringUtil2.Qc, a random integer below a bound with
 * an alias that inherits it, random alphanumeric text, and a readable file size. Each random
 * formatter keeps one static Random that every call of that class shares.
 */
using System;

namespace SqlFunctions {
  internal class PsvEscapeFormatter : AttributeFormatterBase, TableLoader {


    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | psvescape()]' desc='Converts the attribute value to a PSV-escaped, single-line string.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><output desc='A PSV-escaped version of the attribute value.'/></mirorel:info>";
    }

    public override String Format(String value, String[] args) {
      // Parameters are ignored; all escaping happens in StringUtil2.Qc.
      return StringUtil2.Qc(value);
    }
  }

  /// <summary>
  /// RandomIntegerAlias adds nothing to RandomIntegerFormatter.
  /// </summary>
  internal class RandomIntegerAlias : RandomIntegerFormatter { }

	internal class RandomIntegerFormatter : FormatterBase2, TableLoader {

		/// <summary>
		/// Static, so every instance and call of this class draws from one sequence.
		/// </summary>
		private static Random random = new Random();

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'><ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' /><output desc='A random integer between 0 and the specified value.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Returns random integer between 0 and the parameter value

			int max = 100;
			if ((args != null) && (args.Length != 0)) {
				max = StringUtil2.z(args[0], 100);
			}

			// Random.Next(0, max) excludes max, so the default gives 0 to 99 and a max of 0 gives
			// 0. A negative max makes Next throw ArgumentOutOfRangeException.
			return StringUtil2.gN(random.Next(0, max));
		}
	} // RandomIntegerFormatter

	internal class RandomTextFormatter : FormatterBase2, TableLoader {

		private static Random random = new Random();

		public string GetHelp() {
			return "<mirorel:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'><ns prefix=Miscellaneous    name=http://www.vendor.example/formatters/misc /><input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/><output desc='The random text.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// returns random text for the specified amount of characters

			int count = 8;

			// The count is taken only when exactly one parameter is passed; two or more leave it
			// at 8.
			if ((args != null) && (args.Length == 1)) {
				try {
					count = StringUtil2.z(args[0], 8);
				}
				catch (Exception) {
				}
			}

			String text = "";
			for (int i = 0; i < count; i++) {
				// The character type depends on position. Even positions are digits, odd positions
				// divisible by 3 are uppercase, and other odd positions are lowercase. So 8
				// characters run digit, lower, digit, upper, digit, lower, digit, lower.
				if ((i % 2) == 0) {
					text += ((char) ('0' + random.Next(10))).ToString();
				}
				else if ((i % 3) == 0) {
					text += ((char) ('A' + random.Next(26))).ToString();
				}
				else {
					text += ((char) ('a' + random.Next(26))).ToString();
				}
			}

			return text;
		}
	}

	internal class FileSizeFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "([bytes])]' desc='Returns a readable, formatted size.'>  <input name='bytes' desc='The optional size in bytes.'/>  <output desc='The formatted size.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			String result = "";

			try {
				double size = double.Parse(value);
				// The thresholds are powers of 1024. For example, 1536 reaches the KB branch and
				// prints 1.5 KB, because "##.##" drops trailing zeros; the separator comes from
				// the current culture.
				if (size >= 1024 * 1024 * 1024) {
					result = String.Format("{0:##.##}", (size / (1024 * 1024 * 1024))) + " GB";
				}
				else if (size >= 1024 * 1024) {
					result = String.Format("{0:##.##}", (size / (1024 * 1024))) + " MB";
				}
				else if (size >= 1024) {
					result = String.Format("{0:##.##}", (size / (1024))) + " KB";
				}
				else {
					// Sizes below 1024 are rounded to whole bytes.
					result = String.Format("{0:##}", size) + " Bytes";
				}
			}
			catch (Exception ex) {
				// A value that double.Parse rejects is rethrown as a ProviderException with source
				// "GetFileSize" and the parse message.
				throw new ProviderException("GetFileSize", ex.Message);
			}
			return result;
		}
	}
}
