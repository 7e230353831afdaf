/*
 * Holds state and helpers shared by the XML stream classes. PathStack records the names of open
 * elements, each with its position among same-named siblings. RepeatPathMap keeps attribute
 * predicate suffixes per path. NormalizePath and CopyKeys turn selector paths into the normalized
 * keys the streams compare against, and ThrowPending and CheckMarkup raise errors found while
 * reading.
 */
using System;


namespace DataAccess
{
    internal class XmlStreamBase
    {public sealed class PathStack
	{
		/// <summary>
		/// The index counts earlier siblings of the same name under the same parent, so pushing
		/// "b", "b", "c" at one depth gives 0, 1, 0. All four arrays double together when full.
		/// </summary>
		public void Push(String b)
		{
			if (count == capacity)
			{
				capacity *= 2;
				string[] d = new string[capacity];
				Clock.CopyArray(names, 0, d, 0, count);
				names = d;
				int[] e = new int[capacity];
				Clock.CopyArray(indexes, 0, e, 0, count);
				indexes = e;
				ObjectList2[] g = new ObjectList2[capacity];
				Clock.CopyArray(seenNames, 0, g, 0, count);
				seenNames = g;
				ObjectList2[] h = new ObjectList2[capacity];
				Clock.CopyArray(seenCounts, 0, h, 0, count);
				seenCounts = h;
			}
			if (seenNames[count] == null)
			{
				seenNames[count] = new ObjectList2();
				seenCounts[count] = new ObjectList2();
			}
			int ac = 0;
			int index = seenNames[count].IndexOf(b);
			if (index >= 0)
			{
				ac = (int)seenCounts[count].GetAt(index);
				ac = ac + 1;
				seenCounts[count][index] = ac;
			}
			else
			{
				seenNames[count].Add(b);
				seenCounts[count].Add(ac);
			}
			names[count] = b;
			indexes[count] = ac;
			count = count + 1;
		}

		/// <summary>
		/// Drops the name lists one level below the popped element, so counts start over under the
		/// next parent while the popped element's own siblings keep counting.
		/// </summary>
		public void Pop()
		{
			if (count <= 0)
			{
				return;
			}
			if (count < seenNames.Length)
			{
				seenNames[count] = null;
				seenCounts[count] = null;
			}
			count = count - 1;
		}

		public string NameAt(int b)
		{
			return names[b];
		}

		/// <summary>
		/// Returns -1 when the stack is empty.
		/// </summary>
		public int CurrentIndex()
		{
			if (count == 0)
			{
				return -1;
			}
			return indexes[count - 1];
		}

		public int IndexAt(int b)
		{
			return indexes[b];
		}

		public int Count()
		{
			return count;
		}

		private string[] names = new string[16];

		private int[] indexes = new int[16];

		private ObjectList2[] seenNames = new ObjectList2[16];

		private ObjectList2[] seenCounts = new ObjectList2[16];

		private int count = 0;

		private int capacity = 16;
	}

	public sealed class RepeatPathMap
	{
		/// <summary>
		/// Nothing is stored when d.n() returns 0, so Lookup then returns null.
		/// </summary>
		public void Register(String b, ConnectionWrapper d)
		{
			int e = d.n();
			if (e == 0)
			{
				return;
			}
			string[] g = new string[e];
			for (int h = 0; h < e; h++)
			{
				g[h] = "[@" + d.a(h) + "=" + d.w(h) + "]";
			}
			entries.Put(b, g);
		}

		public void Unregister(String b)
		{
			entries.Extract(b);
		}

		public string[] Lookup(String b)
		{
			if (!entries.ContainsKey(b))
			{
				return null;
			}
			string[] d = entries.Get(b);
			string[] e = new string[d.Length];
			for (int g = 0; g < d.Length; g++)
			{
				e[g] = b + d[g];
			}
			return e;
		}

		private KeyValueMap<String, String[]> entries = new KeyValueMap<String, String[]>();
	}public static string WildcardChar = "%";

	public System.Exception PendingException;

	protected internal string PendingMarkup = null;

	protected internal string Charset = "utf-8";

