/*
 * Builds a slash-separated path in a reusable buffer and can undo it one piece at a time. Each
 * Append method and BeginSegment push the buffer length onto segmentStarts before appending, and
 * EndSegment truncates back to the last pushed length, so calls must pair like a stack. ToString
 * interns the current text through the StringPool. The static helpers compare, escape and split
 * path strings, treating a character after a backslash as literal when escaping is on.
 */
using System;

namespace DataAccess {
internal class PathBuilder {
	private StringPool stringPool;

	private bool escaping;
	private TextBuffer buffer = new TextBuffer(1024);
	/// <summary>
	/// Holds the buffer length before each appended piece; popping one restores the path as it was
	/// before that piece.
	/// </summary>
	private IntStack2 segmentStarts = new IntStack2();

	public PathBuilder(StringPool pool) {
		stringPool = pool;
	}

	public void SetEscaping(bool enabled) {
		escaping = enabled;
	}

	public TextBuffer GetBuffer() {
		return buffer;
	}

	public void AppendSegment(string name) {
		segmentStarts.Push(buffer.GetLength());
		buffer.Append("/").Append(EscapeSegment(name, escaping));
	}

	public void AppendIndex(int index) {
		segmentStarts.Push(buffer.GetLength());
		buffer.Append("[").Append(index).Append("]");
	}

	public void AppendAttribute(string name) {
		segmentStarts.Push(buffer.GetLength());
		buffer.Append("@").Append(name);
	}

	public void AppendText(string text) {
		segmentStarts.Push(buffer.GetLength());
		buffer.Append(text);
	}

	public void BeginSegment() {
		segmentStarts.Push(buffer.GetLength());
	}

	public void EndSegment() {
		// Extra EndSegment calls leave the buffer unchanged.
		if (segmentStarts.IsEmpty()) {
			return;
		}
		buffer.Truncate(segmentStarts.Pop());
	}

	public void Clear() {
		segmentStarts.Clear();
		buffer.Truncate(0);
	}

	public int GetLength() {
		return buffer.GetLength();
	}

	public int GetSegmentDepth() {
		return segmentStarts.GetCount();
	}

	public override string ToString() {
		return stringPool.Intern(buffer);
	}

	/// <summary>
	/// Pushes the position of each unescaped '/', so "/a/b" pushes 0 and 2, and each EndSegment
	/// then removes one trailing segment.
	/// </summary>
	public void SetPath(string path) {
		Clear();
		buffer.Append(path);
		bool escaped = false;
		for (int i = 0; i < path.Length; i++) {
			char ch = path[i];
			if (escaped) {
				escaped = false;
			}
			else if (escaping && ch == '\\') {
				escaped = true;
			}
			else if (ch == '/') {
				segmentStarts.Push(i);
			}
		}
	}

	/// <summary>
	/// True if an unescaped '[' appears anywhere in the buffer.
	/// </summary>
	public bool HasIndex() {
		bool escaped = false;
		for (int i = 0; i < buffer.GetLength(); i++) {
			char ch = buffer.GetChar(i);
			if (escaped) {
				escaped = false;
			}
			else if (escaping && ch == '\\') {
				escaped = true;
			}
			else if (ch == '[') {
				return true;
			}
		}
		return false;
	}

	public bool MatchesBuffer(string text) {
		return BufferEquals(buffer, text);
	}

	/// <summary>
	/// True only when the wildcard symbol occurs after the first character.
	/// </summary>
	public bool HasRootSegment() {
		return buffer.IndexOf2(JsonStreamCore.WildcardSymbol) > 0;
	}

