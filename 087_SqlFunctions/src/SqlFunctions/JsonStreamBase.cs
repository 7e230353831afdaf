/*
 * Holds the state and helpers shared by the JSON stream handlers. PendingError and ThrowIfError
 * defer callback errors to the next write. Two checks test the text tokenizer.L gives one or two
 * indexes back. Paths written as "a.b", "a/b", "$.a" or with bracketed keys are rewritten into
 * "/json/..." keys, with "*" turned into "%". Path-to-name maps are built over keys normalized the
 * same way, so lookups against normalized element paths line up.
 */
using System;

namespace SqlFunctions
{
	internal class JsonStreamBase
	{
		public static int StartState = 0;
		public static int EndState = 1;
		/// <summary>
		/// Ascending primes; BuildNameMap takes the first one above twice the entry count as the
		/// size for its table.
		/// </summary>
		internal static int[] HashPrimes = new int[] {11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401};
		/// <summary>
		/// Marker that NormalizePath puts in place of every "*".
		/// </summary>
		public static string WildcardReplacement = "%";

		/// <summary>
		/// Checked and cleared by ValidateMarkup before each chunk is parsed.
		/// </summary>
		protected internal string PendingMarkup;
		/// <summary>
		/// First exception caught in a callback; while it is set the handlers skip events, and
		/// ThrowIfError raises it.
		/// </summary>
		public Exception PendingError;

		protected internal string CharEncoding = "utf-8";
		protected internal bool ToLowerValues = true;
		protected internal string NamespacePrefix = "";

		public JsonStreamBase()
		{
		}

		/// <summary>
		/// A ProviderException is rethrown as it is; anything else is wrapped with the "JSON
		/// parsing error." message. PendingError is not cleared, so every later call fails again.
		/// </summary>
		public void ThrowIfError()
		{
			if (this.PendingError != null)
			{
				if (this.PendingError is ProviderException)
				{
					throw (ProviderException)this.PendingError;
				}
				else
				{
					throw new ProviderException("JSON parsing error.", StringUtil2.QA(this.PendingError));
				}
			}
		}

