using System.IO;

namespace OAuthClient{
  internal class FileLastWriteTimeFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the last modification time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The last modification time of a file.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      if(StringUtil2.Tk(value))
        return "";
      
      FileInfo fileInfo=new FileInfo(value);
      return new DateParser(fileInfo.LastWriteTime).nQp("s");
    }
  }
}
