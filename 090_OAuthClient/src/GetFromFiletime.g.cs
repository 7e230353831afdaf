using System;

namespace OAuthClient{
  internal class FromFileTimeFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='The filetime converted to a valid datetime string.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      try {
        return StringUtil2.km(value, DateParser.E()).nQp((args!=null&&args.Length>0)?args[0]:null);
      } catch(Exception ex) {
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
      }
    }
  }
}
