/*
 * Builds or parses an xmlns:prefix="uri" attribute and keeps its prefix, URI and full text in
 * fields. Both BuildDeclaration and ParseDeclaration reset all three fields first, so an empty or
 * rejected input leaves them null. BuildDeclaration stores the prefix as given, while
 * ParseDeclaration lowers it.
 */
using System;

namespace SqlFunctions {
	internal sealed class XmlNamespaceDeclaration {
		public XmlNamespaceDeclaration() {
		}

		public XmlNamespaceDeclaration(string declaration) {
			ParseDeclaration(declaration);
		}

		public string BuildDeclaration(string prefix, string uri) {
			Reset();
			if (prefix == null || uri == null || prefix.Equals("") || uri.Equals(""))
				return null;
			Prefix = prefix;
			Uri = uri;
			Declaration = "xmlns:" + prefix + "=\"" + uri + "\"";
			return Declaration;
		}

		private void Reset() {
			Prefix = null;
			Uri = null;
			Declaration = null;
		}

		public void ParseDeclaration(string text) {
			Reset();
			if (text == null || text.Equals(""))
				return;
			int length = text.Length;
			// Only text longer than "xmlns:" is read. Prefix letters are lowered, and any other
			// character before '=' stops the scan. A '"' right after '=' is skipped and the last
			// character dropped, so "xmlns:Ab=\"urn:x\"" gives prefix "ab" and URI "urn:x". A
			// missing prefix or URI clears all three fields.
			if (length > 6 && StringHelper.e(text, 0, 6).Equals("xmlns:")) {
				bool inPrefix = true;
				for (int i = 6; i < length; i++) {
					char c = text[i];
					if (c == '=') {
						if (i + 1 < text.Length && text[i + 1] == '"') {
							i++;
							length--;
						}

						inPrefix = false;
					} else if (inPrefix) {
						if (Prefix == null)
							Prefix = "";
						if (c >= 'A' && c <= 'Z')
							Prefix += (char) (c + 32);
						else if (c >= 'a' && c <= 'z' || c >= '0' && c <= '9')
							Prefix += c;
						else
							break;
					} else {
						if (Uri == null)
							Uri = "";
						Uri += c;
					}
				}

				if (Prefix == null || Uri == null) {
					Reset();
					return;
				}

				Declaration = "xmlns:" + Prefix + "=\"" + Uri + "\"";
			}
		}

		internal string Prefix;
		internal string Declaration;
		internal string Uri;
	}
}
