/*
 * Flattens an XML string into a single delimited string. When StringUtil2.Tk(value) is false and
 * an XPath is given, Format parses the value, collects the inner text of every node the XPath
 * selects into an ItemList2, and passes that list with the separator to StringUtil2.Ec.
 */
using System;
using System.Xml;


namespace OAuthClient
{
    internal class XPathFlattenFormatter : SingleValueFormatterBase, MelmeTro.MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></mirorel:info>";
        }

    

        public override string Format(string value, string[] args)
        {

            ItemList2 output = new ItemList2();
            // The comma is replaced only when a second argument is supplied.
            string separator = ",";
            if (StringUtil2.Tk(value) == false && args.Length != 0)
            {
                if (args.Length > 1)
                    separator = args[1];

                try
                {
                    // A null XmlResolver stops LoadXml from fetching external DTDs or entities.
                    XmlDocument doc = new XmlDocument() { XmlResolver = null };
                    doc.LoadXml(value);
                    // The XPath is evaluated from the root element. For example,
                    // "<r><i>a</i><i>b</i></r>" with "i" collects "a" and "b".
                    var nodes = doc.DocumentElement.SelectNodes(args[0]);
                    foreach (XmlNode dump in nodes)
                    {
                        output.Add(dump.InnerText);
                    }
                }
                catch (Exception e)
                {
                    // Any parse or XPath failure is rethrown with the XPath appended.
                    throw new TimeParseException(StringUtil2.wZ(e) + " For xpath = " + args[0]);
                }
            }
            // When the guard fails, an empty list still reaches StringUtil2.Ec.
            return StringUtil2.Ec(new ItemList2() { output }, separator, false, false);
        }
    }
}
