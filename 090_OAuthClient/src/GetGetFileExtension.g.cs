using System.IO;

namespace OAuthClient{
  internal class FileExtensionFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the file extension from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc=\"\"The extension of the file; i.e., '.htm'.\"\"/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(StringUtil2.Tk(value))
        return "";
      
      return Path.GetExtension(value);
    }
  }
}
