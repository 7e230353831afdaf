using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>A last-in first-out stack whose items can also be read by position from the bottom.</summary>
	internal class ItemStack<T> : IEnumerable<T>
	{
		private readonly List<T> items = new List<T>();

		public void Push(T item)
		{
			this.items.Add(item);
		}

		public T Pop()
		{
			T item = this.items[this.items.Count - 1];
			this.items.RemoveAt(this.items.Count - 1);
			return item;
		}

		public T Peek()
		{
			return this.items[this.items.Count - 1];
		}

		public int Count()
		{
			return this.items.Count;
		}

		public bool IsEmpty()
		{
			return this.items.Count == 0;
		}

		public void Clear()
		{
			this.items.Clear();
		}

		/// <summary>The item at a position, 0 being the bottom of the stack.</summary>
		public T GetAt(int index)
		{
			return this.items[index];
		}

		public void f(T item) { Push(item); }
		public T m() { return Pop(); }
		public T G() { return Peek(); }
		public bool b() { return IsEmpty(); }
		public void v() { Clear(); }
		public int i() { return Count(); }
		public T Q(int index) { return GetAt(index); }

		public IEnumerator<T> GetEnumerator() { return this.items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return this.items.GetEnumerator(); }
	}
}
