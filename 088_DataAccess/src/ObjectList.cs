/*
 * An ArrayList with extra helpers for resizing, positional insert and replace, last-element
 * access, first-match removal and cursor access; its elements are untyped and may be null.
 */
namespace DataAccess
{

internal partial class ObjectList : System.Collections.ArrayList
{

	public ObjectList()
	{
	}

	public ObjectList(System.Collections.ICollection a) : base(a)
	{
	}

	public ObjectList(int a) : base(a)
	{
	}

	public int GetCount()
	{
		return Count;
	}

	/// <summary>
	/// Shrinks or pads with nulls to exactly a items: with 4 items, Resize(2) removes two and
	/// Resize(6) appends two nulls.
	/// </summary>
	public void Resize(int a)
	{
		if (a < Count)
		{
			RemoveRange(a, Count - a);
		}
		else
		{
			while (a > Count)
			{
				Add(null);
			}
		}
	}

	/// <summary>
	/// Takes the value first and the index second; InsertAt below takes the opposite order and
	/// forwards here.
	/// </summary>
	public virtual void InsertItem(object a, int d)
	{
		Insert(d, a);
	}

	public virtual void Append(object a)
	{
		Add(a);
	}

	public virtual void AppendAll(System.Collections.ICollection a)
	{
		AddRange(a);
	}

	public virtual void InsertAt(int a, object d)
	{
		this.InsertItem(d, a);
	}

	/// <summary>
	/// The same swap applies here: SetAt takes the index then the value, while SetItem takes the
	/// value then the index.
	/// </summary>
	public virtual void SetAt(int a, object d)
	{
		SetItem(d, a);
	}

	public virtual void SetItem(object a, int d)
	{
		this[d] = a;
	}

	public object GetLast()
	{
		if (Count == 0)
		{
			// An empty list throws a plain Exception with no message.
			throw new System.Exception();
		}
		return this[Count - 1];
	}

	public bool IsEmpty()
	{
		return Count == 0;
	}

	public object GetAt(int a)
	{
		return this[a];
	}

	public object ItemAt(int a)
	{
		return this[a];
	}

	public virtual bool RemoveItem(object a)
	{
	// Only the first match is removed.
	bool d = IndexOf(a) != -1;
		if (d)
		{
			RemoveAt(IndexOf(a));
		}
		return d;
	}

	internal virtual void RemoveIndex(int a)
	{
		RemoveAt(a);
	}

	public DictionaryEnumerator GetCursor()
	{
		// The cursor walks this list itself, not a copy, so later changes show up in it.
		return new ListCursor((System.Collections.ArrayList) this);
	}

	public override string ToString()
	{
	System.Text.StringBuilder a = new System.Text.StringBuilder();
		a.Append('[');
		for (int d = 0; d < Count; d++)
		{
			if (d > 0)
			{
				a.Append(", ");
			}
			// A null element contributes no text.
			a.Append(this[d]);
		}
		a.Append(']');
		return a.ToString();
	}

	public override object Clone()
	{
		// A shallow copy; the new list shares its elements with this one.
		return new ObjectList(this);
	}
}

}
