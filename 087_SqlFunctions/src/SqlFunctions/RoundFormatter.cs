/*
 * Rounds the numeric attribute value to a given number of decimal places, 2 by default, by scaling
 * by a power of ten, rounding, and scaling back.
 */
using System;

namespace SqlFunctions {
  internal class RoundFormatter : AttributeFormatterBase, TableLoader {
    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "([integer_value])]' desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'><ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The optional number of decimal places. Default is 2.' default='2' /><output desc='Result of rounding the attribute value to the specified number of decimal places.'/></mirorel:info>";
    }

    public override string Format(string value, string[] args) {
      // Returns the numeric attribute value rounded to a specified number of decimal places.

      int places = 2;
      if ((args != null) && (args.Length != 0)) {
        places = StringUtil2.z(args[0], 2);
      }

      // Math.Round rounds halves to even, so 0.125 at 2 places scales to 12.5, rounds to 12 and
      // returns 0.12; 3.14159 returns 3.14.
      return StringUtil2.gm(Math.Round(StringUtil2.j(value, 0d) * Math.Pow(10, places)) / Math.Pow(10, places));

    } // Format
  } // RoundFormatter
} // SqlFunctions
