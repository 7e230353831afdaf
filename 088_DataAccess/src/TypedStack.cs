/*
 * A last-in first-out stack of T over an untyped ArrayList, with index 0 at the bottom; Pop and
 * Peek on an empty stack throw ArgumentOutOfRangeException.
 */
namespace DataAccess
{

 public class TypedStack<T>
 {
	 private System.Collections.ArrayList items;
	 private int count = 0;

	 public TypedStack()
	 {
		 items = new System.Collections.ArrayList();
	 }

	 public void Push(T a)
	 {
		 items.Add(a);
		 count++;
	 }

	 public T Pop()
	 {
		 T a = (T) items[count - 1];
		 items.RemoveAt(count - 1);
		 count--;
		 return a;
	 }

	 public int GetCount()
	 {
		 return count;
	 }

	 public T Peek()
	 {
		 return (T) items[count - 1];
	 }

	 public T GetAt(int a)
	 {
		 return (T) items[a];
	 }

	 public void Clear()
	 {
		 items.Clear();
		 // Resets count together with items so that later Push and Pop calls stay aligned.
		 count = 0;
	 }

	 public bool IsEmpty()
	 {
		 return items.Count == 0;
	 }
 }

}
