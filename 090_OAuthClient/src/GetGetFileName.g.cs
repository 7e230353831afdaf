using System.IO;

namespace OAuthClient{
  internal class FileNameFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the file name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The name of the file including the file extension.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(StringUtil2.Tk(value) || StringUtil2.cA(value))
        return "";
      
      return Path.GetFileName(value);
    }
  }
}
