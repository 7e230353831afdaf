using System.IO;

namespace OAuthClient{
  internal class DirectoryExistsFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      string ifExist=(args != null && args.Length != 0) ? args[0] : "true";
      string ifNotExist=(args != null && args.Length > 1) ? args[1] : "false";
      if(!StringUtil2.Tk(value)&&StringUtil2.cA(value)&&StringUtil2.cT(value))
        return ifExist;
      
      return ifNotExist;
    }
  }
}
