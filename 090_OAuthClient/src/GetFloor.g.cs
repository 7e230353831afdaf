using System;

namespace OAuthClient{
  internal class FloorFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
  		return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The largest integer greater than or equal to the specified attribute value.'/></mirorel:info>";
    }

   
    public override string Format(string value, string[] args) {
      BigNumber number=FormatHelper.ParseDecimal(value, BigNumber.hnn);
      return FormatHelper.ToText(number.P(number.N(), RoundingMode.b));
    }
  }
}
