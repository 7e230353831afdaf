/*
 * Implements JSON_EXTRACT in three stages. Invoke first rewrites the JSONPath-style argument into
 * a slash-separated path, which is stored in the static pathCache. It then parses the JSON with a
 * JsonNavigator that calls back into StartValue, SetScalarValue and EndValue to build a JsonNode3
 * tree under rootNode. Finally, the cached path is lowercased and split on "/" into segments, and
 * SelectPath walks the tree, using ApplyIndex for bracket indexes and NodeToString for the
 * selected node. The tree fields are per-instance state that each call resets and rebuilds.
 */
using System;
using System.Collections;
namespace SqlFunctions
{
	internal partial class JsonExtractFunction2 : FunctionBase, TableLoader, IJsonParserHandler, IJsonHandler
	{
		/// <summary>
		/// Shared by all instances. It maps the path argument, exactly as given, to its converted
		/// form, so each distinct path is converted once.
		/// </summary>
		private static TypedHashtable<string, string> pathCache;

		internal JsonNavigator reader;

		/// <summary>
		/// Root of the tree from the current parse. It is set only by StartValue, and when it stays
		/// null, Invoke returns null.
		/// </summary>
		internal JsonNode3 rootNode;

		internal string currentValue;

		internal int currentKind;

		/// <summary>
		/// The node that callbacks attach children to. StartValue moves it into newly created
		/// nodes, and EndValue moves it back through e().
		/// </summary>
		internal JsonNode3 currentNode;

		static JsonExtractFunction2()
		{
			JsonExtractFunction2.pathCache = new TypedHashtable<string, string>();
		}

