using System;

namespace DataAccess
{
	internal class JsonStreamCore
	{
		protected internal string markupText;

		public System.Exception pendingError;

		/// <summary>
		/// Throws the pending parsing error, if any.
		/// </summary>
		public void ThrowPendingError()
		{
			if (pendingError != null)
			{
				if (pendingError is ProviderException)
				{
					throw (ProviderException)pendingError;
				}
				throw new ProviderException("JSON parsing error.", StringUtil.StackTraceToString(pendingError));
			}
		}
		///
		/// <param name="a"> The document </param>
		/// <param name="i"> The stack index </param>
		/// <returns> true if the parent element is an array </returns>
		public static bool IsArrayAt(JsonDocument a, int i)
		{
			if (i < 1)
			{
				return false;
			}
			return a.GetChildLocation(i - 1).Equals("[") ? true : false;
		}
		///
		/// <summary>
		/// Checks if the grandparent element is an array.
		/// </summary>
		/// <param name="a"> The document </param>
		/// <param name="b"> The stack index </param>
		public static bool IsArrayGrandparent(JsonDocument a, int b)
		{
			if (b < 2)
			{
				return false;
			}
			return a.GetChildLocation(b - 2).Equals("[") ? true : false;
		}
		///
		/// <summary>
		/// Converts the specified path into a /json path.
		/// </summary>
		/// <param name="pathb"> The path. </param>
		/// <param name="escapeNames"> Whether special characters in bracketed names are escaped. </param>
		/// <returns> The converted path. </returns>
		public static string ToJsonPath(string pathb, bool escapeNames)
		{
			if (pathb == null)
			{
				return "";
			}
			try
			{
				pathb = ConvertDollarPath(pathb, true);
			}
			catch (Exception)
			{
			}
			TextBuffer resultPath = new TextBuffer("/");
			const int StateStart = 1;
			const int StateName = 2;
			const int StateIndex = 3;
			const int StateBracket = 4;
			const int StateQuoted = 5;
			const int StateClosed = 6;
			int currentState = StateStart;
			int escapeSlashIndex = -1;
			for (int i = 0; i < pathb.Length; i++)
			{
				bool hasNext = i + 1 < pathb.Length;
				char curChar = pathb[i];
				char nextChar = hasNext ? pathb[i + 1] : '?';
				switch (currentState)
				{
				case StateStart:
					if (hasNext && curChar == '[' && nextChar == '\'')
					{
						currentState = StateQuoted;
						i++;
					}
					else if (curChar == '[')
					{
						currentState = StateBracket;
					}
					else if (curChar != '/' && curChar != '.')
					{
						currentState = StateName;
						resultPath.Append(curChar);
					}
					break;
				case StateName:
					if (curChar == '[')
					{
						currentState = StateClosed;
						i--;
					}
					else if (curChar == '/' || curChar == '.')
					{
						currentState = StateStart;
						resultPath.Append('/');
					}
					else
					{
						resultPath.Append(curChar);
					}
					break;
				case StateIndex:
					if (curChar == ']')
					{
						currentState = StateClosed;
						resultPath.Append(']');
					}
					else
					{
						resultPath.Append(curChar);
					}
					break;
				case StateBracket:
					if (curChar == ']')
					{
						currentState = StateClosed;
					}
					else if (escapeNames && (curChar == '\\' || curChar == '/' || curChar == '['))
					{
						resultPath.Append("\\").Append(curChar);
					}
					else
					{
						resultPath.Append(curChar);
					}
					break;
				case StateQuoted:
					if (hasNext && curChar == '\'' && nextChar == ']')
					{
						currentState = StateClosed;
						i++;
					}
					else if (escapeNames && (curChar == '\\' || curChar == '/' || curChar == '['))
					{
						resultPath.Append("\\").Append(curChar);
					}
					else
					{
						resultPath.Append(curChar);
					}
					break;
				case StateClosed:
					if (curChar == '[')
					{
						currentState = StateIndex;
						escapeSlashIndex = resultPath.GetLength();
						resultPath.Append('[');
					}
					else if (curChar == '/' || curChar == '.' || curChar == '\\')
					{
						currentState = StateStart;
						resultPath.Append("/");
					}
					else if (escapeNames && escapeSlashIndex != -1)
					{
						resultPath.Insert(escapeSlashIndex, "\\");
						escapeSlashIndex = -1;
						currentState = StateName;
						resultPath.Append(curChar);
					}
					else
					{
						currentState = StateName;
						resultPath.Append(curChar);
					}
					break;
				}
			}
			if (currentState == StateIndex)
			{
				resultPath.Append("]");
			}
			string finalPath = resultPath.ToString();
			if (!StartsWithJsonSegment(finalPath))
			{
				finalPath = "/json" + finalPath;
			}
			if (finalPath.EndsWith("/"))
			{
				finalPath = StringSlicer.Substring(finalPath, 0, finalPath.Length - 1);
			}
			return finalPath.Replace("*", "%"); // convert '*' to wildcard
		}

