/*
 * Holds a fixed list of common header pairs, followed by pairs added at run time, with a size that
 * counts only the added pairs. Index 0 is an empty placeholder, so the fixed pairs occupy 1 to 61
 * and Insert puts each new pair at 62, pushing older additions to higher indices. EvictTo drops
 * pairs from the end, oldest addition first, until size fits the limit. Lookups skip index 0 and
 * return the first match.
 */
using System;

namespace DataAccess
{
	internal sealed class StaticTable
	{
		/// <summary>
		/// Sum over added pairs of name length plus value length plus 32; the fixed pairs cost
		/// nothing.
		/// </summary>
		private int size;

		private ObjectList3 entries = new ObjectList3();

		internal StaticTable()
		{
			Reset();
		}

		/// <summary>
		/// Discards every added pair and restores the placeholder and the fixed pairs, leaving 62
		/// entries and size 0.
		/// </summary>
		public void Reset()
		{
			size = 0;
			entries.Clear();
			entries.Add(new HeaderField("", ""));
			entries.Add(new HeaderField(":authority", ""));
			entries.Add(new HeaderField(":method", "GET"));
			entries.Add(new HeaderField(":method", "POST"));
			entries.Add(new HeaderField(":path", "/"));
			entries.Add(new HeaderField(":path", "/index.html"));
			entries.Add(new HeaderField(":scheme", "http"));
			entries.Add(new HeaderField(":scheme", "https"));
			entries.Add(new HeaderField(":status", "200"));
			entries.Add(new HeaderField(":status", "204"));
			entries.Add(new HeaderField(":status", "206"));
			entries.Add(new HeaderField(":status", "304"));
			entries.Add(new HeaderField(":status", "400"));
			entries.Add(new HeaderField(":status", "404"));
			entries.Add(new HeaderField(":status", "500"));
			entries.Add(new HeaderField("accept-charset", ""));
			entries.Add(new HeaderField("accept-encoding", "gzip, deflate"));
			entries.Add(new HeaderField("accept-language", ""));
			entries.Add(new HeaderField("accept-ranges", ""));
			entries.Add(new HeaderField("accept", ""));
			entries.Add(new HeaderField("access-control-allow-origin", ""));
			entries.Add(new HeaderField("age", ""));
			entries.Add(new HeaderField("allow", ""));
			entries.Add(new HeaderField("authorization", ""));
			entries.Add(new HeaderField("cache-control", ""));
			entries.Add(new HeaderField("content-disposition", ""));
			entries.Add(new HeaderField("content-encoding", ""));
			entries.Add(new HeaderField("content-language", ""));
			entries.Add(new HeaderField("content-length", ""));
			entries.Add(new HeaderField("content-location", ""));
			entries.Add(new HeaderField("content-range", ""));
			entries.Add(new HeaderField("content-type", ""));
			entries.Add(new HeaderField("cookie", ""));
			entries.Add(new HeaderField("date", ""));
			entries.Add(new HeaderField("etag", ""));
			entries.Add(new HeaderField("expect", ""));
			entries.Add(new HeaderField("expires", ""));
			entries.Add(new HeaderField("from", ""));
			entries.Add(new HeaderField("host", ""));
			entries.Add(new HeaderField("if-match", ""));
			entries.Add(new HeaderField("if-modified-since", ""));
			entries.Add(new HeaderField("if-none-match", ""));
			entries.Add(new HeaderField("if-range", ""));
			entries.Add(new HeaderField("if-unmodified-since", ""));
			entries.Add(new HeaderField("last-modified", ""));
			entries.Add(new HeaderField("link", ""));
			entries.Add(new HeaderField("location", ""));
			entries.Add(new HeaderField("max-forwards", ""));
			entries.Add(new HeaderField("proxy-authenticate", ""));
			entries.Add(new HeaderField("proxy-authorization", ""));
			entries.Add(new HeaderField("range", ""));
			entries.Add(new HeaderField("referer", ""));
			entries.Add(new HeaderField("refresh", ""));
			entries.Add(new HeaderField("retry-after", ""));
			entries.Add(new HeaderField("server", ""));
			entries.Add(new HeaderField("set-cookie", ""));
			entries.Add(new HeaderField("strict-transport-security", ""));
			entries.Add(new HeaderField("transfer-encoding", ""));
			entries.Add(new HeaderField("user-agent", ""));
			entries.Add(new HeaderField("vary", ""));
			entries.Add(new HeaderField("via", ""));
			entries.Add(new HeaderField("www-authenticate", ""));
		}

		public HeaderField GetEntry(int a)
		{
			return (HeaderField)entries[a];
		}

		/// <summary>
		/// Removes the last entry while size exceeds a, and the test is strict: with size 35,
		/// EvictTo(35) removes nothing. For any a of 0 or more, the loop stops before reaching the
		/// fixed pairs.
		/// </summary>
		public void EvictTo(int a)
		{
			while (size > a)
			{
				int index = entries.Count - 1;
				HeaderField field = (HeaderField)entries[index];
				entries.Remove(field);
				size -= field.GetName().Length + field.GetValue().Length + 32;
			}
		}

		/// <summary>
		/// Inserts right after the fixed pairs, relying on Reset having left exactly 62 entries.
		/// Adding "ab" and "c" adds 2 + 1 + 32 = 35 to size.
		/// </summary>
		public void Insert(string a, string b)
		{
			entries.Insert(62, new HeaderField(a, b));
			size += a.Length + b.Length + 32;
		}

		/// <summary>
		/// Matches name and value with ordinal string.Equals and returns an index usable with
		/// GetEntry, or -1.
		/// </summary>
		public int IndexOfField(HeaderField a)
		{
			for (int i = 1; i < entries.Count; i++)
			{
				if (((HeaderField)entries[i]).GetName().Equals(a.GetName()) && ((HeaderField)entries[i]).GetValue().Equals(a.GetValue()))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Name-only form of the same scan, returning the lowest match from index 1 upward, or -1.
		/// </summary>
		public int FindName(string a)
		{
			int result = -1;
			for (int i = 1; i < entries.Count; i++)
			{
				if (((HeaderField)entries[i]).GetName().Equals(a))
				{
					result = i;
					return result;
				}
			}
			return result;
		}
	}
}
