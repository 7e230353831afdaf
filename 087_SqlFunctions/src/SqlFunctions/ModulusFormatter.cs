/*
 * Three formatters that read the attribute value as a number or a date: the remainder of the value
 * divided by a parameter, the month number of a parsed date, and the product of the value with a
 * factor that defaults to 2. Numbers are read with StringUtil2.j, and results are written with
 * StringUtil2.gm or gN.
 */
using System;

namespace SqlFunctions {
  internal class ModulusFormatter : AttributeFormatterBase, TableLoader {

    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "(value)]' desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'><ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The number to divide the attribute value by.' required='true' /><output desc='The modulus of the attribute value divided by the specified parameter.'/></mirorel:info>";
    }

    public override String Format(String value, String[] args) {
      // Returns the modulus of the numeric attribute value divided by
      //  the specified parameter value.

      if (args.Length < 1) throw new ProviderException(StringUtil2.Qx(this), "You must set one parameter.");

      // The operands come from StringUtil2.j, with 0 and 1 as second arguments. C# double
      // remainder keeps the sign of the dividend, so -7 % 3 is -1 and 7.5 % 2 is 1.5. A divisor of
      // 0 gives NaN rather than an exception.
      return StringUtil2.gm(StringUtil2.j(value, 0d) % StringUtil2.j(args[0], 1d));
    }
  } // ModulusFormatter


	internal class MonthFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.vendor.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the month of the year.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Returns the month component expressed as a value between 1
			//  and 12 of the date represented by the attribute value.

			try {
				// Everything in the try block, parsing included, is wrapped so that any failure
				// surfaces as a ProviderException carrying StringUtil2.QA(ex).
				String inputFormat = null;
				if ((args != null) && (args.Length != 0)) {
					inputFormat = args[0];
				}
				// DateValue.Now() is the second argument to StringUtil2.s, together with the
				// optional input format, which stays null when no parameter exists.
				DateValue e = StringUtil2.s(value, DateValue.Now(), inputFormat);
				return StringUtil2.gN(e.GetMonth());
			}
			catch (Exception ex) { throw new ProviderException(StringUtil2.Qx(this), StringUtil2.QA(ex)); }
		}
	}


	internal class MultiplyFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "([value])]' desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'><ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Returns the result of multiplying the numeric attribute value
			//  with the specified value of the parameter.

			double z = StringUtil2.j(value, 0d);
			// The factor starts at 2.0 and is replaced only when a parameter exists. StringUtil2.j
			// also receives 2 as its second argument, so 5 with no parameter gives 10.
			double x = 2.0;

			if ((args != null) && (args.Length != 0)) {
				x = StringUtil2.j(args[0], 2d);
			}

			return StringUtil2.gm(z * x);

		}
	} // MultiplyFormatter
} // SqlFunctions
