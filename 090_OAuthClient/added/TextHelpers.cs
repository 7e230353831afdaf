using System;
using System.Collections;
using System.Text;

namespace OAuthClient
{
	/// <summary>A growing text; positions, ranges and searches follow the callers (end index exclusive).</summary>
	public class TextBuilder2
	{
		private readonly StringBuilder text;

		public TextBuilder2()
		{
			this.text = new StringBuilder();
		}

		public TextBuilder2(int capacity)
		{
			this.text = new StringBuilder(capacity);
		}

		public TextBuilder2(string value)
		{
			this.text = new StringBuilder(value ?? "");
		}

		public TextBuilder2 nwd(string value)
		{
			this.text.Append(value);
			return this;
		}

		public TextBuilder2 nwd(char value)
		{
			this.text.Append(value);
			return this;
		}

		public TextBuilder2 nwd(object value)
		{
			this.text.Append(value);
			return this;
		}

		public TextBuilder2 Append(string value) { return this.nwd(value); }
		public TextBuilder2 Append(char value) { return this.nwd(value); }

		public void Kb(char[] chars, int offset, int count) { this.text.Append(chars, offset, count); }
		public void Insert(int index, string value) { this.text.Insert(index, value); }

		public int t() { return this.text.Length; }
		public int Length() { return this.text.Length; }
		public int GetLength() { return this.text.Length; }
		public void t(int length) { this.text.Length = length; }
		public void SetLength(int length) { this.text.Length = length; }

		public char D(int index) { return this.text[index]; }
		public char CharAt(int index) { return this.text[index]; }

		public int M(string value) { return this.text.ToString().IndexOf(value, StringComparison.Ordinal); }
		public int P(string value, int start) { return this.text.ToString().IndexOf(value, start, StringComparison.Ordinal); }
		public int S(string value) { return this.text.ToString().LastIndexOf(value, StringComparison.Ordinal); }

		/// <summary>Replaces the characters from start up to end with the value.</summary>
		public void F(int start, int end, string value)
		{
			this.text.Remove(start, end - start);
			this.text.Insert(start, value);
		}

		public override string ToString() { return this.text.ToString(); }
	}

	/// <summary>String helpers with (start, end) ranges.</summary>
	internal static partial class StringHelper
	{
		/// <summary>The part of the text from start up to end.</summary>
		public static string S(string s, int start, int end) { return s.Substring(start, end - start); }
		public static string S(string s, int start) { return s.Substring(start); }
		public static string Substring(string s, int start, int end) { return S(s, start, end); }
		public static string Substring(string s, int start) { return S(s, start); }
		public static string Slice(string s, int start, int end) { return S(s, start, end); }
		public static string Slice(string s, int start) { return S(s, start); }

		public static string g(TextBuilder2 builder, int start, int end) { return S(builder.ToString(), start, end); }
		public static string g(TextBuilder2 builder, int start) { return S(builder.ToString(), start); }

		public static bool i(string a, string b) { return string.Equals(a, b, StringComparison.Ordinal); }
		public static bool AreEqual(string a, string b) { return i(a, b); }
		public static bool EqualsText(string a, string b) { return i(a, b); }
		public static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		public static string[] H(string s, string separator) { return s.Split(new string[] { separator }, StringSplitOptions.None); }
	}

	/// <summary>Array copies and the clock in milliseconds.</summary>
	internal static class BufferCopy
	{
		public static void a(Array source, int sourceIndex, Array target, int targetIndex, int length)
		{
			Array.Copy(source, sourceIndex, target, targetIndex, length);
		}

		public static void Copy(Array source, int sourceIndex, Array target, int targetIndex, int length)
		{
			Array.Copy(source, sourceIndex, target, targetIndex, length);
		}

		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public static long V() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
		public static long NowMillis() { return V(); }
		public static long CurrentTimeMillis() { return V(); }
	}

	/// <summary>A list of objects read by position.</summary>
	public class ItemList2
	{
		private ArrayList items;

		public ItemList2()
		{
			this.items = new ArrayList();
		}

		public ItemList2(int capacity)
		{
			this.items = new ArrayList(Math.Max(capacity, 0));
		}

		public ItemList2(ICollection values)
		{
			this.items = new ArrayList(values);
		}

		public int Capacity { set { this.items.Capacity = Math.Max(value, this.items.Count); } }

		public void Add(object item) { this.items.Add(item); }
		public void g(object item) { this.items.Add(item); }
		/// <summary>Adds every item of the other list.</summary>
		public void S(ItemList2 other) { this.items.AddRange(other.items); }

		public int D() { return this.items.Count; }
		public int H() { return this.items.Count; }
		public int Size() { return this.items.Count; }
		public int GetCount() { return this.items.Count; }
		public int GetSize() { return this.items.Count; }

		public object q(int index) { return this.items[index]; }
		public object i(int index) { return this.items[index]; }
		public object P(int index) { return this.items[index]; }
		public object Get(int index) { return this.items[index]; }
		public object GetAt(int index) { return this.items[index]; }
		public object GetItem(int index) { return this.items[index]; }
		public object ItemAt(int index) { return this.items[index]; }
		public object GetValue(int index) { return this.items[index]; }

		/// <summary>Sets the item at the index.</summary>
		public void S(int index, object item) { this.items[index] = item; }
		public void SetAt(int index, object item) { this.items[index] = item; }
		public void i(object item, int index) { this.items[index] = item; }
		public void Set(object item, int index) { this.items[index] = item; }
		public void SetValue(object item, int index) { this.items[index] = item; }
		public void SetElementAt(object item, int index) { this.items[index] = item; }

		/// <summary>Inserts the item at the index.</summary>
		public void H(object item, int index) { this.items.Insert(index, item); }
		public void g(int index, object item) { this.items.Insert(index, item); }
		public void InsertElementAt(object item, int index) { this.items.Insert(index, item); }

		public void H(int index) { this.items.RemoveAt(index); }
		public void B(int index) { this.items.RemoveAt(index); }
		public void RemoveElementAt(int index) { this.items.RemoveAt(index); }

		/// <summary>Cuts the list to the given size, or fills it with nulls up to it.</summary>
		public void SetSize(int size)
		{
			if (size < this.items.Count)
			{
				this.items.RemoveRange(size, this.items.Count - size);
			}
			while (this.items.Count < size)
			{
				this.items.Add(null);
			}
		}

		public void Clear() { this.items.Clear(); }

		public object Clone()
		{
			ItemList2 copy = new ItemList2();
			copy.items = new ArrayList(this.items);
			return copy;
		}

		public AttributeEnumerator j() { return new AttributeEnumerator(this.items); }
	}
}
