using EvdeFen.Sql;

namespace SqlFunctions
{
	// DataRow2's members as OAuthHelper.cs calls them.
	internal partial interface DataRow2
	{
		string[] GetMatchingKeys(string pattern) { return this.GetNames(pattern); }

		void SetValue(string key, string value) { this.SetText(key, value); }
	}

	/// <summary>ConnectionProperties' members as OAuthHelper calls them, like 090's twin OAuthSignatureBuilder,
	/// which calls its script context at the same places.</summary>
	internal partial interface ConnectionProperties
	{
		// 090's context.PushItem("ERROR", ""): the output pushed with a title and description (OperationContext.PublishWithTitle)
		void SetFlag(string title, string description) { this.PublishWithTitle(title, description); }

		void PublishWithTitle(string title, string description);

		// 090's context.PushItem(): the output pushed (Publish)
		void Save() { this.Publish(); }

		// 090's context.GetInputItem(): the input item, whose "param:*" values and settings OAuthHelper reads
		DataRow2 GetStore() { return this.GetInputItem(); }

		// 090's context.GetInput(name): an input value (GetStringProperty)
		string GetOption(string name) { return this.GetStringProperty(name); }
	}

	internal partial class LogChannel
	{
		// the channel of a log file already open, as Get (Find)
		public static LogChannel GetLogger(string target) { return Find(target); }
	}

	/// <summary>OAuthHelper's three StringUtil2 helpers, static extensions of EvdeFen.Sql's StringUtil2.</summary>
	internal static class StringUtil2OAuthHelper
	{
		extension(StringUtil2)
		{
			// 090's StringUtil2.CollectAttrs: an item's "param:*" values by their names without the prefix (OAuthContext's Qo)
			public static SynchronizedHashtable GetMatchingValues(DataRow2 item, string pattern)
			{
				return StringUtil2.Qo(item, pattern);
			}

			// 090's StringUtil2.DecodeText, 088's LoadContent: an OEM page given URL-encoded
			public static string DecodeValue(string text)
			{
				return string.IsNullOrEmpty(text) ? text : StringUtil2.UrlDecode(text);
			}

			// 088's StringUtil.IsNullOrEmpty(keys, url) (090: redactor.Redact(url, "key_value")): the browser URL with the
			// sensitive parameters' values masked as "key:******"
			public static string MaskUrlParams(ItemList<string> keys, string url)
			{
				if (url == null || keys == null)
				{
					return url;
				}
				foreach (string name in keys)
				{
					string key = System.Text.RegularExpressions.Regex.Escape(name);
					string pattern = "((" + key + "=(\"){1})(.+?)(\"){1}(?=[,&])|(" + key + "=(.+?)(?=[&]))|(" + key + "[:=](.*(?:(\\r\\n)|(\\r)|(\\n)|$))))";
					url = System.Text.RegularExpressions.Regex.Replace(url, pattern, name + ":******", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				}
				return url;
			}
		}
	}
}
