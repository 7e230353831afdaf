/*
 * A Hashtable whose Put and Remove first read the old value directly, then write or remove through
 * a synchronized wrapper of the same table, and return that old value or null.
 */
namespace DataAccess
{

using Hashtable = System.Collections.Hashtable;

public partial class ColumnIndex : System.Collections.Hashtable
{
	/// <summary>
	/// Wraps this very instance, so writes made through it change the table that the plain base
	/// reads see.
	/// </summary>
	private readonly Hashtable synchronizedTable;

	public ColumnIndex()
	{
		synchronizedTable = Hashtable.Synchronized(this);
	}

	public ColumnIndex(Hashtable a) : base(a)
	{
		synchronizedTable = Hashtable.Synchronized(this);
	}

	public ColumnIndex(int a) : base(a)
	{
		synchronizedTable = Hashtable.Synchronized(this);
	}

	public object GetValue(object a)
	{
		return base[a];
	}

	public virtual object Put(object a, object d)
	{
	object e = base[a];
		synchronizedTable[a] = d;
		return e;
	}

	public virtual object Remove(object a)
	{
	object d = base[a];
		synchronizedTable.Remove(a);
		return d;
	}

	public int GetCount()
	{
		return base.Count;
	}

	public DictionaryEnumerator GetCursor()
	{
		// The keys are copied into a new ArrayList, so later changes to the table do not affect
		// the cursor.
		return new ListCursor(new System.Collections.ArrayList(base.Keys));
	}

	public override object Clone()
	{
	ColumnIndex a = new ColumnIndex();
	System.Collections.IDictionaryEnumerator d = GetEnumerator();
		while (d.MoveNext())
		{
			// A shallow copy: the new index shares its keys and values with this one.
			a.Add(d.Key, d.Value);
		}
		return a;
	}
}

}
