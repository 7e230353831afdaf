/*
 * Joins an array of attribute values into one string, with a separator (a single space by default)
 * placed only between neighbouring values. Unlike most formatters here, it implements IFormatter
 * directly through Implode instead of overriding Format.
 */
using System;
using System.Text;
namespace DataAccess {
	internal class ImplodeFormatter : IFormatter {
		public string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='separator' desc='The optional separator.' default=' ' />" + "<output desc='All the values of the attribute concatenated using the separator.'/>" + ".'" + "</mirorel:info>";
		}
		public string Implode(string[] values, string[] parameters) {
			var separator = " ";
			// A null array is rejected with a ProviderException, while an empty array yields an
			// empty string.
			if (values == null) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "The attribute must exist for it to be exploded.");
			}
			if (parameters != null && parameters.Length > 0) {
				separator = parameters[0];
			}
			var stringBuilder = new StringBuilder();
			// The separator goes before every element but the first, so ["a","b","c"] with ","
			// gives "a,b,c" with no trailing separator.
			for (var i = 0; i < values.Length; i++) {
				if (i != 0) {
					stringBuilder.Append(separator);
				}
				stringBuilder.Append(values[i]);
			}
			return stringBuilder.ToString();
		}
	}
}
