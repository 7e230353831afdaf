/*
 * Encodes an attribute value through cj, which its metadata calls XML encoding, with one optional
 * flag about surrounding whitespace.
 */
using System;

namespace SqlFunctions {
        // Convert a string to XML safe encoding.
      internal class XmlEncodeFormatter : AttributeFormatterBase, TableLoader {
    public string Describe() {
        return
        "<mirorel:info title='[rss:attr | xmlencode([encodesurroundingwhitespace])]' desc='Converts the attribute value to a XML encoded string.'>" +
        "<input name='encodesurroundingwhitespace' desc='The optional boolean value that specifies whether to escape surrounding whitespace. Default is true.' values='true, false' def='true' />" +
        "<ns prefix=String         name=http://www.vendor.example/formatters/string />" +
        "<output desc='The result of XML encoding.'/>" + 
        "</mirorel:info>";
        }

    public override string Format(string value, string[] parameters) {
      if (StringUtil2.ge(value)) return "";
      // The flag is true when no parameter is given. Otherwise cS reads the first parameter with
      // true as the fallback, so only a value cS reads as false turns it off.
      return StringUtil2.cj(value, parameters == null || parameters.Length == 0 || StringUtil2.cS(parameters[0], true));
    }
  }
}
