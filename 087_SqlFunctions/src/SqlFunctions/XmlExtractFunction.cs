/*
 * Evaluates XML_EXTRACT(xml, xpath[, separator]) by parsing the XML, selecting nodes with the
 * XPath from the root element, and joining each node's inner text. The separator is a comma unless
 * a non-empty third argument is given. A null XML argument yields null, and an empty XPath skips
 * parsing entirely. Any parse or XPath error is rethrown with the XPath appended.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class XmlExtractFunction : SqlFunctionBase
	{
		public XmlExtractFunction() : base("XML_EXTRACT", 16, 2, 3)
		{
		}
		
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			ValidateArgCount(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}
			string xml = SqlFunctionBase.Converter.GetValueAsString(args[0], null);
			string xpath = SqlFunctionBase.Converter.GetValueAsString(args[1], null);
			string separator = ",";
			ObjectList values;
			// Only a third argument can reach here, since the count has already been validated
			// against the maximum.
			if (args.Length >= GetMaxArgs())
			{
				string customSeparator = SqlFunctionBase.Converter.GetValueAsString(args[2], null);
				if (!StringUtil2.IsNullOrEmpty(customSeparator))
				{
					separator = customSeparator;
				}
			}
			values = new ObjectList();
			if (!StringUtil2.IsNullOrEmpty(xpath))
			{
				try
				{
					System.Xml.XmlDocument document = new System.Xml.XmlDocument();
					// Clearing the resolver keeps LoadXml from fetching external DTDs or entities.
					document.XmlResolver = null;
					document.LoadXml(xml);
					foreach (System.Xml.XmlNode node in document.DocumentElement.SelectNodes(xpath))
					{
						values.Add(node.InnerText);
					}
				}
				catch (Exception ex)
				{
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("{0}  For xpath = {1}.", new object[] {StringUtil2.GetMessage(ex), xpath}), new object[0]);
				}
			}
			return StringUtil2.Join(new ObjectList(){values}, separator, false);
		}
	}
}