	/// <summary>
	/// Puts a backslash before each '/', '[' and backslash, so a/b becomes a\/b. A copy is started
	/// only at the first such character; otherwise the same string is returned.
	/// </summary>
	public static string EscapeSegment(string segment, bool escape) {
		if (!escape) {
			return segment;
		}
		TextBuffer escapedText = null;
		bool changed = false;
		for (int i = 0; i < segment.Length; i++) {
			char ch = segment[i];
			switch (ch) {
			case '/':
			case '[':
			case '\\':
				if (! changed) {
					changed = true;
					escapedText = new TextBuffer();
					escapedText.Append(StringSlicer.Substring(segment, 0, i));
				}
				escapedText.Append("\\").Append(ch);
				break;
			default:
				if (changed) {
					escapedText.Append(ch);
				}
				break;
			}
		}
		if (!changed) {
			return segment;
		}
		return escapedText.ToString();
	}

	public static string ParentPath(string path, bool escaped) {
		string parent;
		if (!escaped) {
			parent = StringSlicer.Substring(path, 0, path.LastIndexOf("/"));
		}
		else {
			// Finds the last '/' not preceded by a backslash, and uses an empty parent when there
			// is none. For example, "/a/b" gives "/a" followed by "/" and the wildcard symbol.
			int separator = -1;
			for (int i = path.Length - 1; i >= 0; i--) {
				bool isEscaped = i > 0 && path[i - 1] == '\\';
				if (path[i] == '/' && ! isEscaped) {
					separator = i;
					break;
				}
			}
			if (separator == -1) {
				parent = "";
			}
			else {
				parent = StringSlicer.Substring(path, 0, separator);
			}
		}
		return parent + "/" + JsonStreamCore.WildcardSymbol;
	}

	/// <summary>
	/// Drops exactly one trailing character, such as a one-character wildcard left by ParentPath,
	/// and appends the escaped segment.
	/// </summary>
	public static string ReplaceLastSegment(string path, string segment, bool escape) {
		return StringSlicer.Substring(path, 0, path.Length - 1) + EscapeSegment(segment, escape);
	}

	/// <summary>
	/// An escaped path matches when it is "/" plus the wildcard, or ends in "/" plus the wildcard
	/// with no backslash before the slash.
	/// </summary>
	public static bool IsRootPath(string path, bool escaped) {
		if (!escaped) {
			return path.EndsWith("/" + JsonStreamCore.WildcardSymbol);
		}
		if (path.Equals("/" + JsonStreamCore.WildcardSymbol)) {
			return true;
		}
		int length = path.Length;
		if (length < 3) {
			return false;
		}
		return path[length - 3] != '\\' && path[length - 2] == '/' && path[length - 1] == JsonStreamCore.WildcardSymbol[0];
	}

	/// <summary>
	/// Ordinal, case-sensitive equality; both arguments must be non-null.
	/// </summary>
	public static bool SameText(string first, string second) {
		if (first.Length != second.Length) {
			return false;
		}
		for (int i = first.Length - 1; i >= 0; i--) {
			if (first[i] != second[i]) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A null list contains nothing.
	/// </summary>
	public static bool ContainsPath(ObjectList2 paths, string path) {
		if (paths == null) {
			return false;
		}
		foreach (object item in paths) {
			if (SameText((string) item, path)) {
				return true;
			}
		}
		return false;
	}

	public static bool BufferEquals(TextBuffer text, string value) {
		if (text.GetLength() != value.Length) {
			return false;
		}
		for (int i = text.GetLength() - 1; i >= 0; i--) {
			if (text.GetChar(i) != value[i]) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Counts unescaped '/' in each string, so "/a/b" and "/x/y" match while "/a" does not.
	/// </summary>
	public static bool HasSameSegmentCount(string first, string second, bool escaped) {
		int firstCount = -1;
		int secondCount = -1;
		bool inEscape = false;
		for (int i = 0; i < first.Length; i++) {
			char ch = first[i];
			if (inEscape) {
				inEscape = false;
			}
			else if (escaped && ch == '\\') {
				inEscape = true;
			}
			else if (ch == '/') {
				firstCount++;
			}
		}
		for (int i = 0; i < second.Length; i++) {
			char ch = second[i];
			if (inEscape) {
				inEscape = false;
			}
			else if (escaped && ch == '\\') {
				inEscape = true;
			}
			else if (ch == '/') {
				secondCount++;
			}
		}
		return firstCount == secondCount;
	}
}
}
