using System;

namespace OAuthClient{
  internal class LengthFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The number of characters.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(StringUtil2.Tk(value))
        return StringUtil2.TE(0);
      
      return StringUtil2.TE(value.Length);
    }
  }
}
