/*
 * Turns a date-bearing attribute value into its weekday as a number from 0 to 6. The date is read
 * with an optional input format, and any failure is rethrown as a ProviderException.
 */
using System;

namespace SqlFunctions {
        // Get the day of week as number where monday = 0...sunday = 6
  internal class DayOfWeekFormatter2 : AttributeFormatterBase, TableLoader {
        public string Describe() {
            return
                "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "([inputformat])]' desc='Returns the day of the week as an integer where Monday is 0 and Sunday is 6.'>" +
                "<ns prefix='Date'           name=http://www.vendor.example/formatters/date />" +

                "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
                "<output desc='The day of the week as an integer.' />" +
                "</mirorel:info>";
        }

    public override string Format(string value, string[] parameters) {
      try {
        string input_format = null;
        if (parameters != null && parameters.Length > 0) 
          input_format = parameters[0];

        // Shifts the weekday number down by one, so a day numbered 3 by GetDayOfWeek yields 2.
        int result = StringUtil2.s(value, DateValue.Now(), input_format).GetDayOfWeek() - 1;
        // A day numbered 0 by GetDayOfWeek would come out as -1, so it wraps to 6, the last slot.
        if (result < 0) result = 6;
        return StringUtil2.gN(result);
      }
      catch (System.Exception e) {
        throw new ProviderException(StringUtil2.Qx(this), StringUtil2.QA(e));
      }
    }
  }
}
