namespace OAuthClient {
    using MelmeTro;
    using System;

    /// <summary>
    /// Describes one script keyword: its local name, its full name under each of the mirorel, api and
    /// arc prefixes, and the aliases that Matches also accepts.
    /// </summary>
    internal sealed partial class KeywordInfo {
        private string keyword;
        private string mirorelName;
        private string apiName;
        private string arcName;
        private string[] aliases;

        public KeywordInfo(string keyword, string mirorelName, string apiName, string arcName, params string[] aliases) {
            this.keyword = keyword;
            this.mirorelName = mirorelName;
            this.apiName = apiName;
            this.arcName = arcName;
            this.aliases = aliases;
        }

        /// <summary>
        /// A null node or an empty node prefix counts as "mirorel", and unknown prefixes give
        /// prefix:keyword. If the per-prefix name is empty, the prefix is joined to the node's own
        /// local name instead. For example, a node "api:match" gives the configured apiName
        /// "api:match".
        /// </summary>
        public string ResolveKeyword(ElementNode node) {
            string prefix = "mirorel";
            if (node != null && !StringUtil2.Tk(node.P())) {
                prefix = node.P();
            }
            string name = null;
            if ("mirorel".Equals(prefix)) {
                name = this.mirorelName;
            }
            else if ("api".Equals(prefix)) {
                name = this.apiName;
            }
            else if ("arc".Equals(prefix)) {
                name = this.arcName;
            }
            else {
                name = prefix + ":" + this.keyword;
            }
            if (StringUtil2.Tk(name)) {
                name = prefix + ":" + (node == null ? this.keyword : node.c());
            }
            return name;
        }

        /// <summary>
        /// Like ResolveKeyword but without the empty-name fallback, so a configured name that is
        /// null comes back as null.
        /// </summary>
        public string KeywordFor(string qualifiedName) {
            string prefix = PrefixOf(qualifiedName);
            string name = null;
            if ("mirorel".Equals(prefix)) {
                name = this.mirorelName;
            }
            else if ("api".Equals(prefix)) {
                name = this.apiName;
            }
            else if ("arc".Equals(prefix)) {
                name = this.arcName;
            }
            else {
                name = prefix + ":" + this.keyword;
            }
            return name;
        }

        /// <summary>
        /// Null never matches. Otherwise the local name is compared with the keyword first and then
        /// each alias through StringUtil2.ky.
        /// </summary>
        public bool Matches(string name) {
            if (name == null) {
                return false;
            }
            if (StringUtil2.ky(name, keyword)) {
                return true;
            }
            if (aliases != null) {
                for (int i = 0; i < aliases.Length; i++) {
                    if (StringUtil2.ky(name, aliases[i])) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the text before the first colon only when that colon is not at index 0: "api:map"
        /// gives "api", while ":map" and "map" give "mirorel".
        /// </summary>
        public static string PrefixOf(string name) {
            string prefix = "mirorel";
            if (!StringUtil2.Tk(name)) {
                int index = name.IndexOf(':');
                if (index > 0) {
                    prefix = StringHelper.S(name, 0, index);
                }
            }
            return prefix;
        }

        /// <summary>
        /// The prefix check is case sensitive, so "MIROREL:match" is not a script keyword.
        /// </summary>
        public static bool IsScriptKeyword(string name) {
            return name != null && (name.StartsWith("mirorel:") || name.StartsWith("api:") || name.StartsWith("arc:"));
        }

        /// <summary>
        /// Puts a bare name under the prefix of another name: ("api:last", "call") gives
        /// "api:call".
        /// </summary>
        public static string Qualify(string qualifiedName, string name) {
            if (StringUtil2.Tk(name)) {
                return name;
            }
            return PrefixOf(qualifiedName) + ":" + name;
        }

        public static void RegisterPrefixes(ParseContext context) {
            if (context == null) {
                return;
            }
            context.Z("mirorel:");
            context.Z("api:");
            context.Z("arc:");
        }
    }
}
