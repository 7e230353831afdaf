/*
 * Scalar functions evaluated in process on values that have already been fetched. Each Evaluate
 * calls f with the arguments and returns null when n holds for the first one. It then reads the
 * first argument through the shared converter FunctionBase.x. WEEK and YEAR read it as a date,
 * XML_ESCAPE accepts only strings, and XML_EXTRACT returns the inner text of XPath matches joined
 * by a separator. _ROW_NUMBER_ returns the constant -1 and reports that it cannot be
 * pre-evaluated.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class WeekFunction : FunctionBase
	{
		public WeekFunction()
			: base("WEEK", 11, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			f(args);
			if (n(args[0]))
			{
				return null;
			}
			DateTimeValue date = FunctionBase.x.GetValueAsMIRORELDateTime(args[0], new DateTimeValue());
			// Weeks start on Sunday, and week 1 is the week holding January 1 (FirstDay). So when
			// January 1 is a Saturday, January 2 already falls in week 2. The current culture's
			// calendar is used.
			return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.iN(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
		}
	}
	internal class XmlEscapeFunction : FunctionBase
	{
		public XmlEscapeFunction()
			: base("XML_ESCAPE", 16, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			f(args);
			if (n(args[0]))
			{
				return null;
			}
			if (args[0] is string)
			{
				return StringUtil.aL((string)args[0]);
			}
			// Any non-null value that is not a string ends here.
			throw ErrorFactory3.Y("Function", ErrorFactory3.E("The parameter is not a valid value.", Array.Empty<object>()), Array.Empty<object>());
		}
	}
	internal class XmlExtractFunction : FunctionBase
	{
		public XmlExtractFunction()
			: base("XML_EXTRACT", 16, 2, 3)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			f(args);
			if (n(args[0]))
			{
				return null;
			}
			string xml = FunctionBase.x.GetValueAsString(args[0], null);
			string xpath = FunctionBase.x.GetValueAsString(args[1], null);
			string separator = ",";
			// The separator argument is read only when all three arguments are given. A null or
			// empty separator keeps the comma.
			if (args.Length >= base.GetMaxArgs())
			{
				string customSeparator = FunctionBase.x.GetValueAsString(args[2], null);
				if (!StringUtil.IsNullOrEmpty(customSeparator))
				{
					separator = customSeparator;
				}
			}
			ObjectList values = new ObjectList();
			// With an empty XPath, nothing is parsed and an empty list is joined.
			if (!StringUtil.IsNullOrEmpty(xpath))
			{
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					using (StringReader input = new StringReader(xml))
					{
						// With Namespaces off, prefixed names are treated as plain names in the
						// XPath. The null resolver stops the reader from resolving external
						// resources.
						using (XmlTextReader reader = new XmlTextReader(input)
						{
							Namespaces = false,
							XmlResolver = null
						})
						{
							xmlDocument.Load(reader);
						}
					}
					xmlDocument.XmlResolver = null;
					// The XPath is evaluated relative to the root element, and only each match's
					// InnerText is kept.
					XmlNodeList xmlNodeList = xmlDocument.DocumentElement.SelectNodes(xpath);
					foreach (XmlNode item in xmlNodeList)
					{
						values.Add(item.InnerText);
					}
				}
				catch (Exception ex)
				{
					// Any parse or XPath error is rethrown with the XPath text added to the
					// message.
					throw ErrorFactory3.Y("Function", ErrorFactory3.E("{0}  For xpath = {1}.", StringUtil.sw(ex), xpath), Array.Empty<object>());
				}
			}
			return StringUtil.bP(new ObjectList { values }, separator, false, false);
		}
	}
	internal class YearFunction : FunctionBase
	{
		public YearFunction()
			: base("YEAR", 11, 1, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			f(args);
			if (n(args[0]))
			{
				return null;
			}
			return FunctionBase.x.GetValueAsMIRORELDateTime(args[0], new DateTimeValue()).J();
		}
	}
	internal class RowNumberFunction : FunctionBase
	{
		/// <summary>
		/// Takes zero or one argument. IsPreEvaluatable returning false keeps it from being
		/// evaluated ahead of time.
		/// </summary>
		public RowNumberFunction()
			: base("_ROW_NUMBER_", 11, 0, 1)
		{
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			return -1;
		}

		public override bool IsPreEvaluatable()
		{
			return false;
		}
	}
}
