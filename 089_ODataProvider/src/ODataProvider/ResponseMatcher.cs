using System;

namespace ODataProvider
{
	/// <summary>
	///  * Declaratively models HTTP error messages and successes.
	///  
	///  * Serves as the single source of connector error configuration.
	///  
	/// </summary>
	internal class ResponseMatcher : IConstraintVisitor
	{
		/// <summary>
		/// * Error code used when no error code was found in the response.
		/// </summary>
		protected internal static readonly string DefaultErrorCode = "500";

		/// <summary>
		/// * The JSON encoding specifier.
		/// </summary>
		private static readonly string JsonEncoding = "json";

		private FilterRule matchedRule;

		private bool capturing = false;

		private string commonPrefix;

		private string captureRoot;

		/// <summary>
		/// * Whether the error message encoding is json.
		/// </summary>
		private bool isJsonEncoding = true;

		// Error codes found in the response.
		private readonly ItemList<string> errorCodes = new ItemList<string>();

		// Success codes found in the response.
		private readonly ItemList<string> successValues = new ItemList<string>();

		// Error messages found in the response.
		private readonly ItemList<string> errorMessages = new ItemList<string>();

		//
		// * Success code paths matched exactly
		//  
		protected internal ItemList<string> successPaths = new ItemList<string>();

		//
		// * Error code paths matched exactly
		// 
		protected internal ItemList<string> errorCodePaths = new ItemList<string>();

		//
		// * Error message paths matched exactly
		// 
		protected internal ItemList<string> errorMessagePaths = new ItemList<string>();

		//
		// * Success code path patterns
		// 
		protected internal ItemList<string> successCodes = new ItemList<string>();

		//
		// * Error code path patterns
		// 
		protected internal ItemList<string> errorCodeValues = new ItemList<string>();

		//
		// * Error message path patterns
		// 
		protected internal ItemList<string> errorMessageValues = new ItemList<string>();

		//
		// * Retry paths
		// 
		protected internal ItemList<string> retryPaths = new ItemList<string>();

		//
		// * Retry rules, one for each retry path
		// 
		protected internal ItemList<FilterRule> retryRules = new ItemList<FilterRule>();

		public ResponseMatcher(IStreamContext b)
		{
			Configure(b.pe());
		}

		public virtual ConnectorException BuildResult()
		{
			if (matchedRule != null)
			{
				// A retry match takes precedence over any collected error codes or messages, and
				// is returned as the result.
				return matchedRule;
			}

			ConnectorException y = null;
			// With no error messages the result stays null even when error codes or success values
			// were found.
			if (errorMessages.y() > 0)
			{
				// The first error code found becomes the code of the result; without codes the
				// default code is used.
				string k = DefaultErrorCode;
				SqlStringBuilder buf = new SqlStringBuilder();
				if (errorCodes.y() > 0)
				{
					k = errorCodes.C(0);
					// Codes and messages are paired by position, so surplus entries in the longer
					// list are left out of the text.
					int max = Math.Min(errorMessages.y(), errorCodes.y());
					for (int i = 0; i < max; i++)
					{
						string code = errorCodes.C(i);
						string msg = errorMessages.C(i);
						// Each message ends with a period and a space, e.g. code "42" and message
						// "Bad input" give "[42] Bad input. ".
						buf.OGI("[").OGI(code).OGI("] ").OGI(msg).OGI(msg.EndsWith(".") ? " " : ". ");
					}
				}
				else
				{
					foreach (string str in errorMessages)
					{
						buf.OGI(str).OGI(str.EndsWith(".") ? " " : ". ");
					}
				}
				// If the chosen code equals any success value found, the response is treated as a
				// success and no error is returned.
				foreach (string r in successValues)
				{
					if (StringUtil.TL(k, r))
					{
						return null;
					}
				}
				y = new ConnectorException(k, buf.ToString());
			}
			return y;
		}

