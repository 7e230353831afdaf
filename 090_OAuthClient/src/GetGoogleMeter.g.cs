using System;

namespace OAuthClient{
  internal class GoogleMeterFormatter:MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'><ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' /><input name='label'  desc='The optional chart label.' default='' /><input name='width'  desc='The optional width of the chart. Default is 400.' default='400' /><input name='height' desc='The optional height of the chart. Default is 600.' default='600' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></mirorel:info>";
    }
  
    public string Format(string[] values, string[] args) {
      String result="";
      String width="225";
      String height="125";
      if(args.Length > 1)
        width=args[1];
      
      if(args.Length > 2)
        height=args[2];
      
      for(int i=0; i < values.Length; i++) {
        String label=values[i]+"%";
        if(args.Length != 0)
          label=args[0];
        
        result+="<img src='";
        result+=("http://chart.apis.google.com/chart?chs=" + width + "x" + height + "&cht=gom&chd=t:" + values[i] + "&chl=" + label);
        result+="'>";
      }
      
      return result;
    }
  }
}
