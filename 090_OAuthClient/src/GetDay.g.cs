using System;

namespace OAuthClient{
  internal class DayOfMonthFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() { 
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the month.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      try {
        string inputFormat=null;
        if(args!=null&&args.Length > 0)
          inputFormat=args[0];
        
        return StringUtil2.TE(StringUtil2.Ec(value, DateParser.E(), inputFormat).Z());
      } catch(Exception ex) {
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
      }
    }
  }
}
