using System;
using System.Collections;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;

namespace SqlFunctions
{
	// For 087's callers named on each member.
	public static partial class StringUtil2
	{
		/// <summary>The text with each "{name}" replaced by the value of that name (ReplicateCommand.QueryMinDate: the
		/// configured query's {table} and {time_check_column}, as 088's CacheReplicator and 089's ReplicateStatementExecutor
		/// fill the same two at the same place; "{name}" is the placeholder form of 090's JsonProviderBase). Names ignore case;
		/// a placeholder without a value stays.</summary>
		public static string ReplaceTokens(string text, SynchronizedHashtable values)
		{
			if (text == null || values == null)
			{
				return text;
			}
			foreach (DictionaryEntry entry in values)
			{
				string token = "{" + entry.Key + "}";
				int at;
				while ((at = text.IndexOf(token, StringComparison.OrdinalIgnoreCase)) >= 0)
				{
					text = text.Substring(0, at) + Convert.ToString(entry.Value) + text.Substring(at + token.Length);
				}
			}
			return text;
		}

		/// <summary>A resource of the calling assembly by name, from its resource set of the given base name (LocalInfoConnect:
		/// the definitions in "HierarchyData"; 088's and 090's twins read the same set). A missing set or resource throws,
		/// which the caller reports as an unreadable resource file.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Qa(string baseName, string name)
		{
			Assembly assembly = Assembly.GetCallingAssembly();
			string resources = Array.Find(assembly.GetManifestResourceNames(), n => n == baseName + ".resources" || n.EndsWith("." + baseName + ".resources", StringComparison.Ordinal));
			if (resources == null)
			{
				throw new MissingManifestResourceException("No resources named " + baseName + " in " + assembly.GetName().Name + ".");
			}
			object value = new ResourceManager(resources.Substring(0, resources.Length - ".resources".Length), assembly).GetObject(name);
			if (value == null)
			{
				throw new MissingManifestResourceException("No resource " + name + " in " + baseName + ".");
			}
			return value;
		}

		/// <summary>The literal text of a LIKE pattern (MetadataTable.BuildFilter: a metadata filter is an exact name when its
		/// pattern has no live wildcard): the escape character makes the next character literal; null when a special
		/// character (MetadataTable's wildcards) stands unescaped.</summary>
		public static string or(string pattern, char[] specials, char escape)
		{
			if (pattern == null)
			{
				return null;
			}
			StringBuilder text = new StringBuilder(pattern.Length);
			for (int i = 0; i < pattern.Length; i++)
			{
				char c = pattern[i];
				if (c == escape && i + 1 < pattern.Length)
				{
					text.Append(pattern[++i]);
				}
				else if (Array.IndexOf(specials, c) >= 0)
				{
					return null;
				}
				else
				{
					text.Append(c);
				}
			}
			return text.ToString();
		}

		/// <summary>Whether there is no text (the literal of a pattern with live wildcards, a filter not given); else the text is
		/// appended to the builder (MetadataTable.BuildFilter, ForeignKeys' type filter: what is compared is what it leaves).</summary>
		public static bool Qk(string text, TextBuilder builder)
		{
			if (text == null)
			{
				return true;
			}
			builder.Append(text);
			return false;
		}
	}
}
