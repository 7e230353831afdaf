using System;
using System.Collections.Generic;
using System.Text.Json;

namespace SqlFunctions
{
	/// <summary>The JSON reader's navigation of its tree, name stack getters, piecewise parse and reset (added/JsonNavigator.cs
	/// holds the rest): only files out of the build call them (JsonExtractFunction2, in the build, hears the events only).</summary>
	internal partial class IJsonNavigator
	{
		private readonly System.Text.StringBuilder pending = new System.Text.StringBuilder();
		private int pendingDepth;
		private bool pendingInString;
		private bool pendingEscape;
		private bool pendingStarted;

		/// <summary>Moves to the node of the path; a path that reaches none is refused.</summary>
		public void G(string path)
		{
			Node node = this.Resolve(path);
			if (node == null)
			{
				throw new CngException("The path " + path + " does not exist in the document.");
			}
			this.current = node;
		}

		/// <summary>Whether the path reaches a node (the current node stays).</summary>
		public bool HasPath(string path)
		{
			return this.Resolve(path) != null;
		}

		protected internal Node Resolve(string path)
		{
			if (this.root == null || path == null)
			{
				return null;
			}
			path = path.Trim();
			return path.StartsWith("$") ? ResolveJsonPath(this.root, path.Substring(1)) : ResolveXPath(this.root, path);
		}

		private static Node ResolveXPath(Node root, string path)
		{
			Node node = root;
			bool first = true;
			foreach (string part in path.Split('/'))
			{
				string step = part.Trim();
				if (step.Length == 0)
				{
					continue;
				}
				if (first && node == root && step == "json")
				{
					first = false;
					continue;
				}
				first = false;
				node = step == ".." ? node.Parent : Step(node, step, 1);
				if (node == null)
				{
					return null;
				}
			}
			return node;
		}

		private static Node ResolveJsonPath(Node root, string path)
		{
			Node node = root;
			int position = 0;
			while (node != null && position < path.Length)
			{
				char c = path[position];
				if (c == '.')
				{
					position++;
					continue;
				}
				int end;
				if (c == '[')
				{
					end = path.IndexOf(']', position);
					if (end < 0)
					{
						return null;
					}
					string inside = path.Substring(position + 1, end - position - 1).Trim();
					node = inside.StartsWith("'") || inside.StartsWith("\"") ? Member(node, inside.Trim('\'', '"')) : Step(node, "[" + inside + "]", 0);
					position = end + 1;
					continue;
				}
				end = position;
				while (end < path.Length && path[end] != '.' && path[end] != '[')
				{
					end++;
				}
				node = Member(node, path.Substring(position, end - position));
				position = end;
			}
			return node;
		}

		/// <summary>One step: "[n]" the n-th child (counted from origin), "name" the first member of that name, "name[n]" the
		/// n-th child of that name.</summary>
		private static Node Step(Node node, string step, int origin)
		{
			int bracket = step.IndexOf('[');
			if (bracket < 0)
			{
				return Member(node, step);
			}
			int index;
			if (!step.EndsWith("]") || !int.TryParse(step.Substring(bracket + 1, step.Length - bracket - 2), out index))
			{
				return null;
			}
			index -= origin;
			if (bracket == 0)
			{
				return index >= 0 && index < node.Children.Count ? node.Children[index] : null;
			}
			string name = step.Substring(0, bracket);
			foreach (Node child in node.Children)
			{
				if (child.Name == name && index-- == 0)
				{
					return child;
				}
			}
			return null;
		}

		private static Node Member(Node node, string name)
		{
			foreach (Node child in node.Children)
			{
				if (child.Name == name)
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>The kind of the current node, or while the events are heard, of the token read (GetTokenType).</summary>
		public int s() { return this.firing || this.current == null ? this.tokenType : this.current.Type; }

		public string f() { return this.current.Name; }

		public int X() { return this.current.Children.Count; }

		public string O() { return this.Text(this.current); }

		public int GetStackSize() { return this.stack.Count; }

		public string GetNameAt(int index) { return index >= 0 && index < this.stack.Count ? this.stack[index].Name : ""; }

		public int GetIndexAt(int index) { return index >= 0 && index < this.stack.Count ? this.stack[index].Children - 1 : -1; }

		public int v() { return this.GetStackSize(); }

		public string L(int index) { return this.GetNameAt(index); }

		public int f(int index) { return this.GetIndexAt(index); }

		/// <summary>Reads a piece of the text: each object or array that it completes is read and heard at once; the rest waits
		/// for the next piece.</summary>
		public void Parse(char[] buffer, int offset, int length)
		{
			for (int i = offset; i < offset + length; i++)
			{
				char c = buffer[i];
				if (!this.pendingStarted)
				{
					if (char.IsWhiteSpace(c))
					{
						continue;
					}
					this.pendingStarted = true;
				}
				this.pending.Append(c);
				if (this.pendingInString)
				{
					this.pendingEscape = !this.pendingEscape && c == '\\';
					if (!this.pendingEscape && c == '"')
					{
						this.pendingInString = false;
					}
					continue;
				}
				if (c == '"')
				{
					this.pendingInString = true;
				}
				else if (c == '{' || c == '[')
				{
					this.pendingDepth++;
				}
				else if ((c == '}' || c == ']') && --this.pendingDepth == 0)
				{
					string text = this.pending.ToString();
					this.pending.Clear();
					this.pendingStarted = false;
					this.SetInput(text);
					this.Parse();
				}
			}
		}

		public void L(char[] buffer, int offset, int length) { this.Parse(buffer, offset, length); }

		/// <summary>Forgets the input, the settings, the tree and the piece read so far.</summary>
		public void Reset()
		{
			this.settings.Clear();
			this.inputText = null;
			this.inputFile = null;
			this.root = null;
			this.current = null;
			this.stack.Clear();
			this.pending.Clear();
			this.pendingDepth = 0;
			this.pendingInString = false;
			this.pendingEscape = false;
			this.pendingStarted = false;
			this.tokenType = -1;
		}

		public void k() { this.Reset(); }
	}

	internal partial class JsonNavigator
	{
		public bool d(string path) { return this.HasPath(path); }

		public bool H(string path) { return this.HasPath(path); }

		public string H() { return this.current.Path; }

		public string c(int index) { return this.current.Children[index].Name; }

		public string r(int index) { return this.current.Children[index].Raw; }
	}
}
