/*
 * Formatter that builds one HTML img tag per attribute value, each pointing at a meter chart URL.
 * Parameters are a label, a width and a height, defaulting to no label and 225 by 125.
 */
namespace DataAccess{
using System;
using System.Net;

	internal class GoogleMeter:IFormatter{
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'><ns prefix='Graphic'    name='http://www.formatters.example/formatters/graphics' /><input name='label'  desc='The optional chart label.' default='' /><input name='width'  desc='The optional width of the chart. Default is 400.' default='400' /><input name='height' desc='The optional height of the chart. Default is 600.' default='600' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></mirorel:info>";
		}

		public string Evaluate(string[] val, string[] pars) {
			string rv = "";
			string width="225";
			string height="125";

			if (pars.Length > 1) {
				width = pars[1];
			}
			
			if ( pars.Length > 2 ) {
				height = pars[2];
			}

			// With several values, the tags are concatenated with nothing between them.
			for ( var i = 0 ; i < val.Length ; i++ ) {
				var chlabel = val[i]+"%";
				// A label parameter applies to every value. Without it, each value is labelled
				// with itself plus "%", so "42" becomes "42%".
				if ( pars.Length != 0 ) {
					chlabel = pars[0];
				}

				rv += "<img src='";
				// Each query part is percent-encoded, with null treated as empty. The whole URL is
				// then HTML-encoded so its & separators stay valid inside the single-quoted src
				// attribute.
				rv += WebUtility.HtmlEncode("http://chart.apis.google.com/chart?chs="+Uri.EscapeDataString(width ?? "")+"x"+Uri.EscapeDataString(height ?? "")+"&cht=gom&chd=t:"+Uri.EscapeDataString(val[i] ?? "")+"&chl="+Uri.EscapeDataString(chlabel ?? ""));
				rv += "'>";
			}

			return rv;
		}
	}
}
