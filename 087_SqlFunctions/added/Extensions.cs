using System;

namespace SqlFunctions
{
	/// <summary>
	/// The short names by which the Connect driver's files call the engine's collections and text
	/// builder (TextBuilder, ItemList, ItemEnumerator, FunctionTable), each mapped to its member.
	/// </summary>
	internal static class CollectionCalls
	{
		public static int j(this ObjectStack s) { return s.GetCount(); }
		public static object T(this ObjectStack s, int index) { return s.GetAt(index); }
		public static void r(this ObjectStack s, object item) { s.Push(item); }
		public static object O(this ObjectStack s) { return s.Pop(); }
		public static object H(this ObjectStack s) { return s.Peek(); }
		public static ItemEnumerator k(this ObjectList list) { return list.CreateReader(); }
		public static bool HasMoreElements(this ItemEnumerator e) { return e.HasMore(); }
		public static object NextElement(this ItemEnumerator e) { return e.Read(); }
		public static char j(this TextBuilder b, int index) { return b.CharAt(index); }
		public static string n(this TextBuilder b, int start, int length) { return b.Substring(start, length); }
		public static TextBuilder oS(this TextBuilder b, string value) { return b.Append(value); }
		public static TextBuilder oS(this TextBuilder b, char value) { return b.Append(value); }
		public static TextBuilder oS(this TextBuilder b, TextBuilder value) { return b.Append(value); }
		public static TextBuilder oS(this TextBuilder b, object value) { return b.Append(value); }
		public static int P(this TextBuilder b) { return b.GetLength(); }
		public static int Length(this TextBuilder b) { return b.GetLength(); }
		public static char L(this TextBuilder b, int index) { return b.CharAt(index); }
		public static void n(this TextBuilder b, int length) { b.SetLength(length); }
		public static TextBuilder Ko(this TextBuilder b, int index, string value) { return b.Insert(index, value); }
		public static TextBuilder b(this TextBuilder b, int start, int end) { return b.RemoveRange(start, end); }
		public static TextBuilder G(this TextBuilder b) { return b.Reverse(); }

		public static int CM<T>(this ItemList<T> list) { return list.ItemCount(); }
		public static int GetCount<T>(this ItemList<T> list) { return list.ItemCount(); }
		public static T hx<T>(this ItemList<T> list, int index) { return list.GetAt(index); }
		public static void b<T>(this ItemList<T> list, int index, T item) { list.SetAt(index, item); }
		public static ItemEnumerator2<T> i<T>(this ItemList<T> list) { return list.CreateEnumerator(); }
		public static T[] f<T>(this ItemList<T> list, Type type) { return list.ToTypedArray(type); }
		public static T[] ToArray<T>(this ItemList<T> list, Type type) { return list.ToTypedArray(type); }

		/// <summary>A typed list's count (L) and item at an index (H), as the JSON nodes' children are read.</summary>
		public static int L<T>(this TypedList<T> list) { return list.GetCount(); }
		public static T H<T>(this TypedList<T> list, int index) { return (T)list[index]; }

		/// <summary>The script engine's item and variable tables: a put (a) and a get (f) by name.</summary>
		public static object a(this SynchronizedHashtable table, object key, object value) { return table.Put(key, value); }
		public static object f(this SynchronizedHashtable table, object key) { return table.GetValue(key); }

		public static bool lA(this ItemEnumerator e) { return e.HasMore(); }
		public static object lV(this ItemEnumerator e) { return e.Read(); }
		public static bool MoveNext(this ItemEnumerator e) { return e.HasMore(); }
		public static object GetCurrent(this ItemEnumerator e) { return e.Read(); }

		public static void P(this JsonNode4 node, string indent, TextBuilder builder, bool pretty) { node.WriteTo(indent, builder, pretty); }

		public static TValue hM<TKey, TValue>(this FunctionTable<TKey, TValue> table, TKey key) { return table.GetValue(key); }
		public static void Jy<TKey, TValue>(this FunctionTable<TKey, TValue> table, TKey key, TValue value) { table.AddOrReplace(key, value); }
	}
}
