using System.Collections.Generic;

namespace DataAccess
{
	/// <summary>Base of the nodes of a parsed document tree.</summary>
	internal abstract class NodeBase : BaseCommand
	{
	}

	/// <summary>
	/// The steps of an XPath-like path ("/json/a[2]/b"), split at the separator: h() tells whether a step is left,
	/// M() gives the next one; empty steps (a leading or doubled separator) are skipped.
	/// </summary>
	internal sealed class PathSplitter
	{
		private readonly Queue<string> steps = new Queue<string>();

		public PathSplitter(string path, string separator)
		{
			foreach (string step in (path ?? "").Split(new string[] { separator }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				steps.Enqueue(step);
			}
		}

		public bool h() { return steps.Count > 0; }
		public string M() { return steps.Dequeue(); }
	}

	/// <summary>
	/// The steps of a JSONPath ("$.store.book[0].title"): Y(path) sets the path, i() tells whether a step is left,
	/// Y() gives the next one. Steps are separated by dots outside brackets; ".." comes as a step of its own.
	/// </summary>
	internal sealed class PathCursor
	{
		private readonly Queue<string> steps = new Queue<string>();

		public void Y(string path)
		{
			steps.Clear();
			path = path ?? "";
			int i = 0;
			while (i < path.Length)
			{
				if (path[i] == '.')
				{
					if (i + 1 < path.Length && path[i + 1] == '.')
					{
						steps.Enqueue("..");
						i += 2;
					}
					else
					{
						i++;
					}
					continue;
				}
				int start = i;
				int depth = 0;
				while (i < path.Length && (depth > 0 || path[i] != '.'))
				{
					if (path[i] == '[') depth++;
					else if (path[i] == ']') depth--;
					i++;
				}
				steps.Enqueue(path.Substring(start, i - start));
			}
		}

		public bool i() { return steps.Count > 0; }
		public string Y() { return steps.Dequeue(); }
	}
}
