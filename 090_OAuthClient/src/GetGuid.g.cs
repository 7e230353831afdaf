using System;

namespace OAuthClient{
  internal class GuidFormatter:SingleValueFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | guid([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/><output desc='The new GUID.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      bool includeSlashes=false;
      if(args!=null&&args.Length!=0)
        includeSlashes=StringUtil2.kd(args[0], false);
      
      String guid=StringUtil2.q();
      if(!includeSlashes)
        guid=guid.Replace("-", "");
      
      return guid;
    }
  }
}
