/*
 * Serves "_context", an item that lists and describes the other items held by the request context.
 * MatchKeys returns the sorted item names matching both the pattern and this instance's Filter.
 * GetFirstValue renders one named item's attributes as a comma-separated name=value string. Only
 * two output settings may be written, through names prefixed with "settings:".
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed class ContextItem : SettingsBase {
	private RequestContext context;
	public String Filter = "*";

	public ContextItem(RequestContext a) {
		this.context = a;
		this.ItemName = "_context";
	}

	public override AttributeItem SelectAttributes(string a, bool d) {
		return new ContextItem(this.context) {
			Filter = a
		};
	}

	/// <summary>
	/// Attribute names are sorted, and multi-valued ones are expanded with 1-based indexes. For
	/// example, an item with a=1 and b holding x and y renders "a=1,b#1=x,b#2=y". An unknown item
	/// gives "", and the name "_context" itself gives "CONTEXT".
	/// </summary>
	public override string GetFirstValue(string a, bool d) {
		if (a.Equals("_context")) {
			return "CONTEXT";
		}
		AttributeItem item = this.context.TryGetItem(a);
		String text = "";
		if (item != null) {
			ObjectList names = item.SelectValues("*");
			names.Sort();
			for (int i = 0; i < names.GetCount(); i++) {
				if (i != 0) {
					text += ",";
				}
				String text2 = (String)names.Fetch(i);
				int num = item.CountValues(text2);
				if (num > 1) {
					for (int j = 1; j <= num; j++) {
						if (j != 1) {
							text += ",";
						}
						String text3 = item.GetValueAt(text2, j);
						if (text3 == null) {
							text3 = "";
						}
						text = string.Concat(new object[] {
							text,
							text2,
							"#",
							j,
							"=",
							text3
						});
					}
				} else {
					String text3 = item.GetValue(text2);
					if (text3 == null) {
						text3 = "";
					}
					text = text + text2 + "=" + text3;
				}
			}
		}
		return text;
	}

	/// <summary>
	/// The prefix is cut off by its length, so names are expected to begin with "settings:". After
	/// normalization only outputformat and outputformatoptions are accepted, and they are written
	/// straight into the request options; anything else throws ProviderException.
	/// </summary>
	public override void AddAttribute(string a, string d) {
		if (a.IndexOf("settings:") == -1) {
			throw new ProviderException("mirorel:context", "You can only change the settings using the context object.");
		}
		String text = StringHelper.Substring(a, "settings:".Length);
		text = StringUtil2.Normalize(text);
		if (text.Equals("outputformat")) {
			this.context.options.OutputFormat = d;
			return;
		}
		if (text.Equals("outputformatoptions")) {
			this.context.options.OutputFormatOptions = d;
			return;
		}
		throw new ProviderException("mirorel:context", "Invalid setting " + a);
	}

	/// <summary>
	/// A null pattern means "*". A name is kept only if it matches both the pattern and Filter, so
	/// a narrowed instance from SelectAttributes never lists names outside its filter.
	/// </summary>
	public override ObjectList MatchKeys(string a, bool d) {
		if (a == null) {
			a = "*";
		}
		ObjectList result = new ObjectList();
		ItemEnumerator keys = this.context.GetItems().GetKeyReader();
		while (keys.HasMore()) {
			String text = (String)keys.Read();
			if (GlobMatcher.Matches(text, a) && GlobMatcher.Matches(text, this.Filter)) {
				result.Add(text);
			}
		}
		result.Sort();
		return result;
	}
}
}
