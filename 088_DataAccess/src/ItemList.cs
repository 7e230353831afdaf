/*
 * An ArrayList with extra positional helpers; items are stored untyped and are cast to T only when
 * read through GetAt, PeekAt or TakeAt.
 */
namespace DataAccess
{

internal partial class ItemList<T> : System.Collections.ArrayList
{

	public ItemList()
	{
	}

	public ItemList(System.Collections.ICollection d) : base(d)
	{
	}

	public ItemList(int d) : base(d)
	{
	}

	public int GetCount()
	{
		return Count;
	}

	/// <summary>
	/// Shrinks or pads with nulls to exactly d items: with 3 items, Truncate(1) removes two and
	/// Truncate(5) appends two nulls.
	/// </summary>
	public void Truncate(int d)
	{
		if (d < Count)
		{
			RemoveRange(d, Count - d);
		}
		else
		{
			while (d > Count)
			{
				Add(null);
			}
		}
	}

	public virtual void InsertAt(T d, int e)
	{
		Insert(e, d);
	}

	public virtual void Append(T d)
	{
		Add(d);
	}

	public virtual void AppendAll(System.Collections.ICollection d)
	{
		AddRange(d);
	}

	/// <summary>
	/// The argument orders differ: SetAt takes the index first, while SetItem takes the value
	/// first.
	/// </summary>
	public virtual void SetAt(int d, T e)
	{
		SetItem(e, d);
	}

	public virtual void SetItem(T d, int e)
	{
		this[e] = d;
	}

	public T GetAt(int d)
	{
		// A null element cast to a value-type T throws NullReferenceException.
		return (T) this[d];
	}

	public T PeekAt(int d)
	{
		return (T) this[d];
	}

	public virtual bool RemoveItem(T d)
	{
	// Only the first matching element is removed.
	bool e = IndexOf(d) != -1;
		if (e)
		{
			RemoveAt(IndexOf(d));
		}
		return e;
	}

	public virtual void DeleteAt(int d)
	{
		RemoveAt(d);
	}

	public override string ToString()
	{
	System.Text.StringBuilder d = new System.Text.StringBuilder();
		d.Append('[');
		for (int e = 0; e < Count; e++)
		{
			if (e > 0)
			{
				d.Append(", ");
			}
			d.Append(this[e]);
		}
		d.Append(']');
		return d.ToString();
	}

	public override object Clone()
	{
		// A shallow copy; the new list shares its elements with this one.
		return new ItemList<T>(this);
	}

	public T TakeAt(int d)
	{
	T e = PeekAt(d);
		DeleteAt(d);
		return e;
	}
}

}
