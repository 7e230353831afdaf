/*
 * Formatter that builds one HTML img tag per attribute value, each pointing at a chart URL that
 * encodes the value as a QR code. Parameters are width, height and character encoding, defaulting
 * to 150, 150 and "UTF-8".
 */
namespace DataAccess{
using System;
using System.Net;

	internal class GoogleQrCode:IFormatter{
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'><ns prefix='Graphic'    name='http://www.formatters.example/formatters/graphics' /><input name='width'  desc='The optional width of the output. Default is 400.' default='400' /><input name='height' desc='The optional height of the output. Default is 600.' default='600' /><input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></mirorel:info>";
		}

		public string Evaluate(string[] val, string[] pars) {
			var rv = "";
			string encoding = "UTF-8";
			string width="150";
			string height="150";

			// Parameters are positional: {"200"} changes only the width, and
			// {"200","300","ISO-8859-1"} sets all three.
			if ( pars.Length != 0 ) {
				width = pars[0];
			}
			
			if (pars.Length > 1) {
				height = pars[1];
			}
			
			if ( pars.Length > 2 ) {
				encoding = pars[2];
			}

			for ( var i = 0 ; i < val.Length ; i++ ) {
				rv += "<img src='";
				// Each query part is percent-encoded, with null treated as empty. The assembled
				// URL is then HTML-encoded for the single-quoted src attribute.
				rv += WebUtility.HtmlEncode("http://chart.apis.google.com/chart?chs="+Uri.EscapeDataString(width ?? "")+"x"+Uri.EscapeDataString(height ?? "")+"&cht=qr&chl="+Uri.EscapeDataString(val[i] ?? "")+"&choe="+Uri.EscapeDataString(encoding ?? ""));
				rv += "'>";
			}

			return rv;
		}
	}
}
