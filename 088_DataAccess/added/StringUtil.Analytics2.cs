using System;

namespace DataAccess
{
	internal static partial class StringUtil
	{
		public static bool Contains(string text, string part, bool ignoreCase) { return ContainsText(text, part, ignoreCase); }
		public static bool StartsWith(string text, string prefix, bool ignoreCase) { return CS(text, prefix, ignoreCase); }
		public static string DefaultIfEmpty(string text, string defaultValue) { return string.IsNullOrEmpty(text) ? defaultValue : text; }
		public static string NullToEmpty(string text) { return text ?? ""; }
		public static string BoolToString(bool value) { return value ? "true" : "false"; }
		public static int ToInt32OrDefault(string text, int defaultValue) { return ToInteger(text, defaultValue); }
		public static string[] SplitTokens(string text, bool removeEmpty, string separator) { return SplitAndTrim(text, removeEmpty, separator); }
		public static string[] SplitValues(string text, bool removeEmpty, string separator) { return SplitAndTrim(text, removeEmpty, separator); }
		public static void CopyValues(ConnectionProperties2 source, ConnectionProperties2 target, bool flag) { QM(source, target, flag); }

		public static string[] ToArray(ItemList2<string> items)
		{
			string[] values = new string[items.GetCount()];
			for (int i = 0; i < values.Length; i++)
				values[i] = items.GetAt(i);
			return values;
		}

		public static string[] ToStringArray(ItemList<string> items)
		{
			string[] values = new string[items.GetCount()];
			for (int i = 0; i < values.Length; i++)
				values[i] = items.GetAt(i);
			return values;
		}

		public static bool ArrayContains(string[] values, string value, bool ignoreCase)
		{
			return values != null && Array.Exists(values, v => string.Equals(v, value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
		}

		public static bool ListContains(ItemList2<string> values, string value, bool ignoreCase) { return ArrayContains(ToArray(values), value, ignoreCase); }

		/// <summary>The keys of a map, as texts.</summary>
		public static string[] GetKeys(ColumnIndex map)
		{
			string[] keys = new string[map.Count];
			int i = 0;
			foreach (object key in map.Keys)
				keys[i++] = (string)key;
			return keys;
		}
	}
}
