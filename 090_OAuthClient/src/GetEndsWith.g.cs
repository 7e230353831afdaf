using System;

namespace OAuthClient{
  internal class EndsWithFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() { 
      return "<mirorel:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the end.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(args.Length < 1)
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
      
      string ifTrue=(args != null && args.Length > 1) ? args[1] : "true";
      string ifFalse=(args != null && args.Length > 2) ? args[2] : "false";
      if(!value.EndsWith(args[0]))
        return ifFalse;
      
      return ifTrue;
    }
  }
}
