using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>The short names under which callers use ItemList: each maps in one line to the list's own method.</summary>
	public partial class ItemList<T>
	{
		public int CM() { return this.ItemCount(); }
		public int Size() { return this.ItemCount(); }
		public int GetSize() { return this.ItemCount(); }
		public int GetCount() { return this.ItemCount(); }
		public T hx(int index) { return this.GetAt(index); }
		public T Get(int index) { return this.GetAt(index); }
		public T GetItem(int index) { return this.GetAt(index); }
		public T ItemAt(int index) { return this.GetAt(index); }
		public ItemEnumerator2<T> i() { return this.CreateEnumerator(); }
		public ItemEnumerator2<T> GetItemEnumerator() { return this.CreateEnumerator(); }
		public ItemEnumerator2<T> Iterator() { return this.CreateEnumerator(); }
		public ItemEnumerator2<T> Iterate() { return this.CreateEnumerator(); }
		public T[] f(Type type) { return this.ToTypedArray(type); }
		public T[] n() { return this.ToArray(); }
		public void H(ICollection<T> items) { this.AddRange(items); }
		public void AddAll(ICollection<T> items) { this.AddRange(items); }
		public void AppendAll(ICollection<T> items) { this.AddRange(items); }
		public void IH(int index) { this.RemoveAt(index); }
		public void IT(Comparison<T> comparison) { this.SortBy(comparison); }
	}

	/// <summary>The short names under which callers use TextBuilder: each maps in one line to the builder's own method.</summary>
	public partial class TextBuilder
	{
		public TextBuilder oS(string value) { return this.Append(value); }
		public TextBuilder oS(char value) { return this.Append(value); }
		public TextBuilder oS(object value) { return this.Append(value); }
		public int P() { return this.GetLength(); }
		public void n(int length) { this.SetLength(length); }
		public char L(int index) { return this.CharAt(index); }
		public TextBuilder Ko(int index, string value) { return this.Insert(index, value); }
		public TextBuilder Delete(int start, int end) { return this.RemoveRange(start, end); }
		public TextBuilder SJ(char[] value, int offset, int count) { return this.AppendSegment(value, offset, count); }
	}
}
