/*
 * Splits text into pieces no longer than a width and joins them with a break string, cutting
 * either at fixed positions or at places matched by a regular expression. Parameters are read in
 * order as width, break, cut flag and expression, each with a default when absent. The break is
 * inserted only between pieces, and whatever remains at the end is appended last.
 */
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions {
        // Reformat a line of text to a specific box width using text wrapping.
  internal class WordWrapFormatter : AttributeFormatterBase, TableLoader {
   internal static byte[] CachedBytes;
    public string Describe() {
      return
        "<mirorel:info title='[rss:attr | wordwrap([integer_width][, break][, cut][, wrapexp])]' desc='Wraps a string to a given number of characters.'>" +
            "<ns prefix=String         name=http://www.vendor.example/formatters/string />" +
        "<input name='width' desc='The optional number of characters at which the string will be wrapped.' default='75'/>" +
        "<input name='break' desc='The optional break parameter to be used to break the line.' default='\\n' />" +
          "<input name='cut' desc='The optional boolean value that specifies whether to wrap the string at or before the specified width. Default is false.' default='false' values='true,false' />" +
          "<input name='wrapexp' desc='The optional regex expression to be used as a breakable characters.  Default is space.' default=' '/>" +
           "<output desc='Wraps a string to a given number of characters using a string break character.'/>" +
        "</mirorel:info>";
        }

    public override string Format(string value, string[] parameters) {
      int width = 75;
      string linebreak = StringUtil2.deb;
      bool cut = false;
      string wrapexp = " ";

      if (parameters != null) {
        if (parameters.Length > 0)
                    width = StringUtil2.z(parameters[0], width);

        if (parameters.Length > 1)
          linebreak = parameters[1];

        if (parameters.Length > 2)
          cut = StringUtil2.cS(parameters[2], cut);

        if (parameters.Length > 3)
          wrapexp = parameters[3];
      }
      
      // A width below 1 is raised to 1, so each pass of the loops removes at least one character.
      // Text no longer than the width, or an empty break string, returns the value unchanged.
      if (width < 1) width = 1;
      if (width >= value.Length) return value;
      if (StringUtil2.ge(linebreak)) return value;

      TextBuilder buffer = new TextBuilder();
      
      // With an empty expression the text is cut every width characters, so "abcdefg" at width 3
      // becomes "abc", "def" and finally "g" from the tail step.
      if (StringUtil2.ge(wrapexp)) {
        while (value.Length > width) {
          if (buffer.P() > 0)
             buffer.oS(linebreak);

          buffer.oS(StringHelper.e(value, 0, width)); 
          value = StringHelper.Y(value, width); // cut off where we split
        }
      }else{          
          Regex breaks = new Regex(wrapexp, RegexOptions.Compiled);
     
          while(value.Length > width) {
              int pos = -1;
              
              // Searches only the first width characters and keeps the last match, the latest
              // break point that still fits.
              Match m = breaks.Match(StringHelper.e(value, 0, width)); 
              while (m.Success) {
                  pos = m.Index;
                  m = m.NextMatch(); 
              }

              // A match at index 0 drops just that character and emits nothing, then the window is
              // searched again.
              if (pos == 0) {
                // first character is a break, skip it 
                  value = StringHelper.Y(value, 1);

              } else if (pos > 0) {
                  // break at found position
                  if (buffer.P() > 0)
                      buffer.oS(linebreak);
                      
                  buffer.oS(StringHelper.e(value, 0, pos));
                  // Skipping pos + 1 removes one character at the match. With width 5 and a space
                  // expression, "aa bb cc" yields "aa" and leaves "bb cc" for the tail step.
                  value = StringHelper.Y(value, pos + 1); // cut off where we split
                  
              } else if (cut) {
                  // nothing found at the start, cut
                  if (buffer.P() > 0)
                      buffer.oS(linebreak);
                      
                  buffer.oS(StringHelper.e(value, 0, width));
                  value = StringHelper.Y(value, width);  // cut length of width
                  
              } else {
                  // find forward from width 
                  m = breaks.Match(value);
                  pos = m.Success ? m.Index : -1;

                  // With no usable break point the loop stops, and the whole remainder, even if
                  // longer than width, is appended as one piece.
                  if (pos <= 0) // nothing found
                      break;
                      
                  if (buffer.P() > 0)
                      buffer.oS(linebreak);
                      
                  buffer.oS(StringHelper.e(value, 0, pos));
                  value = StringHelper.Y(value, pos + 1);  // cut off where we split
              }
          }
      }
      
      if (value.Length > 0) {
        if (buffer.P() > 0)
          buffer.oS(linebreak);
          
        buffer.oS(value);
      }

      return buffer.ToString();
    }
  }
}