		///
		/// <param name="values"> The name / value pairs to be copied </param>
		/// <param name="isCaseInsensitive"> true if the values are to be lower-cased </param>
		/// <param name="escapeNames"> passed on when the keys are converted to /json paths </param>
		/// <returns> a map keyed by /json paths </returns>
		public ColumnIndex CopyNameMap(ColumnIndex values, bool isCaseInsensitive, bool escapeNames)
		{
			if (values == null)
			{
				return new ColumnIndex(1);
			}
			int suggestedMapSize = values.Size() * 2;
			for (int i = 0; i < PrimeCapacities.Length; i++)
			{
				if (PrimeCapacities[i] > suggestedMapSize)
				{
					suggestedMapSize = PrimeCapacities[i];
					break;
				}
			}
			ColumnIndex retVal = new ColumnIndex(suggestedMapSize);
			DictionaryEnumerator iterator = values.GetKeys();
			while (iterator.HasNext())
			{
				string key = (string)iterator.Next();
				string value = (string)values.Get(key);
				string formattedKey = ToJsonPath(key, escapeNames);
				retVal.Put(formattedKey, isCaseInsensitive ? value.ToLower() : value);
			}
			return retVal;
		}

		/// <summary>Whether the path already starts with the /json segment, in any letter case.</summary>
		internal static bool StartsWithJsonSegment(string path)
		{
			string lowerPath = path.ToLower();
			return lowerPath == "/json" || lowerPath.StartsWith("/json/") || lowerPath.StartsWith("/json[");
		}
		///
		/// <param name="pathb"> The input path. </param>
		/// <param name="removeEscapeChars"> whether bracketed names are kept as written </param>
		/// <returns> The path with '$' notation converted, or the input path. </returns>
		public static string ConvertDollarPath(string pathb, bool removeEscapeChars)
		{
			if (pathb.IndexOf('$') == 0)
			{
				pathb = StringSlicer.Substring(pathb, 1);
				TextBuffer resultPath = new TextBuffer("/");
				const int StateStart = 1;
				const int StateName = 2;
				const int StateIndex = 3;
				const int StateBracket = 4;
				const int StateQuoted = 5;
				const int StateClosed = 6;
				int currentState = StateStart;
				for (int i = 0; i < pathb.Length; i++)
				{
					bool hasNext = i + 1 < pathb.Length;
					char curChar = pathb[i];
					char nextChar = hasNext ? pathb[i + 1] : '?';
					switch (currentState)
					{
					case StateStart:
						if (removeEscapeChars && hasNext && curChar == '[' && nextChar == '\'')
						{
							currentState = StateQuoted;
							resultPath.Append("['");
							i++;
						}
						else if (removeEscapeChars && curChar == '[')
						{
							currentState = StateBracket;
							resultPath.Append("[");
						}
						else if (curChar != '.')
						{
							currentState = StateName;
							resultPath.Append(curChar);
						}
						break;
					case StateName:
						if (curChar == '[')
						{
							currentState = StateClosed;
							i--;
						}
						else if (curChar == '.')
						{
							currentState = StateStart;
							resultPath.Append('/');
						}
						else
						{
							resultPath.Append(curChar);
						}
						break;
					case StateIndex:
					case StateBracket:
						if (curChar == ']')
						{
							currentState = StateClosed;
							resultPath.Append(']');
						}
						else
						{
							resultPath.Append(curChar);
						}
						break;
					case StateQuoted:
						if (hasNext && curChar == '\'' && nextChar == ']')
						{
							currentState = StateClosed;
							i++;
							resultPath.Append("']");
						}
						else
						{
							resultPath.Append(curChar);
						}
						break;
					case StateClosed:
						if (curChar == '[')
						{
							currentState = StateIndex;
							resultPath.Append('[');
						}
						else if (curChar == '.')
						{
							currentState = StateStart;
							resultPath.Append("/");
						}
						else
						{
							currentState = StateName;
							resultPath.Append(curChar);
						}
						break;
					}
				}
				if (currentState == StateIndex || currentState == StateBracket)
				{
					resultPath.Append("]");
				}
				else if (currentState == StateQuoted)
				{
					resultPath.Append("']");
				}
				return resultPath.ToString();
			}
			return pathb;
		}
		///
		/// <param name="a"> The document </param>
		/// <param name="b"> The index </param>
		/// <param name="d"> The child element </param>
		/// <returns> child </returns>
		public static string GetSegment(JsonDocument a, int b, string d)
		{
			if (b == 0)
			{
				return d;
			}
			if (d == null)
			{
				d = a.GetChildLocation(b);
			}
			if ("{".Equals(a.GetChildLocation(b - 1)) && StringUtil.IsNullOrEmpty(d))
			{
				return JsonNode.EmptyMarker;
			}
			return d;
		}
		///
		/// <summary>
		/// Validates that the detected markup is JSON.
		/// </summary>
		protected internal void ValidateMarkup()
		{
			if (markupText != null && !markupText.Contains(StringUtil.Substitute(this.markupPrefix, "json")))
			{
				throw JsonErrorFactory.CreateError("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { markupText });
			}
			if (markupText != null)
			{
				markupText = null;
			}
		}
		protected internal string Charset = "utf-8";
		protected internal bool lowerCaseNames = true;
		protected internal string markupPrefix = "";

		public JsonStreamCore()
		{
		}

		public static string WildcardSymbol = "%";
		public static int ZeroIndex = 0;
		public static int StartIndex = 1;
		internal static int[] PrimeCapacities = new int[]{11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401};
	}

}