		//starts capturing values once a path under the common prefix is entered.
		public void VisitConstraint(SqlStringBuilder buf)
		{
			string str = buf.ToString();
			// Only the first path entered under the prefix becomes the capture root; nested paths
			// are captured without resetting it.
			if (!capturing)
			{
				// A null prefix means no error paths were configured, so capture starts at the
				// first path seen.
				if (commonPrefix == null || str.StartsWith(commonPrefix))
				{
					capturing = true;
					this.captureRoot = str;
				}
			}
		}

		public void VisitConstraintNamed(SqlStringBuilder buf, string str)
		{
			if (capturing)
			{
				string str2 = buf.ToString();
				if (str != null)
				{
					HandleValue(str2, str);
				}
				// Capture ends when the root path itself is closed, so values outside that subtree
				// are ignored.
				if (str2.Equals(this.captureRoot))
				{
					capturing = false;
				}
			}
		}

		private void HandleValue(string b, string e)
		{
			// Retry rules are checked before the empty-value test, so an empty value can still
			// satisfy an EQUALS rule.
			if (retryPaths != null && retryPaths.Contains(b))
			{
				// Paths and rules are kept at the same index, so the path position selects its
				// rule.
				FilterRule rule = retryRules.C(retryPaths.IndexOf(b));
				if (StringUtil.TL(rule.H(), "CONTAINS"))
				{
					if (e.Contains(rule.E()))
					{
						matchedRule = new FilterRule("", e);
						matchedRule.i(rule);
					}
				}
				else if (e.Equals(rule.E()))
				{
					matchedRule = new FilterRule("", e);
					matchedRule.i(rule);
				}
			}
			// Empty values are never recorded as codes, messages or success values.
			if (e.Length > 0)
			{
				if (!StringUtil.Nm(FindMatchingPath(b, errorCodePaths, errorCodeValues)))
				{
					// The same value may be recorded in more than one list when its path is
					// configured for several purposes.
					if (isJsonEncoding)
					{
						errorCodes.Add(StringUtil.rd(e));
					}
					else
					{
						errorCodes.Add(StringUtil.rN(e));
					}
				}
				if (!StringUtil.Nm(FindMatchingPath(b, successPaths, successCodes)))
				{
					if (isJsonEncoding)
					{
						successValues.Add(StringUtil.rd(e));
					}
					else
					{
						successValues.Add(StringUtil.rN(e));
					}
				}
				if (!StringUtil.Nm(FindMatchingPath(b, errorMessagePaths, errorMessageValues)))
				{
					if (isJsonEncoding)
					{
						errorMessages.Add(StringUtil.rd(e));
					}
					else
					{
						errorMessages.Add(StringUtil.rN(e));
					}
				}
			}
		}

