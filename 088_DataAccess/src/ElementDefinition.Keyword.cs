namespace DataAccess
{
	/// <summary>
	/// A script keyword's definition (ElseNode.Descriptor, EnumerateNode, ScriptElement.ScriptKeyword, TryElement, ...):
	/// its local name, its full name under each of the mirorel, api and arc prefixes, and the aliases that g also accepts.
	/// The twin is 090's KeywordInfo (090_OAuthClient/src/KeywordInfo.cs), as its callers use it: Y ResolveKeyword (the
	/// keyword's name under the prefix of a node), E KeywordFor (under the prefix of a name), g Matches, D Qualify.
	/// </summary>
	internal partial class ElementDefinition
	{
		private string keyword;
		private string mirorelName;
		private string apiName;
		private string arcName;
		private string[] aliases;

		public ElementDefinition(string keyword, string mirorelName, string apiName, string arcName, params string[] aliases)
		{
			this.keyword = keyword;
			this.mirorelName = mirorelName;
			this.apiName = apiName;
			this.arcName = arcName;
			this.aliases = aliases;
		}

		/// <summary>A node without prefix counts as "mirorel"; another prefix gives prefix:keyword, and so does an empty name.</summary>
		public string Y(ParseNode node)
		{
			string prefix = "mirorel";
			if (node != null && !string.IsNullOrEmpty(node.GetPrefix()))
			{
				prefix = node.GetPrefix();
			}
			string name = NameFor(prefix);
			if (string.IsNullOrEmpty(name))
			{
				name = prefix + ":" + (node == null ? this.keyword : node.w());
			}
			return name;
		}

		/// <summary>The keyword's name under the prefix of a qualified name ("api:x" gives the api name).</summary>
		public string E(string qualifiedName)
		{
			return NameFor(PrefixOf(qualifiedName));
		}

		/// <summary>Whether a local name is the keyword or one of its aliases (case ignored); null never is.</summary>
		public bool g(string name)
		{
			if (name == null)
			{
				return false;
			}
			if (string.Equals(name, this.keyword, System.StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			for (int index = 0; this.aliases != null && index < this.aliases.Length; index++)
			{
				if (string.Equals(name, this.aliases[index], System.StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>A bare name under the prefix of another name: ("api:last", "call") gives "api:call".</summary>
		public static string D(string qualifiedName, string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return name;
			}
			return PrefixOf(qualifiedName) + ":" + name;
		}

		private string NameFor(string prefix)
		{
			if (prefix == "mirorel")
			{
				return this.mirorelName;
			}
			if (prefix == "api")
			{
				return this.apiName;
			}
			if (prefix == "arc")
			{
				return this.arcName;
			}
			return prefix + ":" + this.keyword;
		}

		/// <summary>The text before the first colon when it is not at the start: "api:map" gives "api", ":map" and "map" "mirorel".</summary>
		private static string PrefixOf(string name)
		{
			int index = string.IsNullOrEmpty(name) ? -1 : name.IndexOf(':');
			return index > 0 ? name.Substring(0, index) : "mirorel";
		}
	}
}
