// The default formatter libraries of the script language that FormatterCall (Values.cs) makes, held by no part of
// 088: following 087's readable twins, AttributeFunction ([item.attr], the value of an attribute), ItemTableFormatter
// ([_feed], the items of a feed as an HTML page of tables) and ItemAttributesFunction ([item.*], an item's attributes as an
// HTML table), over MirorelItemView's names (GetNames, GetValue, GetValueCount, GetValueAt) and StringUtil.aL (XML
// escape, SecurityElement.Escape) where 087 calls MirorelUtils.EscapeXml; 087's errors of the evaluation are
// FormatterError's with its code.
namespace DataAccess
{
	/// <summary>The value of an attribute: its one value (087's AttributeFunction).</summary>
	internal sealed class ValueFormatter : IFormatter
	{
		public string Evaluate(string[] values, string[] parameters)
		{
			// Several values mean an array was read where one value was asked for.
			if (values.Length > 1)
			{
				throw new FormatterError("mirorel:evaluation", "An array was accessed as a value. Use name# to get the count, or name#1 to reference a value.", null);
			}
			if (values.Length == 0 || values[0] == null)
			{
				throw new FormatterError("mirorel:evaluation", "The value of the attribute could not be accessed: The attribute does not exist.", null);
			}
			return values[0];
		}
	}

	/// <summary>The items of a feed as an HTML page: each item a table of its attributes' first values by name (087's ItemTableFormatter).</summary>
	internal sealed class FeedFormatter : IFeedFormatter
	{
		/// <summary>The text before the feed; FormatterCall gives it the first entry, which supplies only the header.</summary>
		public string cy(MirorelItemView item, string[] parameters)
		{
			return "<html><body>";
		}

		public string dr(MirorelItemView item)
		{
			string html = "<table>";
			string[] names = item.GetNames();
			System.Array.Sort(names);
			for (int i = 0; i < names.Length; i++)
			{
				string value = item.GetValue(names[i] + "#1");
				value = value == null ? "" : StringUtil.aL(value);
				html = html + "<tr><td>" + StringUtil.aL(names[i]) + "</td><td>" + value + "</td></tr>";
			}
			return html + "</table>";
		}

		public string PW()
		{
			return "</body></html>";
		}
	}

	/// <summary>An item's attributes as an HTML table by name, an attribute of several values a table of them (087's ItemAttributesFunction).</summary>
	internal sealed class ItemFormatter : IItemFormatter
	{
		public string ce(MirorelItemView item, string[] parameters)
		{
			string html = "<table>";
			string[] names = item.GetNames();
			System.Array.Sort(names);
			for (int i = 0; i < names.Length; i++)
			{
				string value = "";
				int count = item.GetValueCount(names[i]);
				if (count > 1)
				{
					value += "<table>";
					for (int j = 0; j < count; j++)
					{
						value = value + "<tr><td>" + StringUtil.aL(item.GetValueAt(names[i], j)) + "</td></tr>";
					}
					value += "</table>";
				}
				else
				{
					string single = item.GetValue(names[i]);
					value = single == null ? "" : StringUtil.aL(single);
				}
				html = html + "<tr><td>" + StringUtil.aL(names[i]) + "</td><td>" + value + "</td></tr>";
			}
			return html + "</table>";
		}
	}
}
