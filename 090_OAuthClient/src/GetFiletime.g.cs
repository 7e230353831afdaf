using System;

namespace OAuthClient{
  internal class CurrentTimeFormatter:SingleValueFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() { 
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this).ToLower() + "()]' desc='Returns the date and time for the current system file time.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><output desc='Current system file time expressed as a date and time.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      return DateParser.E().nQp("file");
    }
  }
}
