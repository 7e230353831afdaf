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
		public TextBuilder2 Append(object value) { return this.nwd(value); }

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

		/// <summary>Reverses the characters in place.</summary>
		public TextBuilder2 Reverse()
		{
			char[] chars = this.text.ToString().ToCharArray();
			System.Array.Reverse(chars);
			this.text.Clear().Append(chars);
			return this;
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
		public static string Substring(TextBuilder2 builder, int start, int end) { return g(builder, start, end); }

		/// <summary>Equal texts without regard to case (TypeDetector: "true or false in any case"; 087's twins compare with EqualsIgnoreCase).</summary>
		public static bool i(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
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

	/// <summary>A list of objects read by position: a .NET ArrayList with the names that the callers use.</summary>
	public class ItemList2 : ArrayList
	{
		public ItemList2()
		{
		}

		public ItemList2(int capacity) : base(Math.Max(capacity, 0))
		{
		}

		public ItemList2(ICollection values) : base(values)
		{
		}

		public void g(object item) { this.Add(item); }
		/// <summary>Adds every item of the other list.</summary>
		public void S(ICollection other) { this.AddRange(other); }

		public int D() { return this.Count; }
		public int H() { return this.Count; }
		public int Size() { return this.Count; }
		public int GetCount() { return this.Count; }
		public int GetSize() { return this.Count; }

		public object q(int index) { return this[index]; }
		public object i(int index) { return this[index]; }
		public object P(int index) { return this[index]; }
		public object Get(int index) { return this[index]; }
		public object GetAt(int index) { return this[index]; }
		public object GetItem(int index) { return this[index]; }
		public object ItemAt(int index) { return this[index]; }
		public object GetValue(int index) { return this[index]; }
		public object ElementAt(int index) { return this[index]; }

		/// <summary>Sets the item at the index.</summary>
		public void S(int index, object item) { this[index] = item; }
		public void SetAt(int index, object item) { this[index] = item; }
		public void i(object item, int index) { this[index] = item; }
		public void Set(object item, int index) { this[index] = item; }
		public void SetValue(object item, int index) { this[index] = item; }
		public void SetElementAt(object item, int index) { this[index] = item; }

		/// <summary>Inserts the item at the index.</summary>
		public void H(object item, int index) { this.Insert(index, item); }
		public void g(int index, object item) { this.Insert(index, item); }
		public void InsertElementAt(object item, int index) { this.Insert(index, item); }

		public void B(int index) { this.RemoveAt(index); }
		public void RemoveElementAt(int index) { this.RemoveAt(index); }

		/// <summary>Cuts the list to the given size, or fills it with nulls up to it (H: BulkRowsManager sizes a new row to its columns, ParameterList.Clear sizes it to 0).</summary>
		public void H(int size) { this.SetSize(size); }

		public void SetSize(int size)
		{
			if (size < this.Count)
			{
				this.RemoveRange(size, this.Count - size);
			}
			while (this.Count < size)
			{
				this.Add(null);
			}
		}

		public override object Clone()
		{
			return new ItemList2(this);
		}

		public AttributeEnumerator j() { return new AttributeEnumerator(this); }
	}
}
