/*
 * Passes the attribute value through oQ, which its own metadata calls XML decoding, and takes no
 * parameters.
 */
using System;

namespace SqlFunctions {
      internal class XmlDecodeFormatter : AttributeFormatterBase, TableLoader {
  public string Describe() {
    return
      "<mirorel:info title = '[rss:attr | xmldecode()]' desc='Converts the attribute value to a XML decoded string.'>" +
      "<ns prefix=String         name=http://www.vendor.example/formatters/string />" +
            "<output desc='The result of XML decoding.'/>" + 
            "</mirorel:info>";
        }
        
    public override string Format(string value, string[] parameters) {
      // A value that ge reports yields an empty string, so oQ is never called with it.
      if (StringUtil2.ge(value)) return "";
      return StringUtil2.oQ(value);
    }
  }
}
