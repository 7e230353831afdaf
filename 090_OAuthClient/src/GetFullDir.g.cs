using System.IO;

namespace OAuthClient{
  internal class AbsolutePathFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the absolute path for the specified path string.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The fully qualified location path.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(StringUtil2.Tk(value))
        return "";
      
      return StringUtil2.cf(PathResolver2.ResolvePath(value));
    }
  }
}
