using System;
using System.IO;

namespace OAuthClient{
  internal class DirectoryNameFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The directory name.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(StringUtil2.Tk(value))
        return "";
      
      try {
        return StringUtil2.cE(value);
      } catch(Exception) {
        int separatorIndex=Math.Max(value.LastIndexOf("\\"), value.LastIndexOf("/"));
        String directory=value;
        if(separatorIndex >= 0)
          directory=StringHelper.S(value, 0, separatorIndex);
        
        if(directory.Equals("..") || directory.Equals("."))
          return "";
        
        return directory;
      }
    }
  }
}
