/*
 * Keeps an ordered list of HeaderField name/value pairs that callers search by name, or by name
 * and value, and then read back by index. Built with false, the list starts with a fixed set of
 * common header pairs. Built with true, it starts empty. AddEntry appends to the end and charges
 * each new pair to Size as name length plus value length plus 32, while the preloaded pairs cost
 * nothing. Lookups scan from index 0 and stop at the first hit, so a preloaded pair is found
 * before a later appended duplicate.
 */
using System;

namespace DataAccess
{
	internal sealed class DynamicTable
	{
		/// <summary>
		/// Kept from the constructor argument; true skips the preloaded list.
		/// </summary>
		private bool startEmpty;

		/// <summary>
		/// HeaderField objects in insertion order; every index returned by FindExact, FindName and
		/// AddEntry is a position in this list and is what GetEntry expects.
		/// </summary>
		private ObjectList3 entries = new ObjectList3();

		/// <summary>
		/// Counts AddEntry calls since construction; the preloaded pairs are not counted and
		/// nothing here ever lowers it.
		/// </summary>
		private long insertCount;

		/// <summary>
		/// Stored value, read and written only through GetCapacity and SetCapacity; no method here
		/// checks Size against it.
		/// </summary>
		private long capacity;

		/// <summary>
		/// Running cost of appended pairs; only AddEntry raises it and nothing in this class lowers
		/// it.
		/// </summary>
		public long Size;

		public long MaxSize;

		/// <summary>
		/// With a false, InitializeEntries replaces the empty list from the field initializer with
		/// the preloaded pairs; Size and insertCount stay 0 either way.
		/// </summary>
		public DynamicTable(bool a)
		{
			startEmpty = a;
			if (!startEmpty)
			{
				InitializeEntries();
			}
		}

		public long GetCapacity()
		{
			return capacity;
		}

		public void SetCapacity(long a)
		{
			capacity = a;
		}

		public long GetInsertCount()
		{
			return insertCount;
		}

