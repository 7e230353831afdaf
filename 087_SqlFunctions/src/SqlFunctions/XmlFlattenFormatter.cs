/*
 * Parses the attribute value as XML and selects nodes with the XPath in the first argument. Their
 * text content is joined with a separator, a comma unless a second argument gives another. An
 * empty value or a missing XPath skips parsing and joins an empty list.
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace SqlFunctions
{
	class XmlFlattenFormatter : FormatterBase2, TableLoader
	{

		#region Member Functions (3)
		public string DescribeXmlFlatten()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'>"
				+ "<input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/>"
				+ "<input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/>"
				+ "<output desc='Result of adding the specified parameter value to the attribute value.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			ObjectList items = new ObjectList();
			string separator = ",";
			if (!StringUtil2.IsNullOrEmpty(input) && args.Length != 0)
			{
				if (args.Length > 1)
				{
					separator = args[1];
				}
				try
				{
					XmlDocument doc	= new XmlDocument();
					// Clearing the resolver stops the document from fetching external resources,
					// such as DTDs, while it loads.
					doc.XmlResolver	= null;
					doc.LoadXml(input);
					// The XPath is evaluated with the root element as the context node, so a
					// relative path like "a" finds the root's children. For
					// "<r><a>1</a><a>2</a></r>" the result is "1,2".
					XmlNodeList nodes = doc.DocumentElement.SelectNodes(args[0]);
					foreach (System.Xml.XmlNode node in nodes)
					{
						// InnerText joins all descendant text, so an element with nested children
						// contributes their text run together.
						items.Add(node.InnerText);
					}
				}
				catch (System.Exception ex)
				{
					// Parse and XPath errors are rethrown as a LocalizedException with the XPath
					// appended to the message.
					throw new LocalizedException(StringUtil2.GetExceptionMessage(ex) + " For xpath = " + args[0]);
				}
			}
			return StringUtil2.Join(items, separator, false);
		}
		#endregion
	}
}
