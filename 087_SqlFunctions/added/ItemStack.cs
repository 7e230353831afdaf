using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>A stack whose items can also be read by position, 0 being the first one pushed.</summary>
	internal class ItemStack<T> : IEnumerable<T>
	{
		private readonly List<T> items = new List<T>();

		public void f(T item) { this.items.Add(item); }
		public void Push(T item) { this.items.Add(item); }

		public T m()
		{
			T top = this.items[this.items.Count - 1];
			this.items.RemoveAt(this.items.Count - 1);
			return top;
		}
		public T Pop() { return this.m(); }

		public T G() { return this.items[this.items.Count - 1]; }
		public T Q(int index) { return this.items[index]; }
		public int i() { return this.items.Count; }
		public bool b() { return this.items.Count == 0; }
		public void v() { this.items.Clear(); }

		public IEnumerator<T> GetEnumerator() { return this.items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return this.items.GetEnumerator(); }
	}
}