		private void Configure(DataRow2 b)
		{
			if (b.Dc("errormessagepath") > 0)
			{
				for (int i = 0; i < b.Dc("errormessagepath"); i++)
				{
					AddPath(b.Lq("errormessagepath", i), errorMessagePaths, errorMessageValues);
				}
			}

			if (b.Dc("errorcodepath") > 0)
			{
				for (int i = 0; i < b.Dc("errorcodepath"); i++)
				{
					AddPath(b.Lq("errorcodepath", i), errorCodePaths, errorCodeValues);
				}
			}

			if (b.Dc("successcodepath") > 0)
			{
				for (int i = 0; i < b.Dc("successcodepath"); i++)
				{
					AddPath(b.Lq("successcodepath", i), successPaths, successCodes);
				}
			}

			// Success paths and retry paths take no part in the prefix, so their values are
			// recorded only when they lie under the error path prefix.
			if (errorMessagePaths.y() > 0 || errorMessageValues.y() > 0 || errorCodePaths.y() > 0 || errorCodeValues.y() > 0)
			{
				commonPrefix = CommonPrefix(null, errorMessagePaths, false);
				// Pattern entries count only up to their first wildcard, since the text after it
				// can match anything.
				commonPrefix = CommonPrefix(commonPrefix, errorMessageValues, true);
				commonPrefix = CommonPrefix(commonPrefix, errorCodePaths, false);
				commonPrefix = CommonPrefix(commonPrefix, errorCodeValues, true);
			}

			// Retry rules are built only when the path and value counts are equal and non-zero;
			// otherwise none are configured.
			if (b.Dc("errorretrypath") > 0 && b.Dc("errorretryvalue") > 0 && b.Dc("errorretrypath") == b.Dc("errorretryvalue"))
			{
				// EQUALS is the default match mode; CONTAINS applies to every retry rule at once.
				string str = "EQUALS";
				if (!StringUtil.Nm(b.Dq("retrymatch")) && StringUtil.TL(b.Dq("retrymatch"), "CONTAINS"))
				{
					str = "CONTAINS";
				}

				for (int i = 0; i < b.Dc("errorretrypath"); i++)
				{
					FilterRule rule = new FilterRule("");
					rule.P(b.Lq("errorretrypath", i));
					rule.m(b.Lq("errorretryvalue", i));
					// Limits are set only for rules whose index is within the count of that
					// setting, with -1 as the fallback.
					if (b.Dc("errormaxreqretries") > i)
					{
						rule.y(StringUtil.Tk(b.Lq("errormaxreqretries", i), -1));
					}
					if (b.Dc("errorretrywaittime") > i)
					{
						rule.A(StringUtil.Tk(b.Lq("errorretrywaittime", i), -1));
					}
					rule.Q(str);
					retryPaths.Add(rule.A());
					retryRules.Add(rule);
				}
			}

			if (!StringUtil.Nm(b.Dq("errormessageencoding")))
			{
				// Any encoding other than json switches all later values to the other decoding.
				isJsonEncoding = StringUtil.TL(b.Dq("errormessageencoding"), JsonEncoding);
			}
		}

		//adds a configured path to the exact list or the pattern list.
		private void AddPath(string i, ItemList<string> q, ItemList<string> j)
		{
			// A "*" in a configured path becomes "%" first, so the check below sees the SQL form.
			string str3 = ToSqlWildcard(i);
			if (StringUtil.CO(str3))
			{
				j.Add(str3);
				return;
			}
			q.Add(str3);
		}

		//determines the position of the first wildcard character
		private static int WildcardIndex(string f)
		{
			for (int i = 0; i < f.Length; i++)
			{
				char c = f[i];
				// The backslash counts as well, so the prefix stops before an escape sequence.
				if (c == '_' || c == '%' || c == '\\')
				{
					return i;
				}
			}
			return f.Length;
		}

		//computes the longest common prefix of the paths and returns it
		private static string CommonPrefix(string g, ItemList<string> j, bool m)
		{
			foreach (string str in j)
			{
				int num = m ? WildcardIndex(str) : str.Length;
				if (g == null)
				{
					if (num == str.Length)
					{
						g = str;
					}
					else
					{
						g = StringUtil2.d(str, 0, num);
					}
				}
				else
				{
					// The prefix can only shrink: it is cut at the first differing character or to
					// the length of the shorter string.
					int num2 = Math.Min(g.Length, num);
					for (int i = 0; i < num2; i++)
					{
						if (g[i] != str[i])
						{
							g = StringUtil2.d(g, 0, i);
							break;
						}
					}
					if (g.Length > num2)
					{
						g = StringUtil2.d(g, 0, num2);
					}
				}
			}
			// A trailing "/" is removed so the prefix matches the parent path itself, e.g.
			// "/error/" becomes "/error".
			if (StringUtil.Tr(g, "/", true))
			{
				g = StringUtil2.d(g, 0, g.Length - 1);
			}
			return g;
		}

		//replaces transport wildcard with sql wildcard
		private static string ToSqlWildcard(string i)
		{
			return i.Replace("*", "%");
		}

		//finds a configured path which matches the given path
		private static string FindMatchingPath(string d, ItemList<string> e, ItemList<string> f)
		{
			// Exact paths are tried before patterns, and the first match wins.
			foreach (string str in e)
			{
				if (StringUtil.TL(str, d))
				{
					return str;
				}
			}
			foreach (string str in f)
			{
				if (StringUtil.II(str, d))
				{
					return str;
				}
			}
			return null;
		}
	}

}
