namespace DataAccess
{
	internal partial class ItemList<T>
	{
		/// <summary>The item at an index as text (the request validator's URL parameters).</summary>
		public string GetString(int d) { return GetAt(d) as string; }
	}

	public partial class ItemList2<T>
	{
		/// <summary>The items that are of the given type, in order (SelectBinder walks a node's children that are nodes).</summary>
		public ItemList2<T> FilterByType(System.Type type)
		{
			ItemList2<T> result = new ItemList2<T>();
			for (int i = 0; i < GetCount(); i++)
			{
				if (type.IsInstanceOfType(GetAt(i)))
				{
					result.Add(GetAt(i));
				}
			}
			return result;
		}
	}

	internal partial class StringSlicer
	{
		/// <summary>The character at an index of a buffer, as a one-character text (JwtAssertionBuilder compares it with "," and "}").</summary>
		public static string CharAt(TextBuffer a, int d) { return SliceText(a, d, d + 1); }
		public static bool StartsWith(string a, string d) { return a != null && a.StartsWith(d, System.StringComparison.Ordinal); }
	}

	public partial class ItemEnumerator<T>
	{
		/// <summary>The disposal that callers make by name in a finally block (the same as the using statements' one).</summary>
		public void Dispose() { ((System.IDisposable)this).Dispose(); }
	}
}
