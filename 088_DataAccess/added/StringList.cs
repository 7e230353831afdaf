using System.Collections.Generic;
using System.Globalization;

namespace DataAccess
{
	/// <summary>
	/// A list of strings (names, values, certificates, path segments): f()/Add append, a()/Get read by index, l() an entry's length,
	/// E(index, value)/Set replace, S()/IndexOf find, Y()/Size count, E(count) sets the count (new entries are
	/// empty), i()/Clear empties it.
	/// </summary>
	internal sealed partial class StringList
	{
		private readonly List<string> items = new List<string>();

		public void f(string value) { items.Add(value); }
		public void Add(string value) { f(value); }
		public void AddInt(int value) { f(value.ToString(CultureInfo.InvariantCulture)); }

		public string a(int index) { return items[index]; }
		// the length of an entry (ProtectedKeyImporter's length prefixes before each extra name and value; 090's ProtectedKey W(i))
		public int l(int index) { return a(index).Length; }
		public string Get(int index) { return a(index); }
		public int GetInt(int index) { return int.Parse(a(index), CultureInfo.InvariantCulture); }

		public void E(int index, string value) { items[index] = value; }
		public void Set(int index, string value) { E(index, value); }

		public int S(string value) { return items.IndexOf(value); }
		public int IndexOf(string value) { return S(value); }

		public int Y() { return items.Count; }
		public int Size() { return Y(); }

		/// <summary>Sets the number of entries: extra ones are dropped, new ones are empty.</summary>
		public void E(int count)
		{
			if (count < items.Count)
			{
				items.RemoveRange(count, items.Count - count);
			}
			while (items.Count < count)
			{
				items.Add("");
			}
		}

		public void i() { items.Clear(); }
		public void Clear() { i(); }
	}
}
