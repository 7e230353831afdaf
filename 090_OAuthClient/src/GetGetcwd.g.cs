using System.IO;

namespace OAuthClient{
  internal class CurrentDirectoryFormatter:MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The current working directory.'/></mirorel:info>";
    }
  
    public string Format(string[] values, string[] args) {
      try {
        return Directory.GetCurrentDirectory();
      } catch(IOException ex) {
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), "Could not get current directory: " + StringUtil2.wZ(ex));
      }
    }
  }
}
