/*
 * Reads an ArrayList from the front through the DictionaryEnumerator calls without copying it, so
 * changes to the list show up in later reads.
 */
namespace DataAccess
{

internal class ListCursor : DictionaryEnumerator
{

	private int position;
	private System.Collections.ArrayList items;

	internal ListCursor()
	{
		position = 0;
		items = null;
	}

	internal ListCursor(System.Collections.ArrayList a)
	{
		position = 0;
		items = a;
	}

	public virtual object GetValue()
	{
		if (items == null || position >= items.Count)
		{
			// A cursor built without a list is simply empty.
			throw new NoMoreElementsException();
		}
		return items[position++];
	}

	public virtual bool HasValue()
	{
		if (items != null && position < items.Count)
		{
			return true;
		}
		return false;
	}
}

}
