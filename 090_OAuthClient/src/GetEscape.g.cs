using System;

namespace OAuthClient{
  internal class EscapeCharacterFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(args.Length < 2)
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), "You passed an incorrect number of arguments to " + StringUtil2.Iq(this));
      
      if(args[0].Length <= 0 || args[1].Length <= 0)
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), "You passed incorrect arguments to " + StringUtil2.Iq(this));
      
      String result="";
      char toEscape=args[0][0];
      char escapeWith=args[1][0];
      for(int i=0; i < value.Length; i++) {
        if(value[i] == toEscape) {
          if(i + 1 < value.Length) {
            if(value[i + 1] != toEscape) {
              result+=(escapeWith).ToString();
              result+=(value[i]).ToString();
            }else {
              result+=(value[i]).ToString();
              i++;
            }
            
          }else {
            result+=(escapeWith).ToString();
            result+=(value[i]).ToString();
          }
          
        }else {
          result+=(value[i]).ToString();
        }
        
      }
      
      return result;
    }
  }
}
