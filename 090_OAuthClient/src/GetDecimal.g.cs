using System;
using System.Globalization;

namespace OAuthClient{
  internal class DecimalFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() { 
      return "<mirorel:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      int places=2;
      if(args!=null&&args.Length > 0)
        places=StringUtil2.kW(args[0], places);
      
      BigNumber number=FormatHelper.ParseDecimal(value, BigNumber.hnn);
      NumberFormatter formatter=NumberFormatter.Y(new CultureInfo("en-US", false));
      if(places >= 0) {
        formatter.c(places);
        formatter.k(places);
        number=number.P(number.N() + places, RoundingMode.M);
      }
      return formatter.t(number);
    }
  }
}
