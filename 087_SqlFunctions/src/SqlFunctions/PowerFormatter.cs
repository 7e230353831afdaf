/*
 * Raises the numeric attribute value to a power taken from the parameter, defaulting to 2.
 */
using System;

namespace SqlFunctions {
  internal class PowerFormatter : AttributeFormatterBase, TableLoader {
    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "([value])]' desc='Returns the numeric attribute value raised to the power specified by the parameter value.'><ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' /><output desc='Result of raising the attribute value to the specified power.'/></mirorel:info>";
    }

    public override string Format(string value, string[] args) {

      double z = 2.0;
      if ((args != null) && (args.Length != 0)) {
        z = StringUtil2.j(args[0], 2.0);
      }

      // 3 with no parameter yields 9. Math.Pow returns NaN for a negative base with a fractional
      // exponent, so -8 raised to 0.5 yields NaN.
      return StringUtil2.gm(Math.Pow(StringUtil2.j(value, 0d), z));

    } // Format
  } // PowerFormatter
} // SqlFunctions
