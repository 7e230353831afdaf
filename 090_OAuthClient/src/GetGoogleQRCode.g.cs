using System;

namespace OAuthClient{
  internal class GoogleQrCodeFormatter:MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'><ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' /><input name='width'  desc='The optional width of the output. Default is 400.' default='400' /><input name='height' desc='The optional height of the output. Default is 600.' default='600' /><input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></mirorel:info>";
    }
  
    public string Format(string[] values, string[] args) {
      String result="";
      String encoding="UTF-8";
      String width="150";
      String height="150";
      if(args.Length!=0)
        width=args[0];
      
      if(args.Length > 1)
        height=args[1];
      
      if(args.Length > 2)
        encoding=args[2];
      
      for(int i=0; i < values.Length; i++) {
        result+="<img src='";
        result+=("http://chart.apis.google.com/chart?chs=" + width + "x" + height + "&cht=qr&chl=" + values[i] + "&choe=" + encoding);
        result+="'>";
      }
      
      return result;
    }
  }
}
