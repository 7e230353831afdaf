/*
 * An untyped last-in first-out stack over an ArrayList, with count kept in step with items.Count
 * and index 0 at the bottom.
 */
namespace DataAccess
{

internal sealed partial class ObjectStack
{

	private System.Collections.ArrayList items = new System.Collections.ArrayList();
	private int count = 0;

	public void Push(object a)
	{
		items.Add(a);
		count++;
	}

	public object Pop()
	{
		// On an empty stack the index is -1, and ArrayList throws ArgumentOutOfRangeException.
		object a = items[count - 1];
		items.RemoveAt(count - 1);
		count--;
		return a;
	}

	public int GetCount()
	{
		return count;
	}

	public object Peek()
	{
		return items[count - 1];
	}

	public object GetAt(int a)
	{
		return items[a];
	}

	public void SetAt(object a, int d)
	{
		items[d] = a;
	}

	public object ItemAt(int a)
	{
		return items[a];
	}
}

}