	protected internal bool LowerCaseKeys = true;

	protected internal string XmlPrefix = "";

	/// <summary>
	/// CopyKeys sizes its map to the first of these above twice the key count, so 10 keys give 20
	/// and then 23; beyond 401, plain 2 × count is used.
	/// </summary>
	internal static int[] PrimeSizes = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401 };

	/// <summary>
	/// PendingException is not cleared here, so each later call throws again.
	/// </summary>
	public void ThrowPending()
	{
		if (PendingException != null)
		{
			if (PendingException is ProviderException)
			{
				throw (ProviderException)PendingException;
			}
			throw new ProviderException("XML parsing error.", StringUtil.sw(PendingException));
		}
	}

	/// <summary>
	/// Backslashes become '/', '*' becomes WildcardChar, a leading '/' is added and a trailing one
	/// removed, except for "/" itself. With d set, "[0]" is removed. In each non-empty piece, text
	/// up to the first ':' before any '[' is dropped, and only the last piece keeps its bracket predicate.
	/// </summary>
	public static String NormalizePath(String b, bool d)
	{
		if (StringUtil.IsNullOrEmpty(b))
		{
			return "";
		}
		b = b.Replace("\\", "/");
		b = b.Replace("*", WildcardChar);
		if (!b.StartsWith("/"))
		{
			b = "/" + b;
		}
		if (b.EndsWith("/"))
		{
			if (b.Length == 1)
			{
				return b;
			}
			b = StringSlicer.Range(b, 0, b.Length - 1);
		}
		if (d)
		{
			b = b.Replace("[0]", "");
		}
		String[] e = StringUtil.Yd(b, "/");
		b = "";
		int h = e.Length;
		for (int g = 0; g < h; g++)
		{
			if (!StringUtil.IsNullOrEmpty(e[g]))
			{
				String k = e[g];
				int j = k.IndexOf('[');
				// The ':' search stops at '[' so a colon inside a predicate is not taken for a
				// prefix. With no colon, i is -1 and the piece is kept whole.
				int i = j >= 0 ? k.IndexOf(':', 0, j) : k.IndexOf(':');
				if (g == e.Length - 1 && j > 0)
				{
					b = b + "/" + StringSlicer.Range(k, i + 1, j);
					String l = StringUtil.CL(StringSlicer.TailOf(k, j), "\\s+|&quot;", "");
					b += l;
				}
				else
				{
					b = b + "/" + StringSlicer.Range(k, i + 1, k.Length);
				}
			}
		}
		return b;
	}

	public ColumnIndex CopySelectors(ColumnIndex b)
	{
		return CopyKeys(b, this.LowerCaseKeys, true);
	}

	/// <summary>
	/// A null map yields an empty one. d lowercases each value, and e is passed to NormalizePath to
	/// control "[0]" removal.
	/// </summary>
	public ColumnIndex CopyKeys(ColumnIndex b, bool d, bool e)
	{
		if (b == null)
		{
			return new ColumnIndex(1);
		}
		int g = b.GetCount() * 2;
		int h = PrimeSizes.Length;
		for (int i = 0; i < h; i++)
		{
			if (PrimeSizes[i] > g)
			{
				g = PrimeSizes[i];
				break;
			}
		}
		ColumnIndex map = new ColumnIndex(g);
		DictionaryEnumerator cursor = b.GetCursor();
		while (cursor.HasValue())
		{
			String n = (String)cursor.GetValue();
			String l = (String)b.GetValue(n);
			String k = NormalizePath(n, e);
			map.Put(k, d ? l.ToLower() : l);
		}
		return map;
	}

	/// <summary>
	/// The check runs only while PendingMarkup is set, and a value that passes is cleared so it is
	/// not checked again.
	/// </summary>
	protected internal void CheckMarkup()
	{
		if (PendingMarkup != null && !PendingMarkup.Contains(StringUtil.II(XmlPrefix, "xml")))
		{
			throw JsonErrorFactory.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new Object[]
			{
				PendingMarkup
			});
		}
		if (PendingMarkup != null)
		{
			PendingMarkup = null;
		}
	}
}
}
