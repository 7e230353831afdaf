/*
 * Walks an ICollection through the DictionaryEnumerator calls, always holding the result of the
 * next MoveNext so that HasValue answers without advancing, and GetValue past the end throws
 * NoMoreElementsException.
 */
namespace DataAccess
{

internal class CollectionCursor : DictionaryEnumerator
{

	private System.Collections.IEnumerator enumerator;
	private bool hasNext;

	public CollectionCursor(System.Collections.ICollection a)
	{
		enumerator = a.GetEnumerator();
		hasNext = enumerator.MoveNext();
	}

	public object GetValue()
	{
		if (!hasNext)
		{
			throw new NoMoreElementsException();
		}
		else
		{
			object a = enumerator.Current;
			hasNext = enumerator.MoveNext();
			return a;
		}
	}

	public bool HasValue()
	{
		return hasNext;
	}
}

}
