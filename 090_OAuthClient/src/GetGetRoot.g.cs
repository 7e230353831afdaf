using System.IO;

namespace OAuthClient{
  internal class RootDirectoryFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the root directory for the specified path string.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The root directory path.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(StringUtil2.Tk(value))
        return "";
      
      return StringUtil2.cL(value);
    }
  }
}
