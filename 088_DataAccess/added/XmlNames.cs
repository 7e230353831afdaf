using System.Collections.Generic;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The name of an XML element or attribute as XmlTextParser resolves it: L the prefix, drw the local name, K the
	/// namespace URI (set later when a declaration binds the prefix), V the name as written.
	/// </summary>
	internal sealed class ElementName
	{
		public string L;
		public string drw;
		public string K;
		public string V;

		/// <summary>A name without prefix or namespace.</summary>
		public ElementName(string name) : this("", name, "", name)
		{
		}

		public ElementName(string prefix, string localName, string uri, string qualifiedName)
		{
			L = prefix;
			drw = localName;
			K = uri;
			V = qualifiedName;
		}
	}

	/// <summary>
	/// The namespace declarations in scope while XmlTextParser reads nested elements: a() opens the scope of an element,
	/// T(binding) declares a prefix in the innermost scope, E(prefix) finds the innermost binding of a prefix (null when
	/// none), i() gives the bindings of the innermost scope, D() closes it and w() forgets all scopes.
	/// </summary>
	internal sealed class NamespaceScope
	{
		private readonly List<List<NamespaceBinding>> scopes = new List<List<NamespaceBinding>>();

		public void w()
		{
			scopes.Clear();
		}

		public void a()
		{
			scopes.Add(new List<NamespaceBinding>());
		}

		public void T(NamespaceBinding binding)
		{
			if (scopes.Count == 0)
			{
				a();
			}
			scopes[scopes.Count - 1].Add(binding);
		}

		public NamespaceBinding E(string prefix)
		{
			for (int s = scopes.Count - 1; s >= 0; s--)
			{
				List<NamespaceBinding> scope = scopes[s];
				for (int k = scope.Count - 1; k >= 0; k--)
				{
					if (scope[k].q() == prefix)
					{
						return scope[k];
					}
				}
			}
			return null;
		}

		public IList<NamespaceBinding> i()
		{
			return scopes.Count == 0 ? null : scopes[scopes.Count - 1];
		}

		public void D()
		{
			if (scopes.Count > 0)
			{
				scopes.RemoveAt(scopes.Count - 1);
			}
		}
	}

	/// <summary>The names XmlTextParser reads, kept once each: Y gives the text of a range of the input buffer.</summary>
	internal sealed class NameCache
	{
		private readonly Dictionary<string, string> names = new Dictionary<string, string>();

		public string Y(StringBuilder buffer, int start, int end)
		{
			string text = buffer.ToString(start, end - start);
			string known;
			if (names.TryGetValue(text, out known))
			{
				return known;
			}
			names[text] = text;
			return text;
		}
	}
}
