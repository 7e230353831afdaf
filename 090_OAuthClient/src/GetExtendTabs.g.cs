using System;

namespace OAuthClient{
  internal class ExtendTabsFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      int width=8;
      if(args!=null&&args.Length > 0)
        width=StringUtil2.kW(args[0], 8);
      
      String spaces="";
      for(int i=0; i < width; i++) {
        spaces+=" ";
      }
      
      return value.Replace("\t", spaces);
    }
  }
}
