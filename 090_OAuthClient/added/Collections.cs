using System;
using System.Collections;
using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>Enumerator over a snapshot of items; MoveNext/Current in the .NET way.</summary>
	public class ItemEnumerator<T> : IEnumerator<T>
	{
		private readonly IList<T> items;
		private int position = -1;

		public ItemEnumerator(IList<T> items)
		{
			this.items = items;
		}

		public T Current { get { return this.items[this.position]; } }

		object IEnumerator.Current { get { return this.Current; } }

		public bool MoveNext()
		{
			this.position++;
			return this.position < this.items.Count;
		}

		public void Reset()
		{
			this.position = -1;
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Enumerator over keys or values, used in both styles that the callers write: HasNext/Next (and
	/// the short nwb/nwm) read the next item; MoveNext/GetCurrent advance and then read.
	/// </summary>
	public class AttributeEnumerator : IEnumerable
	{
		private readonly IList items;
		private int position = -1;

		public AttributeEnumerator(IEnumerable source)
		{
			this.items = new ArrayList();
			foreach (object o in source)
			{
				this.items.Add(o);
			}
		}

		public bool HasNext() { return this.position + 1 < this.items.Count; }
		public bool nwb() { return this.HasNext(); }
		public bool HasMore() { return this.HasNext(); }
		public bool HasMoreElements() { return this.HasNext(); }

		public object Next()
		{
			this.position++;
			return this.items[this.position];
		}
		public object nwm() { return this.Next(); }
		public object NextElement() { return this.Next(); }

		public bool MoveNext()
		{
			this.position++;
			return this.position < this.items.Count;
		}
		public object GetCurrent() { return this.items[this.position]; }
		public object Current() { return this.GetCurrent(); }
		public object CurrentKey() { return this.GetCurrent(); }

		public IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
	}

	/// <summary>A growing list of items: a .NET list with the names that the callers use.</summary>
	public class ItemList<T> : List<T>
	{
		public ItemList()
		{
		}

		public ItemList(int capacity) : base(capacity)
		{
		}

		public ItemList(IEnumerable<T> source) : base(source)
		{
		}

		/// <summary>Adds every item of the collection.</summary>
		public void B(IEnumerable<T> source) { this.AddRange(source); }
		/// <summary>The items as a new .NET list.</summary>
		public List<T> B() { return new List<T>(this); }
		/// <summary>Replaces the items with those of the list.</summary>
		public void W(IEnumerable<T> source)
		{
			List<T> copy = new List<T>(source);
			this.Clear();
			this.AddRange(copy);
		}

		/// <summary>Adds an item; a filtering list (FilteredNodeList) decides here which items it keeps.</summary>
		public new virtual void Add(T item) { base.Add(item); }

		public int yC() { return this.Count; }
		public int Size() { return this.Count; }
		public int GetCount() { return this.Count; }

		public T bf(int index) { return this[index]; }
		public T Get(int index) { return this[index]; }
		public T GetAt(int index) { return this[index]; }
		public T GetItem(int index) { return this[index]; }

		public void j(int index, T item) { this[index] = item; }
		public void Set(int index, T item) { this[index] = item; }

		public T[] S() { return this.ToArray(); }
		public T[] ToArray(Type elementType) { return this.l(elementType); }
		/// <summary>The items in an array of the given element type.</summary>
		public T[] l(Type elementType)
		{
			Array array = Array.CreateInstance(elementType, this.Count);
			for (int i = 0; i < this.Count; i++)
			{
				array.SetValue(this[i], i);
			}
			return (T[])array;
		}

		public ItemEnumerator<T> a() { return new ItemEnumerator<T>(this.ToArray()); }
		public ItemEnumerator<T> Iterate() { return this.a(); }
		public ItemEnumerator<T> Iterator() { return this.a(); }
		public ItemEnumerator<T> GetItemEnumerator() { return this.a(); }
		public new ItemEnumerator<T> GetEnumerator() { return this.a(); }
		public IEnumerable<T> GetItems() { return this.ToArray(); }
	}

	/// <summary>A list of items read by position, with inserts and removals anywhere.</summary>
	public class ItemQueue<T> : IEnumerable<T>
	{
		private List<T> items = new List<T>();

		public ItemQueue()
		{
		}

		public ItemQueue(int capacity)
		{
			this.items.Capacity = capacity;
		}

		/// <summary>The items as a positional values list (a row's cells for MIRORELItem.SetValues).</summary>
		public static explicit operator System.Collections.ArrayList(ItemQueue<T> queue)
		{
			return queue == null ? null : new System.Collections.ArrayList(queue.items);
		}

		public void Add(T item) { this.items.Add(item); }
		public void Add(object item) { this.items.Add((T)item); }
		/// <summary>Adds every item of the collection.</summary>
		public void M(IEnumerable<T> source) { this.items.AddRange(source); }

		public int H() { return this.items.Count; }
		/// <summary>Removes the item; false when it is not there.</summary>
		public bool H(T item) { return this.items.Remove(item); }
		public bool Remove(T item) { return this.items.Remove(item); }
		public int Size() { return this.items.Count; }
		public int GetCount() { return this.items.Count; }

		public T P(int index) { return this.items[index]; }
		public T Get(int index) { return this.items[index]; }
		public T GetAt(int index) { return this.items[index]; }

		/// <summary>Removes the item at the index and returns it.</summary>
		public T B(int index)
		{
			T item = this.items[index];
			this.items.RemoveAt(index);
			return item;
		}
		public void x(int index) { this.items.RemoveAt(index); }
		public void RemoveAt(int index) { this.items.RemoveAt(index); }
		public void RemoveIndex(int index) { this.items.RemoveAt(index); }

		/// <summary>Inserts the item at the index.</summary>
		public void r(T item, int index) { this.items.Insert(index, item); }

		/// <summary>Sets the item at the index; an index past the end appends it.</summary>
		public void j(int index, T item)
		{
			if (index < this.items.Count)
			{
				this.items[index] = item;
			}
			else
			{
				this.items.Add(item);
			}
		}
		public void Set(T item, int index) { this.j(index, item); }
		public void SetAt(T item, int index) { this.j(index, item); }
		public void SetValue(T item, int index) { this.j(index, item); }

		/// <summary>Cuts the list to the given size, or fills it with default items up to it.</summary>
		public void SetSize(int size)
		{
			if (size < this.items.Count)
			{
				this.items.RemoveRange(size, this.items.Count - size);
			}
			while (this.items.Count < size)
			{
				this.items.Add(default(T));
			}
		}

		public void Clear() { this.items.Clear(); }
		public bool Contains(object item) { return item is T && this.items.Contains((T)item); }
		public int IndexOf(object item) { return item is T ? this.items.IndexOf((T)item) : -1; }

		public object Clone()
		{
			ItemQueue<T> copy = new ItemQueue<T>();
			copy.items = new List<T>(this.items);
			return copy;
		}

		public IEnumerator<T> GetEnumerator() { return this.items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return this.items.GetEnumerator(); }
	}

	/// <summary>A map of keys to values; reading a missing key gives the default value.</summary>
	public class VariableDictionary<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> map;

		public VariableDictionary()
		{
			this.map = new Dictionary<TKey, TValue>();
		}

		public VariableDictionary(IEqualityComparer<TKey> comparer)
		{
			this.map = new Dictionary<TKey, TValue>(comparer);
		}

		public void S(TKey key, TValue value) { this.map[key] = value; }
		public void Put(TKey key, TValue value) { this.map[key] = value; }
		public void Set(TKey key, TValue value) { this.map[key] = value; }
		public void Add(TKey key, TValue value) { this.map[key] = value; }

		public TValue N(TKey key)
		{
			TValue value;
			if (key != null && this.map.TryGetValue(key, out value))
			{
				return value;
			}
			return default(TValue);
		}
		public TValue Get(TKey key) { return this.N(key); }
		public string getString(TKey key)
		{
			TValue value = this.N(key);
			return value == null ? null : value.ToString();
		}

		public bool ContainsKey(TKey key) { return key != null && this.map.ContainsKey(key); }
		public bool ContainsKey(object key) { return key is TKey && this.map.ContainsKey((TKey)key); }
		public bool Contains(object key) { return this.ContainsKey(key); }
		public void r(TKey key)
		{
			if (key != null)
			{
				this.map.Remove(key);
			}
		}
		public void Clear() { this.map.Clear(); }

		public int V() { return this.map.Count; }
		public int Count { get { return this.map.Count; } }
		public ICollection<TValue> Values { get { return this.map.Values; } }

		public AttributeEnumerator W() { return new AttributeEnumerator(this.map.Keys); }
		public AttributeEnumerator GetKeys() { return this.W(); }
		public AttributeEnumerator GetKeyEnumerator() { return this.W(); }

		/// <summary>The entries as a Hashtable (a copy), as a command hands its context variables to its statement.</summary>
		public static implicit operator Hashtable(VariableDictionary<TKey, TValue> dictionary)
		{
			if (dictionary == null)
			{
				return null;
			}
			Hashtable table = new Hashtable();
			foreach (KeyValuePair<TKey, TValue> entry in dictionary.map)
			{
				table[entry.Key] = entry.Value;
			}
			return table;
		}
	}
}

namespace OAuthClient
{
	/// <summary>A typed list read by position: a .NET list with the names that the callers use.</summary>
	public class ItemList2<T> : List<T>
	{
		public T P(int index) { return this[index]; }
		public int H() { return this.Count; }
		public void B(int index) { this.RemoveAt(index); }
	}
}
