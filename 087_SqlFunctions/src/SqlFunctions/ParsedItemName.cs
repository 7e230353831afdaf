/*
 * Holds the parts that BuildItemName extracts; VersionNumber stays -1 unless a nonzero numeric
 * version follows '#'.
 */
using System;

namespace SqlFunctions {
	internal sealed class ParsedItemName {
		public ParsedItemName() {
		}

		internal int VersionNumber = -1;
		internal string Version;
		internal string FullName;
		internal string QualifiedName;
		internal bool IsAtPrefixed;
		internal string ItemName;
		internal string Namespace;
		internal bool HasVersion;
		internal bool HasWildcard;
	}
}