		/// <summary>
		/// True when the text at index - 1 is "["; an index below 1 returns false without calling
		/// tokenizer.L.
		/// </summary>
		public static bool IsInsideArray(IJsonNavigator tokenizer, int index)
		{
			if (index < 1)
			{
				return false;
			}
			if (tokenizer.L((index - 1)).Equals("["))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same check two indexes back; an index below 2 returns false.
		/// </summary>
		public static bool IsInsideNestedArray(IJsonNavigator tokenizer, int index)
		{
			if (index < 2)
			{
				return false;
			}
			if (tokenizer.L((index - 2)).Equals("["))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Worked example with escape false: "a.b[0]" builds "/a", then "/a/b"; the "[" after an
		/// element is handled again as a bracket close that opens a kept part, giving "/a/b[0]";
		/// the "/json" prefix then gives "/json/a/b[0]". A null path gives "" without a prefix.
		/// </summary>
		public static string NormalizePath(string path, bool escape)
		{
			if (path == null)
			{
				return "";
			}

			try
			{
				// Paths starting with '$' are rewritten first; if that throws, the path is used as
				// given.
				path = JsonStreamBase.ConvertJsonPath(path, true);
			}
			catch (Exception ex)
			{
			}

			TextBuilder sb = new TextBuilder("/");

			const int STATE_INIT = 1;
			const int STATE_ELEMENT = 2;
			const int STATE_QUOTE = 3;
			const int STATE_BRACKET = 4;
			const int STATE_BRACKETED_QUOTE = 5;
			const int STATE_BRACKET_CLOSE = 6;

			// Dots and slashes split segments. A bracket directly after an element keeps its
			// brackets, while a bracket at the start of a segment, with or without quotes, becomes
			// a bare segment. With escape true, "['a/b']" becomes "/a\/b", so a slash inside a
			// quoted key is not a separator.
			int state = STATE_INIT;
			int removeAt = -1;

			for (int i = 0; i < path.Length; i++)
			{
				bool moreChars = ((i + 1) < path.Length);
				char ch = path[i];
				char ch2 = moreChars ? path[i + 1] : '?';
				switch (state)
				{
				case STATE_INIT:
					if (moreChars && ch == '[' && ch2 == '\'')
					{
						state = STATE_BRACKETED_QUOTE;
						i++;
						continue;
					}
					if (ch == '[')
					{
						state = STATE_BRACKET;
						continue;
					}
					if (ch == '/' || ch == '.')
					{
						continue;
					}
					state = STATE_ELEMENT;
					sb.oS(ch);
					break;

				case STATE_ELEMENT:
					if (moreChars && ch == '[' && ch2 == '\'')
					{
						state = STATE_BRACKETED_QUOTE;
						sb.oS('/');
						i++;
						continue;
					}
					if (ch == '[')
					{
						state = STATE_BRACKET_CLOSE;
						// Steps back so the same "[" is handled again in STATE_BRACKET_CLOSE,
						// which opens a kept "[...]" part.
						i--;
						continue;
					}
					if (ch == '/' || ch == '.')
					{
						state = STATE_INIT;
						sb.oS('/');
					}
					else
					{
						sb.oS(ch);
					}
					break;

				case STATE_BRACKET:
					if (ch == ']')
					{
						state = STATE_BRACKET_CLOSE;
						continue;
					}
					if (escape)
					{
						if (ch == '\\' || ch == '/' || ch == '[')
						{
							sb.oS("\\").oS(ch);
							continue;
						}
						sb.oS(ch);
						continue;
					}

					// else, include the value in the path
					// assume that path quotes have escaped any delimiters
					sb.oS(ch);
					break;

				case STATE_BRACKETED_QUOTE:
					if (moreChars && ch == '\'' && ch2 == ']')
					{
						state = STATE_BRACKET_CLOSE;
						i++;
						continue;
					}
					if (escape)
					{
						if (ch == '\\' || ch == '/' || ch == '[')
						{
							sb.oS("\\").oS(ch);
							continue;
						}
					}
					sb.oS(ch);
					break;

				case STATE_BRACKET_CLOSE:
					if (ch == '[')
					{
						state = STATE_QUOTE;
						removeAt = sb.P();
						sb.oS('[');
					}
					else if (ch == '/' || ch == '.' || ch == '\\')
					{
						state = STATE_INIT;
						sb.oS("/");
					}
					else if (escape && removeAt != -1)
					{
						sb.Ko(removeAt, "\\");
						removeAt = -1;
						state = STATE_ELEMENT;
						sb.oS(ch);
					}
					else
					{
						state = STATE_ELEMENT;
						sb.oS(ch);
					}
					break;

					// assumes brackets can't see enclosed in quotes
				case STATE_QUOTE:
					if (ch == ']')
					{
						state = STATE_BRACKET_CLOSE;
						sb.oS(']');
					}
					else
					{
						sb.oS(ch);
					}
					break;
				}
			}

			// An unclosed kept part is closed: "a[0" ends in STATE_QUOTE as "/a[0" and becomes
			// "/a[0]".
			if (state == STATE_QUOTE)
			{
				// handle unclosed brackets
				sb.oS("]");
			}

			path = sb.ToString();

			if (!StartsWithJsonSegment(path))
			{
				path = "/json" + path;
			}

			if (path.EndsWith("/"))
			{
				path = StringHelper.e(path, 0, path.Length - 1);
			}

			return path.Replace("*", "%");
		}

		/// <summary>
		/// Keys are normalized with the given escape flag, and names are lowercased when lowerCase
		/// is true. For 5 names the target is 10 and the size is 11; above 200 names no prime
		/// exceeds the target, so the size stays at twice the count. A null map yields a new table
		/// of size 1.
		/// </summary>
		public SynchronizedHashtable BuildNameMap(SynchronizedHashtable names, bool lowerCase, bool escape)
		{
			if (names == null)
			{
				return new SynchronizedHashtable(1);
			}
			// find a prime number that's larger than 2x the number of columns
			int primeFactor = names.GetCount() * 2;
			for (int i = 0; i < HashPrimes.Length; i++)
			{
				if (HashPrimes[i] > primeFactor)
				{
					primeFactor = HashPrimes[i];
					break;
				}
			}

			SynchronizedHashtable result = new SynchronizedHashtable(primeFactor);
			ItemEnumerator keys = names.GetKeyReader();
			while (keys.lA())
			{
				string path = (string)keys.lV();
				string name = (string)names.GetValue(path);
				string newPath = NormalizePath(path, escape);
				result.Put(newPath, lowerCase ? name.ToLower() : name);
			}
			return result;
		}

		/// <summary>
		/// Whether the path's first segment is already "/json"; the check ignores case, so such a
		/// path is not prefixed a second time.
		/// </summary>
		internal static bool StartsWithJsonSegment(string path)
		{
			string lowerPath = path.ToLower();
			return lowerPath == "/json" || lowerPath.StartsWith("/json/") || lowerPath.StartsWith("/json[");
		}

		/// <summary>
		/// Only paths beginning with '$' are converted; anything else is returned unchanged. After
		/// StringHelper.Y(path, 1), dots become "/" and bracketed parts pass through with their
		/// brackets and quotes, and an unclosed bracket or quote is closed at the end. The result
		/// starts with "/" but has no "/json" segment; NormalizePath adds that.
		/// </summary>
		public static string ConvertJsonPath(string path, bool brackets)
		{
			if (path.IndexOf('$') == 0)
			{
				path = StringHelper.Y(path, 1);
				TextBuilder sb = new TextBuilder("/");

				const int STATE_INIT = 1;
				const int STATE_ELEMENT = 2;
				const int STATE_BRACKET = 3;
				const int STATE_BRACKETQUOTE = 4;
				const int STATE_QUOTE = 5;
				const int STATE_BRACKETEND = 6;

				int state = STATE_INIT;
				for (int i = 0; i < path.Length; i++)
				{
					bool moreChars = ((i + 1) < path.Length);
					char ch = path[i];
					char ch2 = moreChars ? path[i + 1] : '?';
					switch (state)
					{
					case STATE_INIT:
						if (brackets && (moreChars && ch == '[' && ch2 == '\''))
						{
							state = STATE_QUOTE;
							sb.oS("['");
							i++;
							continue;
						}
						if (brackets && ch == '[')
						{
							state = STATE_BRACKETQUOTE;
							sb.oS("[");
							continue;
						}
						if (ch == '.')
						{
							continue;
						}
						state = STATE_ELEMENT;
						sb.oS(ch);
						break;

					case STATE_ELEMENT:
						if (ch == '[')
						{
							state = STATE_BRACKETEND;
							i--;
							continue;
						}
						if (ch == '.')
						{
							state = STATE_INIT;
							sb.oS('/');
						}
						else
						{
							sb.oS(ch);
						}
						break;

					case STATE_BRACKET:
					case STATE_BRACKETQUOTE:
						if (ch == ']')
						{
							state = STATE_BRACKETEND;
							sb.oS(']');
							continue;
						}
						sb.oS(ch);
						break;

					case STATE_QUOTE:
						if (moreChars && ch == '\'' && ch2 == ']')
						{
							state = STATE_BRACKETEND;
							i++;
							sb.oS("']");
							continue;
						}
						sb.oS(ch);
						break;

					case STATE_BRACKETEND:
						if (ch == '[')
						{
							state = STATE_BRACKET;
							sb.oS('[');
						}
						else if (ch == '.')
						{
							state = STATE_INIT;
							sb.oS("/");
						}
						else
						{
							state = STATE_ELEMENT;
							sb.oS(ch);
						}
						break;
					}
				}

				if (state == STATE_BRACKET || state == STATE_BRACKETQUOTE)
				{
					sb.oS("]");
				}
				else if (state == STATE_QUOTE)
				{
					sb.oS("']");
				}
				return sb.ToString();
			}
			return path;
		}

		/// <summary>
		/// Index 0 returns str untouched, even when it is null. A null str is filled from
		/// tokenizer.L(index); when the text at index - 1 is "{" and StringUtil2.ge accepts str,
		/// JsonNode3.G is returned instead.
		/// </summary>
		public static string ResolveElementName(IJsonNavigator tokenizer, int index, string str)
		{
			if (index == 0)
			{
				return str;
			}
			if (str == null)
			{
				str = tokenizer.L(index);
			}
			if ("{".Equals(tokenizer.L((index - 1))) && StringUtil2.ge(str))
			{
				return JsonNode3.G;
			}
			return str;
		}


		/// <summary>
		/// Runs before each chunk in Write. A PendingMarkup without the text from
		/// StringUtil2.cB(NamespacePrefix, "json") fails with a 500 error; one that has it is
		/// cleared, so each assignment is checked once.
		/// </summary>
		protected internal void ValidateMarkup()
		{
			if (PendingMarkup != null && !PendingMarkup.Contains(StringUtil2.cB(this.NamespacePrefix, "json")))
			{
				throw ErrorMessageProvider.CreateError("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { PendingMarkup });
			}
			else if (PendingMarkup != null)
			{
				PendingMarkup = null;
			}
		}
	}

}
