/*
 * Implements ISDATE by trying to parse the first argument as a date, with the optional second
 * argument as its format. It answers "1" when parsing succeeds and "0" when it fails.
 */
namespace OAuthClient {
	internal class IsDateFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='ISDATE(date, [date_format])' desc='Returns 1 if the value is a valid date, time, or datetime value; otherwise, 0.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req='true'/><input name='date_format' desc='The optional datetime format.' /><output desc='Returns 1 if the value is a valid date. Otherwise, 0.' xs:type='int'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length < 1) {
				throw SqlErrors.Y(StringUtil2.Iq(this), "At least one parameter is required.");
			}
			if (args.Length > 2) {
				throw SqlErrors.Y(StringUtil2.Iq(this), "You must set two parameters.");
			}
			string date = args[0];
			string format = "";
			if (args.Length > 1) {
				format = args[1];
			}
			// A null or empty date gives "0" before any parsing is tried.
			if (date == null || date.Length <= 0)
			{ return "0"; }
			string result = "0";
			// The parsed value is thrown away and only success matters, so any exception from
			// either parser turns into "0" instead of an error.
			try {
				// A null or empty format chooses DateParser.F, which takes no format; otherwise
				// the text must match the given format through DateParser.u.
				if (format != null && format.Length > 0) {
					DateParser.u(date, format);
				}
				else
				{ DateParser.F(date); }
				result = "1";
			}
			catch (System.Exception) {
				result = "0";
			}
			return result;
		}
	}
}
