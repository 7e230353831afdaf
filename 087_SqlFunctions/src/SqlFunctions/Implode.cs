/*
 * Joins all values of a multi-valued attribute into one string with a separator between
 * neighbours. Both Evaluate entry points forward to JoinValues.
 */
using System;


namespace SqlFunctions {

	/// <summary>
	/// Implodes multiple values an attribute to a string.
	/// </summary>
	class Implode : TableLoader {
		string TableLoader.Evaluate(string[] values, string[] parameters) { return JoinValues(values, parameters); }

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='separator' desc='The optional separator.' default=' ' /><output desc='All the values of the attribute concatenated using the separator.'/>.'</mirorel:info>";
		}

		public string Evaluate(string[] values, string[] args) { return JoinValues(values, args); }
		public string JoinValues(string[] attrvals, string[] secondaryAttrVals) {
			var separator = " ";

			// A null value array raises a ProviderException, while an empty array yields an empty
			// string.
			if (attrvals==null) {
				throw new ProviderException(StringUtil2.GetFormatterName(this), "The attribute must exist for it to be exploded.");
			}

			if (secondaryAttrVals != null && secondaryAttrVals.Length > 0) {
				separator = secondaryAttrVals[0];
			}

			TextBuilder sb = new TextBuilder();

			for (int i=0; i<attrvals.Length; i++) {
				// The separator goes before every value except the first, so ["a","b","c"] with
				// "," gives a,b,c. Without parameters the separator is one space, and an empty
				// first parameter joins the values with nothing.
				if (i!=0) sb.Append(separator);
				sb.Append(attrvals[i]);
			}

			return sb.ToString();

		}

	}
}
