using System.IO;

namespace OAuthClient{
  internal class FileSizeFormatter2:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the file size from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The size of the file.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(StringUtil2.Tk(value))
        return "";
      
      FileInfo fileInfo=new FileInfo(value);
      return string.Concat(fileInfo.Length);
    }
  }
}
