/*
 * Gathers error codes, error messages and success codes from a response walked as an IJoinSink,
 * then turns them into a MIRORELException. Configure reads path attributes from a MIRORELItem,
 * turning '*' into '%' patterns, and derives rootPath as the shared prefix of the message and code
 * paths. SinkJoin opens a scope at the first path under rootPath, and SinkJoinNamed passes values
 * inside that scope to ProcessValue until the opening path closes it. ProcessValue also checks
 * retry rules. GetException is read after the walk, and a retry match takes priority over the
 * collected errors.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class ErrorResponseParser : IJoinSink
	{
		/// <summary>
		/// Serves as the exception code when no error code was collected.
		/// </summary>
		protected internal static readonly string DefaultErrorMessage = "500";
		/// <summary>
		/// Set by ProcessValue when a retry rule matches; GetException returns it ahead of any
		/// collected error.
		/// </summary>
		private FilterCondition retryError = null;
		/// <summary>
		/// inScope and scopePath track the subtree being read; scopePath is the path that opened
		/// it, and the SinkJoinNamed call with that same path ends it.
		/// </summary>
		private bool inScope = false;
		private string rootPath = null;
		private string scopePath;
		/// <summary>
		/// Chooses EI over EU to decode collected values; stays true unless errormessageencoding is
		/// set to something other than json.
		/// </summary>
		private bool jsonEncoded = true;
		private readonly ItemList2<string> errorCodes = new ItemList2<string>();
		private readonly ItemList2<string> successCodes = new ItemList2<string>();
		private readonly ItemList2<string> errorMessages = new ItemList2<string>();
		protected internal ItemList2<string> successCodePaths = new ItemList2<string>();
		protected internal ItemList2<string> errorCodePaths = new ItemList2<string>();
		protected internal ItemList2<string> errorMessagePaths = new ItemList2<string>();
		protected internal ItemList2<string> successCodeValues = new ItemList2<string>();
		protected internal ItemList2<string> errorCodeValues = new ItemList2<string>();
		protected internal ItemList2<string> errorMessageValues = new ItemList2<string>();
		protected internal ItemList2<string> retryPaths = new ItemList2<string>();
		protected internal ItemList2<FilterCondition> retryRules = new ItemList2<FilterCondition>();
		private static readonly string JsonEncoding = "json";
		public ErrorResponseParser(MIRORELContext context)
		{
			this.Configure(context.GetInputItem());
		}
		public ErrorResponseParser(MIRORELItem item)
		{
			this.Configure(item);
		}
		/// <summary>
		/// Codes and messages are paired by index up to the shorter list, so extra messages are
		/// dropped once any code exists. For example, codes [E1] and messages [Bad token, Retry]
		/// give code E1 and text "[E1] Bad token. ". Without codes, each message gets ". " unless
		/// it already ends in '.', and the code stays 500. Returns null when there are no messages
		/// or when the first code matches a success code.
		/// </summary>
		public virtual MIRORELException GetException()
		{
			if (this.retryError != null)
			{
				return this.retryError;
			}
			MIRORELException result = null;
			if (this.errorMessages.H() > 0)
			{
				string code = ErrorResponseParser.DefaultErrorMessage;
				TextBuilder2 message = new TextBuilder2();
				if (this.errorCodes.H() > 0)
				{
					code = this.errorCodes.P(0);
					int count = System.Math.Min(this.errorMessages.H(), this.errorCodes.H());
					for (int i = 0; i < count; i++)
					{
						string itemCode = this.errorCodes.P(i);
						string itemMessage = this.errorMessages.P(i);
						message.nwd("[").nwd(itemCode).nwd("] ").nwd(itemMessage).nwd(itemMessage.EndsWith(".") ? " " : ". ");
					}
				}
				else
				{
					foreach (string current in this.errorMessages)
					{
						message.nwd(current).nwd(current.EndsWith(".") ? " " : ". ");
					}
				}
				foreach (string success in this.successCodes)
				{
					if (StringUtil2.kC(code, success))
					{
						return null;
					}
				}
				result = new MIRORELException(code, message.ToString());
			}
			return result;
		}
		/// <summary>
		/// Only the first path at or under rootPath opens scope, and further calls are ignored
		/// while in scope; a null rootPath lets any path open it.
		/// </summary>
		public void SinkJoin(TextBuilder2 path)
		{
			string text = path.ToString();
			if (!this.inScope && (null == this.rootPath || text.StartsWith(this.rootPath)))
			{
				this.inScope = true;
				this.scopePath = text;
			}
		}
		public void SinkJoinNamed(TextBuilder2 path, string value)
		{
			if (this.inScope)
			{
				string text = path.ToString();
				if (value != null)
				{
					this.ProcessValue(text, value);
				}
				if (text.Equals(this.scopePath))
				{
					this.inScope = false;
				}
			}
		}
		/// <summary>
		/// The rule is taken from the first index of the path in retryPaths, so duplicate retry
		/// paths use the first rule. Its field name holds the expected value, compared by
		/// containment or equality, and a later match replaces retryError. Empty values can trigger
		/// a retry but are never collected. A non-empty value is added to every list whose paths
		/// match, so one value can count as both code and message.
		/// </summary>
		private void ProcessValue(string path, string value)
		{
			if (this.retryPaths != null && this.retryPaths.Contains(path))
			{
				FilterCondition rule = this.retryRules.P(this.retryPaths.IndexOf(path));
				if (StringUtil2.kC(rule.GetCompareOperator(), "CONTAINS"))
				{
					if (value.Contains(rule.GetFieldName()))
					{
						this.retryError = new FilterCondition("", value);
						this.retryError.CopyFrom(rule);
					}
				}
				else
				{
					if (value.Equals(rule.GetFieldName()))
					{
						this.retryError = new FilterCondition("", value);
						this.retryError.CopyFrom(rule);
					}
				}
			}
			if (value.Length > 0)
			{
				if (!StringUtil2.Tk(ErrorResponseParser.FindMatch(path, this.errorCodePaths, this.errorCodeValues)))
				{
					if (this.jsonEncoded)
					{
						this.errorCodes.Add(StringUtil2.EI(value));
					}
					else
					{
						this.errorCodes.Add(StringUtil2.EU(value));
					}
				}
				if (!StringUtil2.Tk(ErrorResponseParser.FindMatch(path, this.successCodePaths, this.successCodeValues)))
				{
					if (this.jsonEncoded)
					{
						this.successCodes.Add(StringUtil2.EI(value));
					}
					else
					{
						this.successCodes.Add(StringUtil2.EU(value));
					}
				}
				if (!StringUtil2.Tk(ErrorResponseParser.FindMatch(path, this.errorMessagePaths, this.errorMessageValues)))
				{
					if (this.jsonEncoded)
					{
						this.errorMessages.Add(StringUtil2.EI(value));
					}
					else
					{
						this.errorMessages.Add(StringUtil2.EU(value));
					}
				}
			}
		}
		/// <summary>
		/// Retry rules are built only when errorretrypath and errorretryvalue occur the same
		/// non-zero number of times. The i-th errormaxreqretries and errorretrywaittime values
		/// apply to the i-th rule when present, and kW defaults them to -1.
		/// </summary>
		private void Configure(MIRORELItem item)
		{
			if (item.GetAttrCount("errormessagepath") > 0)
			{
				for (int i = 0; i < item.GetAttrCount("errormessagepath"); i++)
				{
					this.AddPath(item.GetAttr("errormessagepath", i), this.errorMessagePaths, this.errorMessageValues);
				}
			}
			if (item.GetAttrCount("errorcodepath") > 0)
			{
				for (int i = 0; i < item.GetAttrCount("errorcodepath"); i++)
				{
					this.AddPath(item.GetAttr("errorcodepath", i), this.errorCodePaths, this.errorCodeValues);
				}
			}
			if (item.GetAttrCount("successcodepath") > 0)
			{
				for (int i = 0; i < item.GetAttrCount("successcodepath"); i++)
				{
					this.AddPath(item.GetAttr("successcodepath", i), this.successCodePaths, this.successCodeValues);
				}
			}
			// Only message and code paths and patterns shape rootPath; success code paths do not.
			if (this.errorMessagePaths.H() > 0 || this.errorMessageValues.H() > 0 || this.errorCodePaths.H() > 0 || this.errorCodeValues.H() > 0)
			{
				this.rootPath = ErrorResponseParser.CommonPrefix(null, this.errorMessagePaths, false);
				this.rootPath = ErrorResponseParser.CommonPrefix(this.rootPath, this.errorMessageValues, true);
				this.rootPath = ErrorResponseParser.CommonPrefix(this.rootPath, this.errorCodePaths, false);
				this.rootPath = ErrorResponseParser.CommonPrefix(this.rootPath, this.errorCodeValues, true);
			}
			if (item.GetAttrCount("errorretrypath") > 0 && item.GetAttrCount("errorretryvalue") > 0 && item.GetAttrCount("errorretrypath") == item.GetAttrCount("errorretryvalue"))
			{
				string match = "EQUALS";
				if (!StringUtil2.Tk(item.GetAttr("retrymatch")) && StringUtil2.kC(item.GetAttr("retrymatch"), "CONTAINS"))
				{
					match = "CONTAINS";
				}
				for (int i = 0; i < item.GetAttrCount("errorretrypath"); i++)
				{
					FilterCondition rule = new FilterCondition("");
					rule.SetFieldValue(item.GetAttr("errorretrypath", i));
					rule.SetFieldName(item.GetAttr("errorretryvalue", i));
					if (item.GetAttrCount("errormaxreqretries") > i)
					{
						rule.SetRowOffset(StringUtil2.kW(item.GetAttr("errormaxreqretries", i), -1));
					}
					if (item.GetAttrCount("errorretrywaittime") > i)
					{
						rule.SetRowLimit(StringUtil2.kW(item.GetAttr("errorretrywaittime", i), -1));
					}
					rule.SetCompareOperator(match);
					this.retryPaths.Add(rule.GetFieldValue());
					this.retryRules.Add(rule);
				}
			}
			if (!StringUtil2.Tk(item.GetAttr("errormessageencoding")))
			{
				this.jsonEncoded = StringUtil2.kC(item.GetAttr("errormessageencoding"), ErrorResponseParser.JsonEncoding);
			}
		}
		/// <summary>
		/// '*' in the configured path becomes '%'; StringUtil2.jE then decides whether the text
		/// goes to the pattern list or the exact-path list.
		/// </summary>
		private void AddPath(string path, ItemList2<string> paths, ItemList2<string> patterns)
		{
			string text = ErrorResponseParser.ToLikePattern(path);
			if (StringUtil2.jE(text))
			{
				patterns.Add(text);
				return;
			}
			paths.Add(text);
		}
		/// <summary>
		/// Returns the index of the first '_', '%' or '\\', or the length when there is none; for
		/// example, "/error/%/msg" gives 7.
		/// </summary>
		private static int WildcardIndex(string pattern)
		{
			int i;
			for (i = 0; i < pattern.Length; i++)
			{
				char c = pattern[i];
				if (c == '_' || c == '%' || c == '\\')
				{
					return i;
				}
			}
			return i;
		}
		/// <summary>
		/// Patterns contribute only their text before the first wildcard. The first entry seeds the
		/// prefix, and each later entry cuts it at the first mismatch and at that entry's length.
		/// For example, "/error/code" and "/error/message" give "/error/", and its trailing '/' is
		/// dropped when StringUtil2.EA holds.
		/// </summary>
		private static string CommonPrefix(string prefix, ItemList2<string> paths, bool patterns)
		{
			foreach (string current in paths)
			{
				int length;
				if (patterns)
				{
					length = ErrorResponseParser.WildcardIndex(current);
				}
				else
				{
					length = current.Length;
				}
				if (prefix == null)
				{
					if (length == current.Length)
					{
						prefix = current;
					}
					else
					{
						prefix = StringUtil3.S(current, 0, length);
					}
				}
				else
				{
					int limit = System.Math.Min(prefix.Length, length);
					for (int i = 0; i < limit; i++)
					{
						if (prefix[i] != current[i])
						{
							prefix = StringUtil3.S(prefix, 0, i);
							break;
						}
					}
					if (prefix.Length > limit)
					{
						prefix = StringUtil3.S(prefix, 0, limit);
					}
				}
			}
			if (StringUtil2.EA(prefix, "/", true))
			{
				prefix = StringUtil3.S(prefix, 0, prefix.Length - 1);
			}
			return prefix;
		}
		private static string ToLikePattern(string path)
		{
			return path.Replace("*", "%");
		}
		/// <summary>
		/// Exact paths are tried before patterns; the matching entry is returned, or null when
		/// nothing matches, and callers test the result with Tk.
		/// </summary>
		private static string FindMatch(string path, ItemList2<string> paths, ItemList2<string> patterns)
		{
			foreach (string current in paths)
			{
				if (StringUtil2.kC(current, path))
				{
					return current;
				}
			}
			foreach (string pattern in patterns)
			{
				if (StringUtil2.Eu(pattern, path))
				{
					return pattern;
				}
			}
			return null;
		}
	}
}
