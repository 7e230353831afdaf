/*
 * Implements JSON_EXTRACT. Evaluate first rewrites the JSONPath into a slash-separated form,
 * cached per raw path in a static table. It then parses the JSON with a JsonParser that calls back
 * into this instance's On* handlers, which build an EmptyMarker tree from root downward using
 * currentNode, tokenText and tokenType. The rewritten path is lowercased and split, ExtractPath
 * walks the tree one segment at a time, SelectIndex applies bracket indexes, and NodeToString
 * renders whatever node is reached. The tree fields are reset on each call, so one instance
 * rebuilds its state on every Evaluate.
 */
using System;


using MelmeTro;

namespace OAuthClient {
	internal partial class JsonExtractFormatter : FunctionBase, MelmeTro.MIRORELFormatter, IJsonHandler, IJsonHandler2 {
		/// <summary>
		/// Shared by all instances, it maps each raw jsonpath string to its rewritten slash form,
		/// so each distinct path is rewritten once.
		/// </summary>
		static VariableDictionary<string, string> pathCache = new VariableDictionary<string, string>(); 
		/// <summary>
		/// Holds the kind of the last string token (quoted or not). OnStringToken sets it, and
		/// OnEndToken stores it on the value node it closes.
		/// </summary>
		internal int tokenType = JsonNodeKind<EmptyMarker>.iai; 
		public string Info()
		{ return "<mirorel:info title='JSON_EXTRACT(json, jsonpath)' desc='Selects a value in json according to the JSONPath expression. The JSONPath must be a string constant. Returns the value in JSON string format.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to extract.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. The value of the nodes selected will be returned in a token-separated list.' required='true'/><output desc='Selects a value in JSON according to the JSONPath expression. The jsonpath parameter must be a string constant. Returns the value in JSON string format.' xsi:type='string'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length < 2) {
				throw SqlErrors.Y("JSON_EXTRACT", "You must set at least two parameters.");
			}
			if (args[0] == null)
			{ return null; }
			string json = args[0];
			string jsonpath = args[1];
			if (json == null)
			{ return json; }
			// The key is checked once without the lock and again inside it, so a path that another
			// thread stored in the meantime is not rebuilt.
			if (!pathCache.ContainsKey(jsonpath)) {
				lock (pathCache) {
					if (!pathCache.Contains(jsonpath)) {
						string temppath = jsonpath;
						// Leading forms are stripped: "$.a" becomes ".a", "x.a" becomes ".a", and
						// "/json/a" becomes "/a". Any slash still leading is removed on the next
						// step.
						if (temppath.StartsWith("$")) {
							temppath = temppath.Substring(1);
						}
						else if (temppath.StartsWith("x.")) {
							temppath = temppath.Substring(1); 
						}
						else if (temppath.StartsWith("/json")) {
							temppath = temppath.Substring(5); 
						}
						if (temppath.StartsWith("/")) {
							temppath = temppath.Substring(1);
						}
						// The output always begins with "/". Because of that, a leading dot in the
						// input adds no empty segment.
						TextBuilder2 sb = new TextBuilder2("/");
						bool inBracket = false;
						TextBuilder2 ab = new TextBuilder2();
						char previous = '/';
						for (int i = 0; i < temppath.Length; i++) {
							// Inside brackets a dot is kept as part of the content. Outside
							// brackets it becomes "/" unless the output already ends in "/", so
							// consecutive dots collapse into one separator.
							if (temppath[i] == '.') {
								if (inBracket)
								{ ab.nwd('.');}
								else if (sb.D(sb.t() - 1) != '/')
								{ sb.nwd('/');}
							} else if (temppath[i] == '[') {
								inBracket = true;
							} else if (inBracket && temppath[i] == '\'') {
								;
							} else if (temppath[i] == ']') {
								inBracket = false;
								string content = ab.ToString();
								// Quoted content is appended as a bare name, so "$['store']"
								// becomes "/store".
								if (previous == '\'') {
									sb.nwd(content);
								} else if (StringUtil2.Ij(content) || content.StartsWith("last()") || content.StartsWith("@") || content.Equals("*")) {
									sb.nwd('[').nwd(ab).nwd(']');
								} else {
									sb.nwd(content);
								}
								// Clears the bracket buffer so the next bracket starts empty.
								ab.t(0);
							} else {
								if (inBracket)
								{ ab.nwd(temppath[i]);}
								else
								{ sb.nwd(temppath[i]); }
							}
							previous = temppath[i];
						}
						if (sb.ToString().Equals("/")) {
							sb.t(0);
							sb.nwd("/*");
						}
						pathCache.S(jsonpath, sb.ToString());
					}
				}
			}
			// Clears the tree left by any earlier call. The handlers below rebuild it while
			// parser.D runs, because the parser is given this instance as its handler.
			root = null;
			currentNode = null;
			parser = new JsonParser(this);
			parser.u(false);
			parser.B("CacheContent=False");
			// Bracket events are needed because OnStartToken and OnEndToken build arrays and
			// objects from "[", "{" and "}".
			parser.B("FireEventsOnBrackets=True");
			parser.D(json);
			// When the parser raised no start token, no tree exists and the result is null.
			if (root == null)
			{ return null; }
			// OnStartToken lowercases keys, so the path is lowercased too, which makes name
			// matching case-insensitive.
			string[] jsonpathParty = StringUtil2.EY(pathCache.N(jsonpath).ToLower(), true, "/");
			try {
				string result = ExtractPath(root, jsonpathParty, 0);
				if (result == null)
				{ return null; }
				return result;
			} catch (MelmeTro.MIRORELException) {
				return null;
			}
		}
		/// <summary>
		/// Resolves parts[level] against node's children and recurses with level + 1 until the last
		/// segment, whose node is rendered. Text from several branches is joined into a single
		/// string.
		/// </summary>
		private string ExtractPath(EmptyMarker node, string[] parts, int level) {
			if (parts == null || parts.Length == 0 || level > parts.Length) 
			{ return null; }
			string result = null;
			string name = parts[level];
			string index = "";
			// Splits a segment such as "items[2]" into the name "items" and the index "2", with
			// the index trimmed and lowercased. A malformed bracket is reported as an invalid
			// index.
			if (name.IndexOf('[') >= 0) {
				try {
					index = StringHelper.S(name, name.IndexOf('[') + 1, name.IndexOf(']')).ToLower().Trim();
					// Spaces are removed so "last() - 1" becomes "last()-1". After "last()" only a
					// minus may follow, so "last()+1" is rejected.
					if (index.StartsWith("last()")) {
						index = StringUtil2.JE(index, " ", "");
						if (index.Length > 6 && index[6] != '-')
						{ throw new MelmeTro.MIRORELException("JSON_EXTRACT", "Invalid index value specified."); }
					}
					name = StringHelper.S(name, 0, name.IndexOf('['));
				} catch (System.Exception) {
					throw new MelmeTro.MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
				}
			}
			// On the first segment, "*" on an array or a bare index such as "[2]" applies the
			// index to the node itself instead of searching its children.
			if (level == 0 && (name.Equals("*") && node.o() == JsonNodeKind<EmptyMarker>.b || name.Length == 0 && index.Length > 0)) {
				node = this.SelectIndex(node, index);
				if (parts.Length == 1)
				{ return this.NodeToString(node); }
				string child = this.ExtractPath(node, parts, level + 1);
				if (child == null) {
				} else if (result != null) {
					result += child;
				} else {
					result = child;
				}
			} else {
				bool found = false;
				// The loop stops at the first matching child. When the current node is an array,
				// every object element is searched at the same level and the results are joined
				// with commas, so "items.name" collects the name of every item.
				for (int i = 0; found == false && i < node.N().H(); i++) {
					if (node.o() == JsonNodeKind<EmptyMarker>.b && node.N().P(i).o() == JsonNodeKind<EmptyMarker>.iah) {
						if (result != null && result.Length > 0)
						{ result += ","; }
						string child = ExtractPath(node.N().P(i), parts, level);
						if (child != null) {
							if (result != null)
							{ result += child; }
							else
							{ result = child; }
						}
					} else if (name.Equals(node.N().P(i).P()) || name.Equals("*")) {
						found = true;
						node = node.N().P(i);
						node = this.SelectIndex(node, index);
						if (level == parts.Length - 1)
						{ return this.NodeToString(node); }
						string child = this.ExtractPath(node, parts, level + 1);
						if (child != null) {
							if (result != null)
							{ result += child; }
							else
							{ result = child; }
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the child at a zero-based position. An empty index or "*" leaves the node
		/// unchanged.
		/// </summary>
		private EmptyMarker SelectIndex(EmptyMarker node, string index) {
			if (StringUtil2.Tk(index) || index.Equals("*"))
			{ return node; }
			int position = -1;
			if (index.StartsWith("last()")) {
				// last() is the last child's position. With 5 children, "last()-1" gives 4 - 1 =
				// 3, where the number after the minus starts at character 7.
				position = node.N().H() - 1;
				if (index.Length > 6) {
					try {
						position -= StringUtil2.nc(StringHelper.S(index, 7));
					} catch (System.Exception) {
						throw new MelmeTro.MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
					}
				}
			} else {
				try {
					position = StringUtil2.nc(index);
				} catch (System.Exception) {
					throw new MelmeTro.MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
				}
			}
			// A position past the last child is rejected with the same invalid-index error.
			if (position >= node.N().H())
			{ throw new MelmeTro.MIRORELException("JSON_EXTRACT", "Invalid index value specified."); }
			return node.Y(position);
		}
		/// <summary>
		/// Rebuilt for each Evaluate, with this instance as the handler that receives its events.
		/// </summary>
		internal JsonParser parser; 
		/// <summary>
		/// Top of the tree: an object node named "json", created on the first start token.
		/// </summary>
		internal EmptyMarker root = null; 
		/// <summary>
		/// Text of the last string token, with any quotes removed. OnEndToken stores it as a node's
		/// value.
		/// </summary>
		internal string tokenText = null; 
		/// <summary>
		/// The node that new children attach to during parsing. The handlers move it down on a
		/// start token and back to the parent on an end token.
		/// </summary>
		internal EmptyMarker currentNode = null; 
		/// <summary>
		/// A value node yields its value. An object is serialised through its c method. An array
		/// whose first element is a value gives the values of its elements joined with commas, and
		/// any other array is serialised whole. An empty array gives "", and any other node kind
		/// gives null.
		/// </summary>
		private string NodeToString(EmptyMarker node) {
			string result = null;
			if (node.o() == JsonNodeKind<EmptyMarker>.iag) {
				if (result == null)
				{ result = ""; }
				result += node.V();
				return result;
			} else if (node.o() == JsonNodeKind<EmptyMarker>.iah) {
				if (result == null)
				{ result = ""; }
				TextBuilder2 builder = new TextBuilder2();
				node.c("", builder, false);
				result += builder.ToString();
				return result;
			} else if (node.o() == JsonNodeKind<EmptyMarker>.b) {
				if (result == null)
				{ result = ""; }
				if (node.N().H() > 0) {
					if (node.Y(0).o() == JsonNodeKind<EmptyMarker>.iag) {
						foreach (EmptyMarker item in node.N()) {
							if (result.Length > 0)
							{ result += ","; }
							result += item.V();
						}
					} else {
						TextBuilder2 builder = new TextBuilder2();
						node.c("", builder, false);
						result += builder.ToString();
					}
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// Quoted text is marked as a string kind and loses its quotes; unquoted text, such as a
		/// number or literal, gets the other kind. Either way the text is passed through
		/// StringUtil2.EI and kept until the matching end token.
		/// </summary>
		public void OnStringToken(string text) {
			if (text[0] == '"' && text[text.Length-1] == '"') {
				tokenType = JsonNodeKind<EmptyMarker>.F;
				text = StringHelper.S(text, 1, text.Length-1);
			} else {
				tokenType = JsonNodeKind<EmptyMarker>.iai;
			}
			tokenText = StringUtil2.EI(text);
		}
		/// <summary>
		/// An empty token adds an unnamed value child, such as an array element. "}" moves from an
		/// object element back up to its array. Any other token except "]" gives the current keyed
		/// node the pending value and kind and returns to its parent. MIRORELException is
		/// swallowed, so a failing step does not stop the parse.
		/// </summary>
		public void OnEndToken(string token) {
			try {
				if (StringUtil2.Tk(token)) {
					currentNode.x(new EmptyMarker(JsonNodeKind<EmptyMarker>.iag, "", tokenText, tokenType));
				} else if (token.Equals("}")) {
					if (currentNode.H() != null && currentNode.H().o() == JsonNodeKind<EmptyMarker>.b)
					{ currentNode = currentNode.H(); }
				} else if (!token.Equals("}") && !token.Equals("]")) {
					currentNode.c(tokenType);
					currentNode.k(tokenText);
					currentNode = currentNode.H();
				}
			} catch (MelmeTro.MIRORELException) { }
		}
		/// <summary>
		/// The first start event creates root. "[" turns the current node into an array. "{" inside
		/// an array adds a new object element, and elsewhere it turns the current node into an
		/// object. Any other token adds a child named by the lowercased key and descends into it.
		/// </summary>
		public void OnStartToken(string token) {
			try {
				if (currentNode == null) {
					root = new EmptyMarker(JsonNodeKind<EmptyMarker>.iah, "json", "");
					currentNode = root;
					return;
				}
				if (token.Equals("["))
				{ currentNode.t(JsonNodeKind<EmptyMarker>.b); }
				else {
					EmptyMarker child;
					if (token.Equals("{")) {
						if (currentNode.o() == JsonNodeKind<EmptyMarker>.b) {
							child = new EmptyMarker(JsonNodeKind<EmptyMarker>.iah);
							child.P(currentNode);
							currentNode.x(child);
							currentNode = child;
						} else
						{ currentNode.t(JsonNodeKind<EmptyMarker>.iah); }
					} else {
						child = new EmptyMarker(JsonNodeKind<EmptyMarker>.iag, token.ToLower());
						child.P(currentNode);
						currentNode.x(child);
						currentNode = child;
					}
				}
			} catch (MelmeTro.MIRORELException) { }
		}
		/// <summary>
		/// These handlers do nothing; they exist only to satisfy the handler interfaces.
		/// </summary>
		public void OnPosition(int position, string text) { }
		public void OnKey(string text) { }
		public void OnSeparator(string text) { }
		public void OnDocumentStart() { }
		public void OnDocumentEnd() { }
	}
}
