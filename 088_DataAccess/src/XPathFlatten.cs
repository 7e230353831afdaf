/*
 * Formatter that parses the attribute value as XML and runs the first parameter as an XPath from
 * the document element. It joins the inner text of each selected node with StringUtil.bP, using
 * the second parameter as the separator, or a comma when there is none.
 */
namespace DataAccess{
using System;
using System.Xml;

	internal class XPathFlatten:FormatterBaseTwo, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			var values = new ObjectList();
			var separator = ",";

			// An empty value or a missing XPath skips parsing, and the empty list is passed to the
			// join.
			if ( !StringUtil.IsNullOrEmpty(val) && pars.Length != 0 ) {
				if ( pars.Length > 1 ) {
					separator = pars[1];
				}

				try {
					// With XmlResolver set to null, external DTDs and entities are not fetched
					// while loading.
					var doc = new XmlDocument { XmlResolver = null };
					doc.LoadXml(val);
					// Paths are evaluated relative to the root element, and InnerText keeps only
					// text, so "<a><b>1</b><b>2</b></a>" with "b" gives "1,2".
					foreach ( XmlNode node in doc.DocumentElement.SelectNodes(pars[0]) ) {
						values.Add(node.InnerText);
					}
				}
				catch ( Exception ex ) {
					// Parse and XPath errors are rethrown as a TimeParseException whose message
					// includes the XPath that was used.
					throw new TimeParseException(StringUtil.sw(ex) + " For xpath = " + pars[0]);
				}
			}

			return StringUtil.bP(new ObjectList { values }, separator, false, false);
		}
	}
}
