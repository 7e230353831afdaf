using System;

namespace OAuthClient{
  internal class DivideAlias:DivideFormatter{ 
  }
  internal class DivideFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() { 
      return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      BigNumber number=FormatHelper.ParseDecimal(value, BigNumber.hnn);
      BigNumber divisor=BigNumber.xy(2);
      if(args!=null&&args.Length!=0)
        divisor=FormatHelper.ParseDecimal(args[0], divisor);
      
      return FormatHelper.ToText(number.t(divisor, 10, RoundingMode.M));
    }
  }
}
