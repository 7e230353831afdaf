/*
 * Delegates escaping of the attribute value to StringUtil2.oJ without reading any parameters.
 */
using System;

namespace SqlFunctions {
  internal class JsonEscapeFormatter : AttributeFormatterBase, TableLoader {

    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><output desc='A JSON-escaped version of the attribute value.'/></mirorel:info>";
    }

    public override String Format(String value, String[] args) {

      // Anything passed in args is ignored; the value reaches StringUtil2.oJ as received.
      return StringUtil2.oJ(value);
    }
  } // JsonEscapeFormatter
} // SqlFunctions