		/// <summary>
		/// Returns the index of the first entry whose name passes StringUtil2.Gd against a and
		/// whose value equals b, or -1 when none does or the list is empty. The value test uses
		/// string.Equals, so it is ordinal and case-sensitive.
		/// </summary>
		public int FindExact(string a, string b)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				HeaderField field = (HeaderField)entries[i];
				if (StringUtil2.Gd(field.GetName(), a) && field.GetValue().Equals(b))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Same first-match scan as FindExact but on the name alone, so a name with several entries
		/// yields the lowest index among those that pass.
		/// </summary>
		public int FindName(string a)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				if (StringUtil2.Gd(((HeaderField)entries[i]).GetName(), a))
				{
					return i;
				}
			}
			return -1;
		}

		public HeaderField GetEntry(int a)
		{
			return (HeaderField)entries[a];
		}

		public bool Contains(string a, string b)
		{
			return false;
		}

		/// <summary>
		/// Appends after every existing entry and returns the new index; this class never removes
		/// entries, so indices handed out earlier stay valid.
		/// </summary>
		public int AddEntry(string a, string b)
		{
			entries.Add(new HeaderField(a, b));
			// Cost is the char lengths plus a fixed 32 per pair: adding "ab" and "xyz" raises Size
			// by 2 + 3 + 32 = 37. A null a or b throws here, after the pair is already in entries.
			Size += a.Length + b.Length + 32;
			insertCount++;
			return entries.Count - 1;
		}

		/// <summary>
		/// Rebuilds the list from scratch in a fixed order; because the searches return the first
		/// match, reordering these lines changes the indices callers get back.
		/// </summary>
		private void InitializeEntries()
		{
			entries = new ObjectList3();
			entries.Add(new HeaderField(":authority", ""));
			entries.Add(new HeaderField(":path", "/"));
			entries.Add(new HeaderField("age", "0"));
			entries.Add(new HeaderField("content-disposition", ""));
			entries.Add(new HeaderField("content-length", "0"));
			entries.Add(new HeaderField("cookie", ""));
			entries.Add(new HeaderField("date", ""));
			entries.Add(new HeaderField("etag", ""));
			entries.Add(new HeaderField("if-modified-since", ""));
			entries.Add(new HeaderField("if-none-match", ""));
			entries.Add(new HeaderField("last-modified", ""));
			entries.Add(new HeaderField("link", ""));
			entries.Add(new HeaderField("location", ""));
			entries.Add(new HeaderField("referer", ""));
			entries.Add(new HeaderField("set-cookie", ""));
			entries.Add(new HeaderField(":method", "CONNECT"));
			entries.Add(new HeaderField(":method", "DELETE"));
			entries.Add(new HeaderField(":method", "GET"));
			entries.Add(new HeaderField(":method", "HEAD"));
			entries.Add(new HeaderField(":method", "OPTIONS"));
			entries.Add(new HeaderField(":method", "POST"));
			entries.Add(new HeaderField(":method", "PUT"));
			entries.Add(new HeaderField(":scheme", "http"));
			entries.Add(new HeaderField(":scheme", "https"));
			entries.Add(new HeaderField(":status", "103"));
			entries.Add(new HeaderField(":status", "200"));
			entries.Add(new HeaderField(":status", "304"));
			entries.Add(new HeaderField(":status", "404"));
			entries.Add(new HeaderField(":status", "503"));
			entries.Add(new HeaderField("accept", "*/*"));
			entries.Add(new HeaderField("accept", "application/dns-message"));
			entries.Add(new HeaderField("accept-encoding", "gzip, deflate, br"));
			entries.Add(new HeaderField("accept-ranges", "bytes"));
			entries.Add(new HeaderField("access-control-allow-headers", "cache-control"));
			entries.Add(new HeaderField("access-control-allow-headers", "content-type"));
			entries.Add(new HeaderField("access-control-allow-origin", "*"));
			entries.Add(new HeaderField("cache-control", "max-age=0"));
			entries.Add(new HeaderField("cache-control", "max-age=2592000"));
			entries.Add(new HeaderField("cache-control", "max-age=604800"));
			entries.Add(new HeaderField("cache-control", "no-cache"));
			entries.Add(new HeaderField("cache-control", "no-store"));
			entries.Add(new HeaderField("cache-control", "public, max-age=31536000"));
			entries.Add(new HeaderField("content-encoding", "br"));
			entries.Add(new HeaderField("content-encoding", "gzip"));
			entries.Add(new HeaderField("content-type", "application/dns-message"));
			entries.Add(new HeaderField("content-type", "application/javascript"));
			entries.Add(new HeaderField("content-type", "application/json"));
			entries.Add(new HeaderField("content-type", "application/x-www-form-urlencoded"));
			entries.Add(new HeaderField("content-type", "image/gif"));
			entries.Add(new HeaderField("content-type", "image/jpeg"));
			entries.Add(new HeaderField("content-type", "image/png"));
			entries.Add(new HeaderField("content-type", "text/css"));
			entries.Add(new HeaderField("content-type", "text/html;charset=utf-8"));
			entries.Add(new HeaderField("content-type", "text/plain"));
			entries.Add(new HeaderField("content-type", "text/plain;charset=utf-8"));
			entries.Add(new HeaderField("range", "bytes=0-"));
			entries.Add(new HeaderField("strict-transport-security", "max-age=31536000"));
			entries.Add(new HeaderField("strict-transport-security", "max-age=31536000;includesubdomains"));
			entries.Add(new HeaderField("strict-transport-security", "max-age=31536000;includesubdomains;preload"));
			entries.Add(new HeaderField("vary", "accept-encoding"));
			entries.Add(new HeaderField("vary", "origin"));
			entries.Add(new HeaderField("x-content-type-options", "nosniff"));
			entries.Add(new HeaderField("x-xss-protection", "1; mode=block"));
			entries.Add(new HeaderField(":status", "100"));
			entries.Add(new HeaderField(":status", "204"));
			entries.Add(new HeaderField(":status", "206"));
			entries.Add(new HeaderField(":status", "302"));
			entries.Add(new HeaderField(":status", "400"));
			entries.Add(new HeaderField(":status", "403"));
			entries.Add(new HeaderField(":status", "421"));
			entries.Add(new HeaderField(":status", "425"));
			entries.Add(new HeaderField(":status", "500"));
			entries.Add(new HeaderField("accept-language", ""));
			entries.Add(new HeaderField("access-control-allow-credentials", "FALSE"));
			entries.Add(new HeaderField("access-control-allow-credentials", "TRUE"));
			entries.Add(new HeaderField("access-control-allow-headers", "*"));
			entries.Add(new HeaderField("access-control-allow-methods", "get"));
			entries.Add(new HeaderField("access-control-allow-methods", "get, post, options"));
			entries.Add(new HeaderField("access-control-allow-methods", "options"));
			entries.Add(new HeaderField("access-control-expose-headers", "content-length"));
			entries.Add(new HeaderField("access-control-request-headers", "content-type"));
			entries.Add(new HeaderField("access-control-request-method", "get"));
			entries.Add(new HeaderField("access-control-request-method", "post"));
			entries.Add(new HeaderField("alt-svc", "clear"));
			entries.Add(new HeaderField("authorization", ""));
			entries.Add(new HeaderField("content-security-policy", "script-src 'none';object-src 'none';base-uri 'none'"));
			entries.Add(new HeaderField("early-data", "1"));
			entries.Add(new HeaderField("expect-ct", ""));
			entries.Add(new HeaderField("forwarded", ""));
			entries.Add(new HeaderField("if-range", ""));
			entries.Add(new HeaderField("origin", ""));
			entries.Add(new HeaderField("purpose", "prefetch"));
			entries.Add(new HeaderField("server", ""));
			entries.Add(new HeaderField("timing-allow-origin", "*"));
			entries.Add(new HeaderField("upgrade-insecure-requests", "1"));
			entries.Add(new HeaderField("user-agent", ""));
			entries.Add(new HeaderField("x-forwarded-for", ""));
			entries.Add(new HeaderField("x-frame-options", "deny"));
			entries.Add(new HeaderField("x-frame-options", "sameorigin"));
		}
	}
}
