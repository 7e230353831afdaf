/*
 * Turns each attribute value into an HTML img tag whose source is a Google chart API gauge
 * (cht=gom) URL, and concatenates the tags with nothing between them. Both Evaluate entry points
 * hand their arrays to BuildMeterImages. Parameters are positional: label, width, height. When
 * width or height is absent, 225 by 125 is used.
 */
using System;
using System.Security.Cryptography;
using System.Security;

namespace SqlFunctions 
{
	class GoogleMeterChart : TableLoader {
		string TableLoader.Evaluate(string[] values, string[] parameters) { return BuildMeterImages(values, parameters); }

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'><ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' /><input name='label'  desc='The optional chart label.' default='' /><input name='width'  desc='The optional width of the chart. Default is 400.' default='400' /><input name='height' desc='The optional height of the chart. Default is 600.' default='600' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></mirorel:info>";
		}

		public string Evaluate(string[] values, string[] args) { return BuildMeterImages(values, args); }
		public string BuildMeterImages(string[] attrvals, string[] secondaryAttrVals) {
      string res = "";

			//If not specified, use 225 x 125 as a default size
      string width = "225";
      string height = "125";

      // Width is parameter 1 and height is parameter 2 because parameter 0 is the label. The args
      // array is read without a null check, so callers pass an array, possibly empty.
      if(secondaryAttrVals.Length > 1)
        width = secondaryAttrVals[1];
      if(secondaryAttrVals.Length > 2)
        height = secondaryAttrVals[2];

      for (int i = 0; i < attrvals.Length; i++)
      {
      	string label = attrvals[i] + "%";
      	// A given label, even an empty one, replaces the default value-plus-percent label on every
      	// image. For value 42 with no parameters, the URL ends
      	// chs=225x125&cht=gom&chd=t:42&chl=42%25.
      	if (secondaryAttrVals.Length != 0)
      		label = secondaryAttrVals[0];

				res += "<img src='";

				//construct URL to chart image passed from Google
				res += "http://chart.apis.google.com/chart?"  + "chs=" + Uri.EscapeDataString(width) + "x" + Uri.EscapeDataString(height) + "&cht=gom" + "&chd=t:" + Uri.EscapeDataString(attrvals[i] ?? "") + "&chl=" + Uri.EscapeDataString(label ?? "");

				res += "'>";
      }

			return res;
    }

	}
}
