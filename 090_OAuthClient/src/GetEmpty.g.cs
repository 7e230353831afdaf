using System;

namespace OAuthClient{
  internal class EmptyValueFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() { 
      return "<mirorel:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value'      desc='The value that will be used if the attribute is empty.' required='true' /><output desc='The result of the empty comparison.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(args.Length < 1)
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), "You must set one parameter.");
      
      if(value.Length <= 0)
        return args[0];
      
      if(args.Length < 2)
        return value;
      
      return args[1];
    }
  }
}
