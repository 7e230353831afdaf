/*
 * Serves "_profile", an item backed by the named script "mirorelProfile". Reads and key listings
 * run it with action "get", and writes run it with "update" or "delete". This object is passed
 * along as an IFeedBase, and its Process method replaces the profile table with the "profile:"
 * attributes of the item it receives. Values are then looked up in that table.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed class ReportItem : SettingsBase, IFeedBase {
	private RequestContext context;
	public String Filter = "*";
	private SynchronizedHashtable profile = new SynchronizedHashtable();
	public static String ProfileItemName = "_profile";

	public ReportItem(RequestContext d) {
		this.context = d;
		this.ItemName = ReportItem.ProfileItemName;
	}

	public override AttributeItem SelectAttributes(string d, bool l) {
		return new ReportItem(this.context) {
			Filter = d
		};
	}

	/// <summary>
	/// Every read runs the script again before looking the name up, so values always reflect the
	/// latest "get".
	/// </summary>
	public override string GetFirstValue(string d, bool l) {
		AttributeItem si = this.context.CreateItem();
		si.AddAttribute("action", "get");
		AttributeItem t = this.context.CreateItem();
		AttributeItem o = this.context.CreateItem();
		this.context.ExecuteNamed("mirorelProfile", si, this, t, o);
		return (string)this.profile.GetValue((object)d);
	}

	/// <summary>
	/// A null value becomes a delete, sent as "profile:name" with an empty value; any other value
	/// is an update.
	/// </summary>
	public override void AddAttribute(string d, string l) {
		AttributeItem input = this.context.CreateItem();
		if (l == null) {
			input.AddAttribute("action", "delete");
			input.AddAttribute("profile:" + d, "");
		} else {
			input.AddAttribute("action", "update");
			input.AddAttribute("profile:" + d, l);
		}
		AttributeItem t = this.context.CreateItem();
		AttributeItem o = this.context.CreateItem();
		this.context.ExecuteNamed("mirorelProfile", input, this, t, o);
	}

	/// <summary>
	/// A Filter other than "*" overrides the pattern. Script failures are swallowed, so the listing
	/// falls back to whatever the table already holds.
	/// </summary>
	public override ObjectList MatchKeys(string d, bool l) {
		ObjectList result = new ObjectList();
		if (d == null) {
			d = "*";
		}
		if (!this.Filter.Equals("*")) {
			d = this.Filter;
		}
		try {
			AttributeItem input = this.context.CreateItem();
			input.AddAttribute("action", "get");
			AttributeItem t = this.context.CreateItem();
			AttributeItem o = this.context.CreateItem();
			this.context.ExecuteNamed("mirorelProfile", input, this, t, o);
		} catch (Exception) {
		}
		ItemEnumerator keys = this.profile.GetKeyReader();
		while (keys.HasMore()) {
			string text = (string)keys.Read();
			if (GlobMatcher.Matches(text, d) && GlobMatcher.Matches(text, this.Filter)) {
				result.Add(text);
			}
		}
		result.Sort();
		return result;
	}

	/// <summary>
	/// Clears the table, then copies each "profile:" attribute with the prefix removed. For
	/// example, "profile:theme" = "dark" is stored as "theme".
	/// </summary>
	public void Process(RequestContext d, AttributeItem l) {
		ObjectList names = l.SelectValues("profile:*");
		this.profile.Clear();
		for (int i = 0; i < names.GetCount(); i++) {
			string text = (string)names.GetAt(i);
			string text2 = l.GetValue(text);
			text = StringHelper.Substring(text, "profile:".Length);
			this.profile.Put(text, text2);
		}
	}
}
}