		public JsonExtractFunction2()
		{
			this.currentKind = JsonNodeKind<JsonNode3>.x;
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='JSON_EXTRACT(json, jsonpath)' desc='Selects a value in json according to the JSONPath expression. The JSONPath must be a string constant. Returns the value in JSON string format.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to extract.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. The value of the nodes selected will be returned in a token-separated list.' required='true'/><output desc='Selects a value in JSON according to the JSONPath expression. The jsonpath parameter must be a string constant. Returns the value in JSON string format.' xsi:type='string'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 2)
			{
				throw LocalizedMessages.CreateException("JSON_EXTRACT", "You must set at least two parameters.");
			}
			if (args[0] == null)
			{
				return null;
			}
			string json = args[0];
			string path = args[1];
			// Checked once without the lock and again after taking it, so concurrent first uses of
			// a path convert it only once.
			if (!JsonExtractFunction2.pathCache.ContainsKey(path))
			{
				// String literals are interned, so every instance locks the same object, which
				// matches the static cache it guards.
				string lockObject = "";
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(lockObject, ref lockTaken);
					if (!JsonExtractFunction2.pathCache.Contains(path))
					{
						// Prefix handling depends only on how the path starts: "$" and "x." take
						// one branch, "/json" takes another, and a leading "/" is handled
						// afterwards whichever branch ran.
						string relativePath = path;
						if (relativePath.StartsWith("$"))
						{
							relativePath = StringHelper.Y(path, 1);
						}
						else if (relativePath.StartsWith("x."))
						{
							relativePath = StringHelper.Y(path, 1);
						}
						else if (relativePath.StartsWith("/json"))
						{
							relativePath = StringHelper.Y(path, 5);
						}
						if (relativePath.StartsWith("/"))
						{
							relativePath = StringHelper.Y(relativePath, 1);
						}
						TextBuilder xpath = new TextBuilder("/");
						bool inBrackets = false;
						TextBuilder bracketContent = new TextBuilder();
						char previous = '/';
						int position = 0;
						// Scan rules: a '.' outside brackets passes "/" to xpath.oS unless
						// xpath.L(xpath.P() - 1) already returns '/'. Inside brackets, '.' goes to
						// bracketContent. A '[' starts bracket mode, and a quote inside brackets
						// goes to neither builder but is still recorded in previous. Any other
						// character goes to xpath outside brackets and to bracketContent inside
						// them.
						while (position < relativePath.Length)
						{
							if (relativePath[position] == '.')
							{
								if (inBrackets)
								{
									bracketContent.oS(".");
								}
								else if (xpath.L(xpath.P() - 1) != '/')
								{
									xpath.oS("/");
								}
							}
							else if (relativePath[position] == '[')
							{
								inBrackets = true;
								bracketContent.n(0);
							}
							else if (!inBrackets || relativePath[position] != '\'')
							{
								if (relativePath[position] != ']')
								{
									if (!inBrackets)
									{
										xpath.oS(relativePath[position]);
									}
									else
									{
										bracketContent.oS(relativePath[position]);
									}
								}
								else
								{
									inBrackets = false;
									// A ']' leads to one of three cases. For a quoted name, see
									// the comment below. Content that StringUtil2.Qk accepts, or
									// that starts with "last()" or "@", or that equals "*", is
									// re-wrapped in brackets. Anything else goes to xpath.oS
									// without brackets.
									string content = bracketContent.ToString();
									// Content ending in a quote, as in ['name'], is appended as
									// a slash-separated name with no brackets.
									if (previous == '\'')
									{
										if (xpath.L(xpath.P() - 1) != '/')
										{
											xpath.oS("/");
										}
										xpath.oS(content);
									}
									else if (StringUtil2.Qk(content) || content.StartsWith("last()") || content.StartsWith("@") || content.Equals("*"))
									{
										xpath.oS("[").oS(bracketContent).oS("]");
									}
									else
									{
										xpath.oS(content);
									}
								}
							}
							previous = relativePath[position];
							position++;
						}
						if (xpath.ToString().Equals("/"))
						{
							xpath.n(0);
							xpath.oS("/*");
						}
						JsonExtractFunction2.pathCache.Put(path, xpath.ToString());
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
			// Cleared before reader.G(json) runs, so a tree from an earlier call cannot be taken
			// for this one.
			this.rootNode = null;
			this.currentNode = null;
			this.reader = new JsonNavigator(this);
			this.reader.e(false);
			this.reader.m("CacheContent=False");
			this.reader.m("FireEventsOnBrackets=True");
			this.reader.G(json);
			if (this.rootNode == null)
			{
				return null;
			}
			// Lowercased so that it can match node names, which StartValue lowercases when it
			// creates them.
			string[] segments = StringUtil2.ox(JsonExtractFunction2.pathCache.Get(path).ToLower(), true, "/");
			string result = null;
			try
			{
				string selected = this.SelectPath(this.rootNode, segments, 0);
				if (selected == null)
				{
					return null;
				}
				return selected;
			}
			catch (ProviderException)
			{
				// A ProviderException, which is raised for an invalid index, makes the function
				// return null rather than fail.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns the text for segments from index onward below node, or null when nothing
		/// matches. At the first segment, "*" on a node of the kind that StartValue sets for '[',
		/// or a bare index such as "[2]", applies to node itself. Otherwise the children are
		/// scanned. Inside a '[' node, kind-C children are searched with the same segment and their
		/// results are joined with ",". Other children are matched by name or by "*".
		/// </summary>
		private string SelectPath(JsonNode3 node, string[] segments, int index)
		{
			if (segments == null || segments.Length == 0 || index > segments.Length)
			{
				return null;
			}
			string result = null;
			string name = segments[index];
			string indexText = "";
			// A segment such as "book[last()-1]" is split: the text between '[' and ']' becomes
			// indexText, lowercased and trimmed, and the part before '[' becomes name.
			if (name.IndexOf('[') >= 0)
			{
				try
				{
					indexText = StringHelper.e(name, name.IndexOf('[') + 1, name.IndexOf(']')).ToLower().Trim();
					// "last()" is six characters long, so position 6 holds the character after it.
					// Only '-' is allowed there, so "last()-1" passes and "last()+1" is rejected.
					if (indexText.StartsWith("last()"))
					{
						indexText = StringUtil2.oT(indexText, " ", "");
						if (indexText.Length > 6 && indexText[6] != '-')
						{
							throw new ProviderException("JSON_EXTRACT", "Invalid index value specified.");
						}
					}
					name = StringHelper.e(name, 0, name.IndexOf('['));
				}
				catch (Exception)
				{
					// Any exception while splitting is reported as an invalid index, which Invoke
					// turns into null.
					throw new ProviderException("JSON_EXTRACT", "Invalid index value specified.");
				}
			}
			if (index == 0 && (name.Equals("*") && node.k() == JsonNodeKind<JsonNode3>.m || name.Length == 0 && indexText.Length > 0))
			{
				node = this.ApplyIndex(node, indexText);
				if (segments.Length == 1)
				{
					return this.NodeToString(node);
				}
				return this.SelectPath(node, segments, index + 1);
			}
			bool found = false;
			int position = 0;
			while (!found && position < node.P().L())
			{
				if (node.k() != JsonNodeKind<JsonNode3>.m || node.P().H(position).k() != JsonNodeKind<JsonNode3>.C)
				{
					// Only the first qualifying child is followed, because setting found ends the
					// scan. At the last segment, that child is returned through NodeToString at
					// once.
					if (name.Equals(node.P().H(position).X()) || name.Equals("*"))
					{
						found = true;
						node = node.P().H(position);
						node = this.ApplyIndex(node, indexText);
						if (index == segments.Length - 1)
						{
							return this.NodeToString(node);
						}
						string nested = this.SelectPath(node, segments, index + 1);
						if (nested != null)
						{
							if (result != null)
							{
								result = string.Concat(result, nested);
							}
							else
							{
								result = nested;
							}
						}
					}
				}
				else
				{
					string item = this.SelectPath(node.P().H(position), segments, index);
					if (item != null && result != null && result.Length > 0)
					{
						// A comma is added before each array element's result once something has
						// been collected and the element yields a result.
						result = string.Concat(result, ",");
					}
					if (item != null)
					{
						if (result != null)
						{
							result = string.Concat(result, item);
						}
						else
						{
							result = item;
						}
					}
				}
				position++;
			}
			return result;
		}

		/// <summary>
		/// Picks one child according to indexText. Text that StringUtil2.ge accepts, and "*", keep
		/// the node itself. Example: when node.P().L() returns 5, "last()" selects position 4,
		/// "last()-1" selects 3 and "2" selects 2. A position not below L(), or an unparsable
		/// number, raises ProviderException.
		/// </summary>
		private JsonNode3 ApplyIndex(JsonNode3 node, string indexText)
		{
			int position = -1;
			if (StringUtil2.ge(indexText) || indexText.Equals("*"))
			{
				return node;
			}
			if (indexText.StartsWith("last()"))
			{
				position = node.P().L() - 1;
				if (indexText.Length > 6)
				{
					try
					{
						position = position - StringUtil2.gU(StringHelper.Y(indexText, 7));
					}
					catch (Exception)
					{
						throw new ProviderException("JSON_EXTRACT", "Invalid index value specified.");
					}
				}
			}
			else
			{
				try
				{
					position = StringUtil2.gU(indexText);
				}
				catch (Exception)
				{
					throw new ProviderException("JSON_EXTRACT", "Invalid index value specified.");
				}
			}
			if (position >= node.P().L())
			{
				throw new ProviderException("JSON_EXTRACT", "Invalid index value specified.");
			}
			return node.BF(position);
		}

		/// <summary>
		/// Renders the node by kind. Kind n gives its H() text, and kind C is written out through
		/// node.i. A node of the '[' kind gives "" when it has no children. If its first child is
		/// of kind n, it gives the children's H() texts joined by commas; otherwise it gives the
		/// node.i output. Any other kind gives null.
		/// </summary>
		private string NodeToString(JsonNode3 node)
		{
			string result = null;
			if (node.k() == JsonNodeKind<JsonNode3>.n)
			{
				if (result == null)
				{
					result = "";
				}
				result = string.Concat(result, node.H());
				return result;
			}
			if (node.k() == JsonNodeKind<JsonNode3>.C)
			{
				if (result == null)
				{
					result = "";
				}
				TextBuilder builder = new TextBuilder();
				node.i("", builder, false);
				result = string.Concat(result, builder.ToString());
				return result;
			}
			if (node.k() == JsonNodeKind<JsonNode3>.m)
			{
				if (result == null)
				{
					result = "";
				}
				if (node.P().L() > 0)
				{
					if (node.BF(0).k() != JsonNodeKind<JsonNode3>.n)
					{
						TextBuilder arrayBuilder = new TextBuilder();
						node.i("", arrayBuilder, false);
						result = string.Concat(result, arrayBuilder.ToString());
					}
					else
					{
						IEnumerator enumerator = node.P().GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								JsonNode3 current = (JsonNode3)enumerator.Current;
								if (result.Length > 0)
								{
									result = string.Concat(result, ",");
								}
								result = string.Concat(result, current.H());
							}
						}
						finally
						{
							if (enumerator as IDisposable != null)
							{
								(enumerator as IDisposable).Dispose();
							}
						}
					}
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// A value that both starts and ends with '"' gets kind s and has its outer quotes cut
		/// through StringHelper.e. Anything else, such as a number or true, gets kind x. The text
		/// then passes through StringUtil2.oh and waits in currentValue for EndValue.
		/// </summary>
		public void SetScalarValue(string value)
		{
			if (value[0] != '\"' || value[value.Length - 1] != '\"')
			{
				this.currentKind = JsonNodeKind<JsonNode3>.x;
			}
			else
			{
				this.currentKind = JsonNodeKind<JsonNode3>.s;
				value = StringHelper.e(value, 1, value.Length - 1);
			}
			this.currentValue = StringUtil2.oh(value);
		}

		/// <summary>
		/// Attaches the pending scalar according to token. If StringUtil2.ge accepts the token, a
		/// new kind-n child holding currentValue is added to currentNode. Any token other than "}"
		/// or "]" stores the value and kind on currentNode and steps up to e(). A "}" steps up only
		/// when e() is of the '[' kind. ProviderException is swallowed.
		/// </summary>
		public void EndValue(string token)
		{
			try
			{
				if (StringUtil2.ge(token))
				{
					this.currentNode.BN(new JsonNode3(JsonNodeKind<JsonNode3>.n, "", this.currentValue, this.currentKind));
				}
				else if (!token.Equals("}"))
				{
					if (!token.Equals("}") && !token.Equals("]"))
					{
						this.currentNode.BW(this.currentKind);
						this.currentNode.Bq(this.currentValue);
						this.currentNode = this.currentNode.e();
					}
				}
				else if (this.currentNode.e() != null && this.currentNode.e().k() == JsonNodeKind<JsonNode3>.m)
				{
					this.currentNode = this.currentNode.e();
				}
			}
			catch (ProviderException)
			{
			}
		}

		/// <summary>
		/// The first call creates the kind-C root named "json", whatever the token. After that, "["
		/// sets the '[' kind on currentNode. "{" sets kind C on currentNode, except inside a '['
		/// node, where a new kind-C child is added and entered instead. Any other token becomes a
		/// new child named by the lowercased token, and that child is entered.
		/// </summary>
		public void StartValue(string token)
		{
			try
			{
				if (this.currentNode == null)
				{
					this.rootNode = new JsonNode3(JsonNodeKind<JsonNode3>.C, "json", "");
					this.currentNode = this.rootNode;
				}
				else if (token.Equals("["))
				{
					this.currentNode.BB(JsonNodeKind<JsonNode3>.m);
				}
				else if (token.Equals("{"))
				{
					if (this.currentNode.k() != JsonNodeKind<JsonNode3>.m)
					{
						this.currentNode.BB(JsonNodeKind<JsonNode3>.C);
					}
					else
					{
						JsonNode3 objectNode = new JsonNode3(JsonNodeKind<JsonNode3>.C);
						objectNode.BU(this.currentNode);
						this.currentNode.BN(objectNode);
						this.currentNode = objectNode;
					}
				}
				else
				{
					JsonNode3 namedNode = new JsonNode3(JsonNodeKind<JsonNode3>.n, token.ToLower());
					namedNode.BU(this.currentNode);
					this.currentNode.BN(namedNode);
					this.currentNode = namedNode;
				}
			}
			catch (ProviderException)
			{
			}
		}

		/// <summary>
		/// The remaining handler callbacks do nothing; the tree is built only by StartValue,
		/// SetScalarValue and EndValue.
		/// </summary>
		public void OnIndexedToken(int index, string token)
		{
		}

		public void OnEnd()
		{
		}

		public void OnStart()
		{
		}

		public void OnComment(string text)
		{
		}

		public void OnKeyword(string text)
		{
		}
	}
}
