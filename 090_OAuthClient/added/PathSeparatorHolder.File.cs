// The file services name a local path LocalFile (ConfigParser, the FTP, SCP and cloud file clients): it is PathSeparatorHolder.
global using LocalFile = OAuthClient.PathSeparatorHolder;

using System.IO;

namespace OAuthClient
{
	/// <summary>A local path as a file: whether it exists and what it is, its name, parent and absolute form, a folder's entries.</summary>
	internal partial class PathSeparatorHolder
	{
		/// <summary>True when a file or a folder stands at the path.</summary>
		public bool r() { return File.Exists(this.path) || Directory.Exists(this.path); }

		/// <summary>True when the file can be read: it exists and is no folder.</summary>
		public bool VU() { return File.Exists(this.path); }

		/// <summary>True when the path is a folder.</summary>
		public bool Z() { return Directory.Exists(this.path); }

		/// <summary>The path as given.</summary>
		public string i() { return this.path; }

		/// <summary>The last name of the path.</summary>
		public string j() { return Path.GetFileName(this.path.TrimEnd('/', '\\')); }

		/// <summary>The folder part of the path, null when it has none.</summary>
		public string V()
		{
			string parent = Path.GetDirectoryName(this.path.TrimEnd('/', '\\'));
			return string.IsNullOrEmpty(parent) ? null : parent;
		}

		/// <summary>The path in its absolute form.</summary>
		public PathSeparatorHolder N() { return new PathSeparatorHolder(Path.GetFullPath(this.path)); }

		/// <summary>The paths of a folder's entries, null when the path is no folder.</summary>
		public string[] Vj() { return Directory.Exists(this.path) ? Directory.GetFileSystemEntries(this.path) : null; }
	}

	/// <summary>Keyword comparisons of the configuration files.</summary>
	internal static class StringUtil3
	{
		/// <summary>True when the two texts are equal without regard to case.</summary>
		public static bool i(string a, string b) { return string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase); }

		/// <summary>The part of a text from begin up to (not including) end.</summary>
		public static string S(string text, int begin, int end) { return text.Substring(begin, end - begin); }
	}

	/// <summary>The names under which the configuration parser builds its text.</summary>
	internal partial class TextBuilder
	{
		public TextBuilder(int capacity) : this()
		{
		}

		public void nwd(char value) { this.AppendChar(value); }

		public void t(int length) { this.SetLength(length); }
	}
}
