// What src/CreateListOperation.cs (SharePoint's CreateList) names and no part holds; each has one call site there.
using System;
using System.Xml;
using MelmeTro;

namespace OAuthClient
{
	internal static partial class RequestDispatcher
	{
		/// <summary>
		/// A list template's number (SPListTemplateType) from its name, the converse of M: "Tasks" gives "107"; a text that
		/// names no template (a number among them) goes as given. Its caller reads the "template" input, whose default is the
		/// name "GenericList", and parses what g gives as AddList's templateID (MIRORELUtils.GetAsLong).
		/// </summary>
		public static string g(string template)
		{
			foreach (string entry in ListTemplates)
			{
				int equals = entry.IndexOf('=');
				if (StringUtil2.kC(entry.Substring(equals + 1), template))
				{
					return entry.Substring(0, equals);
				}
			}
			return template;
		}
	}

	/// <summary>An aggregate input read as rows: CreateList's "columns", each row of which becomes AddListColumns' columns.</summary>
	internal static class Xur
	{
		/// <summary>
		/// The rows of an aggregate: the name of a #TEMP table of the connection's bulk rows (read as the Dropbox operations
		/// read theirs), else XML whose root holds the rows, each row's child elements its values by local name. The two texts
		/// and flags, constants at the one call site, are not read: nothing tells what they select.
		/// </summary>
		public static MIRORELItem[] H(BulkRowsManager bulkRows, string aggregate, string first, string second, bool third, bool fourth)
		{
			if (aggregate.EndsWith("#TEMP", StringComparison.OrdinalIgnoreCase))
			{
				return bulkRows.GetBulkRows(aggregate);
			}
			XmlDocument document = new XmlDocument();
			document.LoadXml(aggregate);
			ItemList<MIRORELItem> rows = new ItemList<MIRORELItem>();
			foreach (XmlNode row in document.DocumentElement.ChildNodes)
			{
				if (row is XmlElement)
				{
					Item item = new Item(row.LocalName);
					foreach (XmlNode value in row.ChildNodes)
					{
						if (value is XmlElement)
						{
							item.SetAttribute(value.LocalName, value.InnerText);
						}
					}
					rows.Add(new ItemWrapper(item));
				}
			}
			return rows.ToArray();
		}
	}
}
