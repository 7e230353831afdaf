using System;

namespace OAuthClient{
  internal class DefaultValueFormatter:SingleValueFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() { 
      return "<mirorel:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      string existsValue=(args.Length < 2 ? value : args[1]);
      if(value == null) {
        if(args.Length >= 1)
          return args[0];
        
        return "";
      }
      return existsValue;
    }
  }
}
