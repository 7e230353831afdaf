/*
 * Implements the XML_EXTRACT function by passing the XML text and the remaining arguments, the
 * XPath and an optional separator, to a shared XPathFlatten instance.
 */
namespace DataAccess
{
	internal class XmlExtract : FunctionBase2, IFormatter // XML_EXTRACT
	{
		private static XPathFlatten Flattener = new XPathFlatten();

		public string GetInfo() // Info
		{
			return "<mirorel:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><ns prefix=\"SqlString        \" name=\"http://www.formatlib.example/formatters/string\" /><input name='xml' desc='The XML document to extract.' required='true'/><input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/><output desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) // Process
		{
			// Fewer than two arguments raise an ErrorFactory error before anything is flattened.
			if (args.Length < 2)
			{
				throw ErrorFactory.Create("FLATTENXML", "You must set at least two parameters.");
			}
			// Every argument after the first is copied in order, so XPathFlatten sees the XPath at
			// index 0 and any separator at index 1; e.g. (xml, "//a", ";") passes ["//a", ";"].
			string[] rest = new string[args.Length - 1];
			for (int i = 1; i < args.Length; i++)
			{
				rest[i - 1] = args[i];
			}
			return Flattener.Evaluate(args[0], rest);
		}
	}
}
