// What JsonRowReader's XPathJsonBuilder (a row written back as JSON) calls under short names, like its twins at the
// same places: 087's EvdeFen.Connect.cs (JsonBase.NormalizeRootPath, StringUtil2.v, JsonNavigator.f) and 090's
// JsonPathWriter (JsonItemParser.NormalizeRootPath, StringUtil2.D).
using System.Text;

namespace ODataProvider {
	internal partial class FeedReaderBase {
		/// <summary>A JSONPath from "$" written with '/' ("$.a['b.c'][0]" gives "/a/b.c[0]"); other paths as they are. As 087's
		/// JsonBase.NormalizeRootPath (ConvertBracketPath without indexes of quoted names).</summary>
		public static string Nv(string node) {
			if (node.IndexOf('$') != 0) {
				return node;
			}
			node = node.Substring(1);
			StringBuilder sb = new StringBuilder("/");
			bool quoted = false;
			char prev = '/';
			for (int i = 0; i < node.Length; i++) {
				char c = node[i];
				if (c == '.') {
					if (quoted) {
						sb.Append('.');
					} else if (sb[sb.Length - 1] != '/') {
						sb.Append('/');
					}
				} else if (c == '[') {
					if (node[i + 1] != '\'') {
						sb.Append('[');
					} else if (sb[sb.Length - 1] != '/') {
						sb.Append('/');
					}
				} else if (c == '\'') {
					quoted = !quoted;
				} else if (c == ']') {
					if (prev != '\'') {
						sb.Append(']');
					}
				} else {
					sb.Append(c);
				}
				prev = c;
			}
			return sb.ToString();
		}
	}

	public static partial class StringUtil {
		/// <summary>A path cut at a separator, empty steps dropped (087's StringUtil2.v, 090's StringUtil2.D at the same place; the caller asks skipEmpty).</summary>
		public static string[] H(string s, bool trim, char separator, bool skipEmpty) { return TP(s, trim, separator); }
	}

	internal partial class JsonParser {
		/// <summary>The current node's name, "" for an array item (087's JsonNavigator.f).</summary>
		public string C() { return tree.Current.Parent != null && tree.Current.Parent.Kind == 1 ? "" : tree.Current.Name; }
	}
}
