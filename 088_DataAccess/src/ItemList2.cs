/*
 * A generic list that keeps a List<T> behind both the generic and non-generic list interfaces and
 * forwards nearly every member to it. The implicit conversions to and from List<T> share that
 * inner list rather than copying it, so changes made through one are seen by the other.
 * Enumeration goes through ItemEnumerator, which reads the current count on each step. Clone
 * copies element by element and clones the elements that implement ICloneable.
 */
namespace DataAccess
{

using System;

public partial class ItemList2<T> : System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IList<T>, System.Collections.IList, System.Collections.ICollection, System.ICloneable
{

	/// <summary>
	/// SetList replaces this list wholesale, and it may be shared with a caller's List&lt;T&gt;.
	/// </summary>
	private System.Collections.Generic.List<T> items;

	public ItemList2()
	{
		items = new System.Collections.Generic.List<T>();
	}

	public ItemList2(int d)
	{
		items = new System.Collections.Generic.List<T>(d);
	}

	public ItemList2(System.Collections.Generic.IEnumerable<T> d)
	{
		items = new System.Collections.Generic.List<T>(d);
	}

	/// <summary>
	/// Null maps to null; otherwise the new wrapper holds the very same list.
	/// </summary>
	public static implicit operator ItemList2<T>(System.Collections.Generic.List<T> d)
	{
		if (d == null)
		{
			return null;
		}
	ItemList2<T> e = new ItemList2<T>();
		e.SetList(d);
		return e;
	}

	/// <summary>
	/// Hands back the inner list itself; a null wrapper throws NullReferenceException.
	/// </summary>
	public static implicit operator System.Collections.Generic.List<T>(ItemList2<T> d)
	{
		return d.GetList();
	}

	public void SetCapacity(int d)
	{
		// A capacity below the current count throws ArgumentOutOfRangeException.
		items.Capacity = d;
	}

	public virtual void Add(T d)
	{
		items.Add(d);
	}

	public void InsertItem(int d, T e)
	{
		items.Insert(d, e);
	}

	public void AddAll(System.Collections.Generic.ICollection<T> d)
	{
		items.AddRange(d);
	}

	public T GetAt(int d)
	{
		return this[d];
	}

	public void SetAt(int d, T e)
	{
		this[d] = e;
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		// Both enumerators are ItemEnumerator, which has no version check, so changing the list
		// during a loop does not throw as List<T> enumeration would.
		return GetCursor();
	}

	System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
	{
		return GetCursor();
	}

	public ItemEnumerator<T> GetCursor()
	{
		return new ItemEnumerator<T>(this);
	}

	public void SetList(System.Collections.Generic.List<T> d)
	{
		items = d;
	}

	public System.Collections.Generic.List<T> GetList()
	{
		return items;
	}

	public T this[int d]
	{
		get
		{
			return items[d];
		}
		set
		{
			items[d] = value;
		}
	}

	public int GetCount()
	{
		return items.Count;
	}

	public T[] ToArray()
	{
		return ToArray(typeof(T));
	}

	public T[] ToArray(System.Type d)
	{
	// Copies element by element into a new array sized from the current count.
	T[] e = new T[GetCount()];
		for (int h = 0; h < GetCount(); h++)
		{
			e[h] = GetAt(h);
		}
		return e;
	}

	public bool Contains(T d)
	{
		return items.Contains(d);
	}

	public virtual void Clear()
	{
		items.Clear();
	}

	public int IndexOf(T d)
	{
		return items.IndexOf(d);
	}

	public int Count
	{
		get
		{
			return GetCount();
		}
	}

	public void RemoveAt(int d)
	{
		items.RemoveAt(d);
	}

	public void CopyTo(T[] d, int e)
	{
		items.CopyTo(d, e);
	}

	bool System.Collections.IList.IsReadOnly
	{
		get
		{
			// The non-generic members below forward to List<T>'s own IList and ICollection code,
			// so an object of the wrong type given to Add, Insert or the indexer is rejected there
			// with ArgumentException.
			return ((System.Collections.IList) items).IsReadOnly;
		}
	}

	bool System.Collections.IList.IsFixedSize
	{
		get
		{
			return ((System.Collections.IList) items).IsFixedSize;
		}
	}

	object System.Collections.IList.this[int d]
	{
		get
		{
			return ((System.Collections.IList) items)[d];
		}
		set
		{
			((System.Collections.IList) items)[d] = value;
		}
	}

	void System.Collections.IList.Remove(object d)
	{
		((System.Collections.IList) items).Remove(d);
	}

	void System.Collections.IList.Insert(int d, object e)
	{
		((System.Collections.IList) items).Insert(d, e);
	}

	int System.Collections.IList.IndexOf(object d)
	{
		return ((System.Collections.IList) items).IndexOf(d);
	}

	bool System.Collections.IList.Contains(object d)
	{
		return ((System.Collections.IList) items).Contains(d);
	}

	int System.Collections.IList.Add(object d)
	{
		return ((System.Collections.IList) items).Add(d);
	}

	void System.Collections.ICollection.CopyTo(System.Array d, int e)
	{
		((System.Collections.ICollection) items).CopyTo(d, e);
		return;
	}

	bool System.Collections.ICollection.IsSynchronized
	{
		get
		{
			return ((System.Collections.ICollection) items).IsSynchronized;
		}
	}

	object System.Collections.ICollection.SyncRoot
	{
		get
		{
			return ((System.Collections.ICollection) items).SyncRoot;
		}
	}

	bool System.Collections.Generic.ICollection<T>.IsReadOnly
	{
		get
		{
			return ((System.Collections.Generic.ICollection<T>) items).IsReadOnly;
		}
	}

	public void Insert(int d, T e)
	{
		items.Insert(d, e);
	}

	public bool Remove(T d)
	{
		return items.Remove(d);
	}

	public void DeleteAt(int d)
	{
		items.RemoveAt(d);
	}

	public void Sort(System.Comparison<T> d)
	{
		items.Sort(d);
	}

	public object Clone()
	{
		ItemList2<T> d = new ItemList2<T>(GetCount());
		for (int e = 0; e < GetCount(); e++)
		{
			T h = GetAt(e);
			// Elements that implement ICloneable are cloned one level deep; other elements, nulls
			// included, are copied as they are.
			if (h is System.ICloneable)
			{
				d.Add(((T) ((System.ICloneable) ((object) h)).Clone()));
			}
			else
			{
				d.Add(h);
			}
		}
		return d;
	}
}

public partial class ItemEnumerator<T> : System.Collections.Generic.IEnumerator<T>, System.Collections.IEnumerator, System.IDisposable
{

	private ItemList2<T> list;
	/// <summary>
	/// Starts at -1 so that the first MoveNext lands on index 0.
	/// </summary>
	private int index;
	private T current;

	public ItemEnumerator(ItemList2<T> a)
	{
		list = a;
		index = -1;
		current = default(T);
	}

	public bool MoveNext()
	{
		// Past the end, the index keeps growing with each call and Current keeps the last element
		// read.
		if (++this.index >= list.GetCount())
		{
			return false;
		}
		else
		{
			current = list[index];
			return true;
		}
	}

	public void Reset()
	{
		// Reset does not clear current, so Current returns the last element read until the next
		// MoveNext.
		index = -1;
	}

	void System.IDisposable.Dispose()
	{
	}

	public T Current
	{
		get
		{
			return current;
		}
	}

	object System.Collections.IEnumerator.Current
	{
		get
		{
			return (object) Current;
		}
	}
}

}
