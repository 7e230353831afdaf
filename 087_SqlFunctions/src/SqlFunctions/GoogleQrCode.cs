/*
 * Turns each attribute value into an HTML img tag pointing at a Google chart API QR code (cht=qr)
 * that encodes the value, and concatenates the tags. Both Evaluate entry points forward to
 * BuildQrImages. Parameters are positional: width, height, then output encoding, defaulting to
 * 150, 150 and UTF-8.
 */
using System;
using System.Security.Cryptography;
using System.Security;

namespace SqlFunctions 
{
	class GoogleQrCode : TableLoader {
		string TableLoader.Evaluate(string[] values, string[] parameters) { return BuildQrImages(values, parameters); }

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'><ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' /><input name='width'  desc='The optional width of the output. Default is 400.' default='400' /><input name='height' desc='The optional height of the output. Default is 600.' default='600' /><input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></mirorel:info>";
		}

		public string Evaluate(string[] values, string[] args) { return BuildQrImages(values, args); }
		public string BuildQrImages(string[] attrvals, string[] secondaryAttrVals) {
      string res = "";

			//If not specified, QR codes generated from Google are 150 x 150 pixels , and UTF-8 encoded
      string dataEncoding = "UTF-8";
			string width = "150"; 
      string height = "150";

      // Each parameter overrides its default only when it is present. Length is read directly, so
      // the array itself must not be null.
      if(secondaryAttrVals.Length != 0)
        width = secondaryAttrVals[0];
      if(secondaryAttrVals.Length > 1)
        height = secondaryAttrVals[1];
			if(secondaryAttrVals.Length > 2)
				dataEncoding = secondaryAttrVals[2];

      for (int i = 0; i < attrvals.Length; i++)
      {
			    // Every piece of the URL goes through Uri.EscapeDataString. For value 'a b' and
			    // width 200, the URL carries chs=200x150&cht=qr&chl=a%20b&choe=UTF-8.
			    res += "<img src='";
				  //construct URL to QR code passed from Google
				  res += "http://chart.apis.google.com/chart?" + "chs=" + Uri.EscapeDataString(width) + "x" + Uri.EscapeDataString(height) + "&cht=qr" + "&chl=" + Uri.EscapeDataString(attrvals[i] ?? "") + "&choe=" + Uri.EscapeDataString(dataEncoding);
					res += "'>";
      }
 
		return res;
    }

	}
}
