using System.IO;

namespace OAuthClient{
  internal class FileExistsFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      string ifExist=(args != null && args.Length != 0) ? args[0] : "true";
      string ifNotExist=(args != null && args.Length > 1) ? args[1] : "false";
      if(!StringUtil2.Tk(value)&&StringUtil2.cT(value))
        return ifExist;
      
      return ifNotExist;
    }
  }
}
