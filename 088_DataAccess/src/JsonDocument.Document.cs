using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>JsonDocument's document side: "$" paths, any other read as "/json/..." XPaths; JSON_SUM/MAX/MIN (JsonSumFunction.cs, JsonMaxFunction.cs, JsonMinFunction.cs) call it, and OAuthClient.cs, RequestValidator.cs out of the build.</summary>
	internal partial class JsonDocument
	{
		private JsonTree.Node Find(string path)
		{
			return tree.Find(tree.Root, path == null || path.StartsWith("$") ? path ?? "" : "/" + path);
		}

		public void J(string path)
		{
			if (!T(path))
				throw new FormatException("The path " + path + " does not exist in the JSON document.");
		}

		public bool T(string path)
		{
			JsonTree.Node node = Find(path);
			if (node != null)
				tree.Current = node;
			return node != null;
		}

		public bool a(string path) { return Find(path) != null; }

		public string E() { return tree.Current == null ? null : tree.Current.Text; }
		public string i() { return tree.Current == null ? null : tree.Current.Name; }
		public int Y() { return tree.Current == null ? 0 : tree.Current.Children.Count; }
		public string x(int index) { return tree.Current.Children[index].Name; }

		/// <summary>The path of the current node ("/json/a/[2]", array items from 1).</summary>
		public string V() { return tree.Current == null ? "/json" : tree.Current.Path; }

		/// <summary>Reads the text to parse from a file.</summary>
		public void i(string file) { R(System.IO.File.ReadAllText(file)); }

		public void Dispose() { Reset(); }

		// The same operations under the names of the request validator and the OAuth reader.
		public void Load(string json) { R(json); J(); }
		public void SetPath(string path) { J(path); }
		public string GetPath() { return V(); }
		public string GetName() { return i(); }
		public string GetValue() { return E(); }
		public int GetChildCount() { return Y(); }
		public string GetChildName(int index) { return x(index); }
		public string GetChildValue(int index) { return tree.Current.Children[index].Text; }
	}
}
