/*
 * A Hashtable with typed access. Reads go straight to the base table, while Put and Extract first
 * read the old value and then write or remove through a synchronized wrapper of the same table. A
 * missing key and a stored null both come back from Put and Extract as default(TValue).
 */
namespace DataAccess
{

using System.Runtime.CompilerServices;

using Hashtable = System.Collections.Hashtable;

public partial class KeyValueMap<TKey, TValue> : System.Collections.Hashtable
{

	private readonly Hashtable synchronizedTable;

	public KeyValueMap()
	{
		synchronizedTable = Hashtable.Synchronized(this);
	}

	public TValue Get(TKey a)
	{
		// A missing key gives null, which throws NullReferenceException when TValue is a value
		// type.
		return (TValue) base[a];
	}

	public virtual TValue Put(TKey a, TValue d)
	{
	object e = base[a];
		synchronizedTable[a] = d;
		if (e != null)
		{
			return (TValue) e;
		}
		else
		{
			return default(TValue);
		}
	}

	public TValue Extract(TKey a)
	{
	object d = base[a];
		synchronizedTable.Remove(a);
		if (d != null)
		{
			return (TValue) d;
		}
		else
		{
			return default(TValue);
		}
	}

	public int GetCount()
	{
		return base.Count;
	}

	public System.Collections.ICollection GetKeys()
	{
		return base.Keys;
	}

	public DictionaryEnumerator GetCursor()
	{
		// The cursor walks a copy of the keys, so later changes to the map do not affect it.
		return new ListCursor(new System.Collections.ArrayList(base.Keys));
	}

	public System.Collections.Generic.ICollection<TKey> GetKeyList()
	{
	System.Collections.Generic.List<TKey> a = new System.Collections.Generic.List<TKey>();
		foreach (object e in base.Keys)
		{
			// Each key is cast to TKey; a key of another type added through the Hashtable base
			// throws InvalidCastException.
			a.Add((TKey) e);
		}
		return a;
	}

	public System.Collections.Generic.ICollection<TValue> GetValueList()
	{
	System.Collections.Generic.List<TValue> a = new System.Collections.Generic.List<TValue>();
		foreach (object e in base.Values)
		{
			a.Add((TValue) e);
		}
		return a;
	}

	public override object Clone()
	{
	KeyValueMap<TKey, TValue> a = new KeyValueMap<TKey, TValue>();
	System.Collections.IDictionaryEnumerator d = GetEnumerator();
		while (d.MoveNext())
		{
			// A shallow copy into a fresh map, so Add never meets a duplicate key.
			a.Add(d.Key, d.Value);
		}
		return a;
	}
}


}
