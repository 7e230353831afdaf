using System;

namespace OAuthClient{
  internal class EqualsFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' /><input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      string ifEquals="true";
      string ifNotEquals="false";
      if(args.Length < 1)
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
      
      if(args.Length > 1)
        ifEquals=args[1];
      
      if(args.Length > 2)
        ifNotEquals=args[2];
      
      if(!value.Equals(args[0]))
        return ifNotEquals;
      
      return ifEquals;
    }
  }
}
