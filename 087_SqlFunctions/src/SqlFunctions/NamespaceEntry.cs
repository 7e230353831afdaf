/*
 * Pairs a namespace URI with its prefix. ElementNode.ResolveNamespace matches entries by either
 * part, and ToString renders the entry as an attribute-style suffix.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed partial class NamespaceEntry : CloneableBase {
	private string uri;
	private string prefix;

	public NamespaceEntry() : this("", "") {
	}

	public NamespaceEntry(string uriString, string name) {
		this.uri = uriString;
		prefix = name;
	}

	public string GetUri() {
		return this.uri;
	}

	public string GetPrefix() {
		return prefix;
	}

	/// <summary>
	/// For strings, both branches amount to comparing the string with the URI, since the same
	/// prefix is prepended to each side. Other objects use reference equality.
	/// </summary>
	public override bool Equals(object o) {
		if (o is string) {
			string s = (string)o;
			if (s.IndexOf(':') > 0) {
				return (prefix + ":" + s).Equals(prefix + ":" + this.uri);
			}
			return s.Equals(this.uri);
		}
		return base.Equals(o);
	}

	public override int GetHashCode() {
		return base.GetHashCode();
	}

	/// <summary>
	/// Prefix "a" with URI "u" renders ':a="u"'; the prefix "xmlns" renders just '="u"'.
	/// </summary>
	public override string ToString() {
		TextBuilder sb = new TextBuilder();
		sb.Append("");
		if (!prefix.Equals("xmlns")) {
			sb.Append(":" + prefix);
		}
		sb.Append("=\"" + this.uri + "\"");
		return sb.ToString();
	}

	public override object Clone() {
		return MemberwiseClone();
	}
}
}
