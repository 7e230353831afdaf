using System;

namespace OAuthClient{
  internal class DayOfWeekFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() { 
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      try {
        string inputFormat=null;
        if(args!=null&&args.Length > 0)
          inputFormat=args[0];
        
        int dayIndex=(StringUtil2.Ec(value, DateParser.E(), inputFormat).Ec()-1);
        if(dayIndex < 0)
          dayIndex=6;
        
        switch(dayIndex) {
          case 0:
            return "Monday";
          case 1:
            return "Tuesday";
          case 2:
            return "Wednesday";
          case 3:
            return "Thursday";
          case 4:
            return "Friday";
          case 5:
            return "Saturday";
          case 6:
            return "Sunday";
          default:
            throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), "Unknown day of week.");
        }
      } catch(Exception ex) {
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
      }
    }
  }
}
