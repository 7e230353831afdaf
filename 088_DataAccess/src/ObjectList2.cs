/*
 * An ArrayList with count, positional get and insert, and append-all helpers, each forwarding
 * straight to the base list.
 */
namespace DataAccess
{

using ArrayList = System.Collections.ArrayList;

internal partial class ObjectList2 : System.Collections.ArrayList
{

	public ObjectList2()
	{
	}

	public int GetCount()
	{
		return Count;
	}

	public object GetAt(int a)
	{
		return this[a];
	}

	public virtual void InsertAt(int a, object b)
	{
		Insert(a, b);
	}

	public void AppendAll(System.Collections.ICollection a)
	{
		base.AddRange(a);
	}
}

}
