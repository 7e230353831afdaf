/*
 * Holds a route key with its tag, prefix and source text, and matches a value against the source,
 * the key or the prefixed path.
 */
using System;
namespace SqlFunctions
{
	internal sealed class RouteEntry
	{
		public string Key;
		public string Tag;
		public string Prefix;
		public string Source;
		public RouteEntry()
		{
			Key = "";
			Tag = "";
			Prefix = "";
			Source = "";
		}
		public RouteEntry(string key)
		{
			Key = key;
			Tag = "";
			Prefix = "";
			Source = key;
		}
		public RouteEntry(string tag, string key, string prefix, string source)
		{
			Key = key;
			Tag = tag;
			Prefix = prefix;
			Source = source;
		}
		/// <summary>
		/// Joins prefix and key with at most one added slash: prefix "a" and key "b" give "a/b",
		/// prefix "a/" also gives "a/b", and an empty prefix gives "b".
		/// </summary>
		public string BuildPath()
		{
			string path = Key;
			if (Prefix.Length > 0 && !Prefix.EndsWith("/", StringComparison.Ordinal))
			{
				path = "/" + path;
			}
			path = Prefix + path;
			return path;
		}
		public bool Matches(string value)
		{
			return ByteUtility.TextEquals(Source, value) || ByteUtility.TextEquals(Key, value) || ByteUtility.TextEquals(value, BuildPath());
		}
	}
}
