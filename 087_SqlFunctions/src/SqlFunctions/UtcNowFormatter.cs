/*
 * Produces the current date and time as text, ignoring the attribute value entirely.
 */
using System;

namespace SqlFunctions {
      //// Format current date/timestamp
  internal class UtcNowFormatter : FormatterBase2, TableLoader {
    public string Describe() {
      // Unlike the other formatters, the title uses the lowercased Qx result.
      return
        "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this).ToLower() + "([outputformat])]' desc='Returns the current system UTC date and time.'>" +
        "<ns prefix='Date'           name=http://www.vendor.example/formatters/date />" +
        "<input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' />" +
        "<output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/>" +
        "</mirorel:info>";
        }

    public override string Format(string value, string[] parameters) {
      // The first parameter, or null when none is given, is the format handed to FormatInvariant
      // together with true. Any input gives the same output at a given moment.
      return DateValue.Now().FormatInvariant(parameters != null && parameters.Length > 0 ? parameters[0] : null, true);
    } 
  }
}
