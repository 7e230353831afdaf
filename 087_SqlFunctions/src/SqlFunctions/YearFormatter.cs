/*
 * Reads a date from the attribute value, using an optional input format, and returns its year as
 * text. Any failure is rethrown as a ProviderException built from Qx of this formatter and the
 * caught exception.
 */
using System;

namespace SqlFunctions {
      // Get the year component of the date represented by the attribute value.
  internal class YearFormatter : AttributeFormatterBase, TableLoader {
    public string Describe() {
      return
        "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "([inputformat])]' desc='Returns the year component of the date represented by the attribute value.'>" +
        "<ns prefix='Date'           name='http://www.vendor.example/formatters/date' />" +
        "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
        "<output desc='The year.'/>" +
                "</mirorel:info>";
        }

    public override string Format(string value, string[] parameters) {
      try {
        string input_format = null;
        if (parameters != null && parameters.Length > 0) 
          input_format = parameters[0];

        // The current date is passed along with the value and the format, which is null when no
        // parameter is given; gN turns the number from GetYear into the result.
        return StringUtil2.gN(StringUtil2.s(value, DateValue.Now(), input_format).GetYear());
      }
      catch (System.Exception e) {
        throw new ProviderException(StringUtil2.Qx(this), StringUtil2.QA(e));
      }
    }
  }
}
