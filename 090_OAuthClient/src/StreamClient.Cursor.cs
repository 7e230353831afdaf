using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>
	/// StreamClient's cursor over the document it read, as the XPath walker of the XML DOM operations moves it
	/// (XPathHelper of src/OAuthClient.ListViewsAndXPath.cs, XmlHandles.SelectNodePaths): a path is absolute ("/a/b[2]/[1]/", from the
	/// document) or relative to the element selected ("[2]", "name", ".." its parent, "." itself); "/" is the document.
	/// GetSender gives the path selected (as it was resolved, a trailing "/" kept), CursorSelect selects the element a
	/// path names (StreamClient.SetTitle) or the document for "/".
	/// </summary>
	internal partial class StreamClient
	{
		private string cursorPath = "/";

		public string GetSender() { return this.cursorPath; }

		internal string ResolveCursorPath(string path)
		{
			string full = path == null || path.Length == 0 ? this.cursorPath : path.StartsWith("/") ? path : this.cursorPath.TrimEnd('/') + "/" + path;
			List<string> steps = new List<string>();
			foreach (string step in full.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				if (step == "..")
				{
					if (steps.Count > 0)
					{
						steps.RemoveAt(steps.Count - 1);
					}
				}
				else if (step != ".")
				{
					steps.Add(step);
				}
			}
			string resolved = "/" + string.Join("/", steps);
			return steps.Count > 0 && full.EndsWith("/") ? resolved + "/" : resolved;
		}

		internal void CursorSelect(string path)
		{
			string resolved = this.ResolveCursorPath(path);
			if (resolved == "/")
			{
				this.selected = null;
				this.attributes.Clear();
			}
			else
			{
				this.SetTitle(resolved);
			}
			this.cursorPath = resolved;
		}
	}
}
